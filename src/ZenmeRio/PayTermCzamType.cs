/*
 * The CZAM terminal type that Globals.payTermCzam holds. Its driver files (PayTermCzam.cs, .2, .3,
 * _2_0_5) are another version with hidden strings and stay out of the build; nothing assigns
 * Globals.payTermCzam, so this declaration keeps the field's type and that behaviour.
 */
namespace ZenmeRio
{
    public partial class PayTermCzam
    {
    }
}
