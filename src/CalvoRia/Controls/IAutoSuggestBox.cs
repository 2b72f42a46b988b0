namespace CalvoRia.Controls
{
    /// <summary>
    /// An entry that proposes values while the user types; IEditStreetEntry builds on it.
    /// </summary>
    public interface IAutoSuggestBox : Microsoft.Maui.IView
    {
        string Text { get; set; }
    }
}
