/*
 * The entries of the security-scheme and acquirer lists a terminal reports.
 */
namespace MelraTec.TlvCashRegisterLib
{
    internal class SecurityScheme
    {
        public int SecurityId;
        public string Name;
    }

    internal class Acquirer
    {
        public int AcquirerId;
        public string Name;
    }
}
