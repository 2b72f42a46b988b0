using System.CodeDom.Compiler;

namespace ZalvoVex.eu.torlevik.webservice
{
    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void DeoCompletedEventHandler(object sender, DeoCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void GetCertifCompletedEventHandler(object sender, GetCertifCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void GetLastCertifCompletedEventHandler(object sender, GetLastCertifCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void GetSnkCompletedEventHandler(object sender, GetSnkCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void JobsDeleteCompletedEventHandler(object sender, JobsDeleteCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void JobsGetDoneBundleCompletedEventHandler(object sender, JobsGetDoneBundleCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void JobsGetNewBundlesCompletedEventHandler(object sender, JobsGetNewBundlesCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void JobsMarkAsDoneCompletedEventHandler(object sender, JobsMarkAsDoneCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void JobsPushCompletedEventHandler(object sender, JobsPushCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void LogBugCompletedEventHandler(object sender, LogBugCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void LogIsaGoCompletedEventHandler(object sender, LogIsaGoCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void LogTriggersCompletedEventHandler(object sender, LogTriggersCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void LogUpdateCompletedEventHandler(object sender, LogUpdateCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void TestLicenceCompletedEventHandler(object sender, TestLicenceCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.6.1038.0")]
    public delegate void UpdateUnikeyCompletedEventHandler(object sender, UpdateUnikeyCompletedEventArgs e);
}
