/*
 * Pairs a Coupure string with an amount; only this assembly sets them.
 */
namespace ZenmeRio
{
    public class RetPayTermCashDepositRemitting
    {
        public string Coupure { get; internal set; }
        public double Amount { get; internal set; }
    }
}
