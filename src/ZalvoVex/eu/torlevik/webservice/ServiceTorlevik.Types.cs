// The types that wsdl.exe generates beside the ServiceTorlevik proxy and that the tree lacks:
// one CompletedEventArgs per operation (its Result is the operation's return value) and the two
// return types of the jobs operations, whose fields nothing reads.
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;

namespace ZalvoVex.eu.torlevik.webservice
{
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class TestLicenceCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal TestLicenceCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class GetCertifCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal GetCertifCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class GetLastCertifCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal GetLastCertifCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class UpdateUnikeyCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal UpdateUnikeyCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class LogBugCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal LogBugCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class LogTriggersCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal LogTriggersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class LogUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal LogUpdateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class LogIsaGoCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal LogIsaGoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class GetSnkCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal GetSnkCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class DeoCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal DeoCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class JobsPushCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal JobsPushCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class JobsGetNewBundlesCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal JobsGetNewBundlesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public JobsGetNewBundlesReturnType Result { get { RaiseExceptionIfNecessary(); return (JobsGetNewBundlesReturnType)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class JobsGetDoneBundleCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal JobsGetDoneBundleCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public JobsGetDoneBundleReturnType Result { get { RaiseExceptionIfNecessary(); return (JobsGetDoneBundleReturnType)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class JobsMarkAsDoneCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal JobsMarkAsDoneCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public partial class JobsDeleteCompletedEventArgs : AsyncCompletedEventArgs
    {
        private readonly object[] results;
        internal JobsDeleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { RaiseExceptionIfNecessary(); return (string)results[0]; } }
    }

    [GeneratedCode("System.Xml", "4.6.1038.0")]
    [Serializable]
    [XmlType(Namespace = "http://webservice.torlevik.example/")]
    public partial class JobsGetNewBundlesReturnType { }

    [GeneratedCode("System.Xml", "4.6.1038.0")]
    [Serializable]
    [XmlType(Namespace = "http://webservice.torlevik.example/")]
    public partial class JobsGetDoneBundleReturnType { }
}
