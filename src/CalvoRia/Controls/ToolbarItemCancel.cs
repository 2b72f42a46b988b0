/*
 * Toolbar item preset with the cancel icon image.
 */
namespace CalvoRia.Controls;

public class ToolbarItemCancel : ToolbarItem
{
    public ToolbarItemCancel() => IconImageSource = "annule_30.png";
}
