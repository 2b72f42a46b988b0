/*
 * Holds the completion source through which the array dialog returns its result.
 */
namespace CalvoRia;

public static partial class Dialogs
{
    private partial class DecimalArrayDialog
    {
        internal TaskCompletionSource<decimal[]?> TaskCompletion;
    }
}
