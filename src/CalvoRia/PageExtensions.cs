namespace CalvoRia
{
    /// <summary>
    /// The small helpers the pages, dialogs and controls call on MAUI elements.
    /// </summary>
    public static class PageExtensions
    {
        /// <summary>The page that holds the element, or null while it is not on one.</summary>
        public static Page FindParentPage(this Element element)
        {
            while (element != null && element is not Page)
                element = element.Parent;
            return (Page)element;
        }

        /// <summary>Turns the activity indicator on (running and shown) or off.</summary>
        public static void SetActive(this ActivityIndicator activityIndicator, bool active)
        {
            activityIndicator.IsRunning = active;
            activityIndicator.IsVisible = active;
        }

        public static void SetUseSafeArea(this Page page) => ZalvoVex.PlatformMaui.Api.SetUseSafeArea(page);
    }
}
