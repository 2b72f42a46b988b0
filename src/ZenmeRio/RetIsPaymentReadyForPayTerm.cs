/*
 * Result of GetRetIsPaymentReady. A fresh instance has Enabled and Error false, which means the
 * line is handled but not ready. Null, not this object, means the terminal does not handle the
 * line.
 */
namespace ZenmeRio
{
    public class RetIsPaymentReadyForPayTerm
    {
        bool enabled = false;
        double amount = 0;
        string acode = null;
        bool error = false;
        string czamtype = null;
        string czamlib = null;
        PayTerm payTerm = null;

        /// <summary>
        /// Set to true only after the amount and currency checks pass.
        /// </summary>
        public bool Enabled { get { return enabled; } set { enabled = value; } }
        public double Amount { get { return amount; } set { amount = value; } }
        public string Acode { get { return acode; } set { acode = value; } }
        public bool Error { get { return error; } set { error = value; } }
        public string CzamType { get { return czamtype; } set { czamtype = value; } }
        public string CzamLib { get { return czamlib; } set { czamlib = value; } }
        public PayTerm PayTerm { get { return payTerm; } set { payTerm = value; } }
    }
}
