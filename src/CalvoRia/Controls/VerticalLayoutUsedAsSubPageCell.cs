/*
 * Vertical stack layout subclass that adds no members or behaviour of its own.
 */
namespace CalvoRia.Controls;

public class VerticalLayoutUsedAsSubPageCell : VerticalStackLayout
{
    public VerticalLayoutUsedAsSubPageCell() { }
}
