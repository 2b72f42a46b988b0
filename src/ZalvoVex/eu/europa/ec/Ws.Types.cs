// The generated event arguments that the VIES delegates of Ws.cs name; the proxy that would raise
// them is not in the tree.
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;

namespace ZalvoVex.eu.europa.ec
{
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class checkVatCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal checkVatCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class checkVatApproxCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal checkVatApproxCompletedEventArgs(Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
