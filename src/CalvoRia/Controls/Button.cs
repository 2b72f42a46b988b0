namespace CalvoRia.Controls
{
    /// <summary>
    /// The client's button, used by the dialogs and pages (and by XAML as controls:Button): a MAUI
    /// button whose text, colours and size its users set.
    /// </summary>
    public class Button : Microsoft.Maui.Controls.Button
    {
    }
}
