namespace CalvoRia
{
    /// <summary>
    /// The client's first page, shown in the app's window.
    /// </summary>
    public class MainPage : ContentPage
    {
        public MainPage()
        {
            Title = "CalvoRia";
            Content = new Label { Text = "CalvoRia", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
        }
    }
}
