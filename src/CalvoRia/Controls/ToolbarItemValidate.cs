/*
 * Toolbar items preset with a validate icon, one using the separate no-close variant.
 */
namespace CalvoRia.Controls;

public class ToolbarItemValidate : ToolbarItem
{
    public ToolbarItemValidate() => IconImageSource = "valide_30.png";
}

public class ToolbarItemValidateNoClose : ToolbarItem
{
    public ToolbarItemValidateNoClose() => IconImageSource = "valide_noclose_30.png";
}
