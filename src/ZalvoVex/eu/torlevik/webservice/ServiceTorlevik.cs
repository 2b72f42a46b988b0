namespace ZalvoVex.eu.torlevik.webservice {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.6.1038.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ServiceTorlevikSoap", Namespace="http://webservice.torlevik.example/")]
    public class ServiceTorlevik : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback TestLicenceOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetCertifOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetLastCertifOperationCompleted;
        
        private System.Threading.SendOrPostCallback UpdateUnikeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogBugOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogTriggersOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogUpdateOperationCompleted;
        
        private System.Threading.SendOrPostCallback LogIsaGoOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetSnkOperationCompleted;
        
        private System.Threading.SendOrPostCallback DeoOperationCompleted;
        
        private System.Threading.SendOrPostCallback JobsPushOperationCompleted;
        
        private System.Threading.SendOrPostCallback JobsGetNewBundlesOperationCompleted;
        
        private System.Threading.SendOrPostCallback JobsGetDoneBundleOperationCompleted;
        
        private System.Threading.SendOrPostCallback JobsMarkAsDoneOperationCompleted;
        
        private System.Threading.SendOrPostCallback JobsDeleteOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public ServiceTorlevik() {
            this.Url = global::ZalvoVex.Properties.Settings.Default.ZalvoVex_eu_torlevik_webservice_ServiceTorlevik;
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event TestLicenceCompletedEventHandler TestLicenceCompleted;
        
        public event GetCertifCompletedEventHandler GetCertifCompleted;
        
        public event GetLastCertifCompletedEventHandler GetLastCertifCompleted;
        
        public event UpdateUnikeyCompletedEventHandler UpdateUnikeyCompleted;
        
        public event LogBugCompletedEventHandler LogBugCompleted;
        
        public event LogTriggersCompletedEventHandler LogTriggersCompleted;
        
        public event LogUpdateCompletedEventHandler LogUpdateCompleted;
        
        public event LogIsaGoCompletedEventHandler LogIsaGoCompleted;
        
        public event GetSnkCompletedEventHandler GetSnkCompleted;
        
        public event DeoCompletedEventHandler DeoCompleted;
        
        public event JobsPushCompletedEventHandler JobsPushCompleted;
        
        public event JobsGetNewBundlesCompletedEventHandler JobsGetNewBundlesCompleted;
        
        public event JobsGetDoneBundleCompletedEventHandler JobsGetDoneBundleCompleted;
        
        public event JobsMarkAsDoneCompletedEventHandler JobsMarkAsDoneCompleted;
        
        public event JobsDeleteCompletedEventHandler JobsDeleteCompleted;
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/TestLicence", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string TestLicence(string util, string site, string appl, string sha1) {
            object[] results = this.Invoke("TestLicence", new object[] {
                        util,
                        site,
                        appl,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void TestLicenceAsync(string util, string site, string appl, string sha1) {
            this.TestLicenceAsync(util, site, appl, sha1, null);
        }
        
        public void TestLicenceAsync(string util, string site, string appl, string sha1, object userState) {
            if ((this.TestLicenceOperationCompleted == null)) {
                this.TestLicenceOperationCompleted = new System.Threading.SendOrPostCallback(this.OnTestLicenceOperationCompleted);
            }
            this.InvokeAsync("TestLicence", new object[] {
                        util,
                        site,
                        appl,
                        sha1}, this.TestLicenceOperationCompleted, userState);
        }
        
        private void OnTestLicenceOperationCompleted(object arg) {
            if ((this.TestLicenceCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.TestLicenceCompleted(this, new TestLicenceCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/GetCertif", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetCertif(string s) {
            object[] results = this.Invoke("GetCertif", new object[] {
                        s});
            return ((string)(results[0]));
        }
        
        public void GetCertifAsync(string s) {
            this.GetCertifAsync(s, null);
        }
        
        public void GetCertifAsync(string s, object userState) {
            if ((this.GetCertifOperationCompleted == null)) {
                this.GetCertifOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetCertifOperationCompleted);
            }
            this.InvokeAsync("GetCertif", new object[] {
                        s}, this.GetCertifOperationCompleted, userState);
        }
        
        private void OnGetCertifOperationCompleted(object arg) {
            if ((this.GetCertifCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetCertifCompleted(this, new GetCertifCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/GetLastCertif", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetLastCertif(string d_id, string sha1) {
            object[] results = this.Invoke("GetLastCertif", new object[] {
                        d_id,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void GetLastCertifAsync(string d_id, string sha1) {
            this.GetLastCertifAsync(d_id, sha1, null);
        }
        
        public void GetLastCertifAsync(string d_id, string sha1, object userState) {
            if ((this.GetLastCertifOperationCompleted == null)) {
                this.GetLastCertifOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetLastCertifOperationCompleted);
            }
            this.InvokeAsync("GetLastCertif", new object[] {
                        d_id,
                        sha1}, this.GetLastCertifOperationCompleted, userState);
        }
        
        private void OnGetLastCertifOperationCompleted(object arg) {
            if ((this.GetLastCertifCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetLastCertifCompleted(this, new GetLastCertifCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/UpdateUnikey", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string UpdateUnikey(string s) {
            object[] results = this.Invoke("UpdateUnikey", new object[] {
                        s});
            return ((string)(results[0]));
        }
        
        public void UpdateUnikeyAsync(string s) {
            this.UpdateUnikeyAsync(s, null);
        }
        
        public void UpdateUnikeyAsync(string s, object userState) {
            if ((this.UpdateUnikeyOperationCompleted == null)) {
                this.UpdateUnikeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnUpdateUnikeyOperationCompleted);
            }
            this.InvokeAsync("UpdateUnikey", new object[] {
                        s}, this.UpdateUnikeyOperationCompleted, userState);
        }
        
        private void OnUpdateUnikeyOperationCompleted(object arg) {
            if ((this.UpdateUnikeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.UpdateUnikeyCompleted(this, new UpdateUnikeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/LogBug", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogBug(string id, string memo, string sha1) {
            object[] results = this.Invoke("LogBug", new object[] {
                        id,
                        memo,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void LogBugAsync(string id, string memo, string sha1) {
            this.LogBugAsync(id, memo, sha1, null);
        }
        
        public void LogBugAsync(string id, string memo, string sha1, object userState) {
            if ((this.LogBugOperationCompleted == null)) {
                this.LogBugOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogBugOperationCompleted);
            }
            this.InvokeAsync("LogBug", new object[] {
                        id,
                        memo,
                        sha1}, this.LogBugOperationCompleted, userState);
        }
        
        private void OnLogBugOperationCompleted(object arg) {
            if ((this.LogBugCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogBugCompleted(this, new LogBugCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/LogTriggers", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogTriggers(string id, string memo, string sha1) {
            object[] results = this.Invoke("LogTriggers", new object[] {
                        id,
                        memo,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void LogTriggersAsync(string id, string memo, string sha1) {
            this.LogTriggersAsync(id, memo, sha1, null);
        }
        
        public void LogTriggersAsync(string id, string memo, string sha1, object userState) {
            if ((this.LogTriggersOperationCompleted == null)) {
                this.LogTriggersOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogTriggersOperationCompleted);
            }
            this.InvokeAsync("LogTriggers", new object[] {
                        id,
                        memo,
                        sha1}, this.LogTriggersOperationCompleted, userState);
        }
        
        private void OnLogTriggersOperationCompleted(object arg) {
            if ((this.LogTriggersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogTriggersCompleted(this, new LogTriggersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/LogUpdate", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogUpdate(string id, string v1, string v2, string mod, string zips, string dir, string server, string idt, string sha1) {
            object[] results = this.Invoke("LogUpdate", new object[] {
                        id,
                        v1,
                        v2,
                        mod,
                        zips,
                        dir,
                        server,
                        idt,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void LogUpdateAsync(string id, string v1, string v2, string mod, string zips, string dir, string server, string idt, string sha1) {
            this.LogUpdateAsync(id, v1, v2, mod, zips, dir, server, idt, sha1, null);
        }
        
        public void LogUpdateAsync(string id, string v1, string v2, string mod, string zips, string dir, string server, string idt, string sha1, object userState) {
            if ((this.LogUpdateOperationCompleted == null)) {
                this.LogUpdateOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogUpdateOperationCompleted);
            }
            this.InvokeAsync("LogUpdate", new object[] {
                        id,
                        v1,
                        v2,
                        mod,
                        zips,
                        dir,
                        server,
                        idt,
                        sha1}, this.LogUpdateOperationCompleted, userState);
        }
        
        private void OnLogUpdateOperationCompleted(object arg) {
            if ((this.LogUpdateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogUpdateCompleted(this, new LogUpdateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/LogIsaGo", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogIsaGo(string util, string site, string appl, string company, string user, string userId, string sha1) {
            object[] results = this.Invoke("LogIsaGo", new object[] {
                        util,
                        site,
                        appl,
                        company,
                        user,
                        userId,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void LogIsaGoAsync(string util, string site, string appl, string company, string user, string userId, string sha1) {
            this.LogIsaGoAsync(util, site, appl, company, user, userId, sha1, null);
        }
        
        public void LogIsaGoAsync(string util, string site, string appl, string company, string user, string userId, string sha1, object userState) {
            if ((this.LogIsaGoOperationCompleted == null)) {
                this.LogIsaGoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogIsaGoOperationCompleted);
            }
            this.InvokeAsync("LogIsaGo", new object[] {
                        util,
                        site,
                        appl,
                        company,
                        user,
                        userId,
                        sha1}, this.LogIsaGoOperationCompleted, userState);
        }
        
        private void OnLogIsaGoOperationCompleted(object arg) {
            if ((this.LogIsaGoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogIsaGoCompleted(this, new LogIsaGoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/GetSnk", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetSnk(string snkname, string sha1) {
            object[] results = this.Invoke("GetSnk", new object[] {
                        snkname,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void GetSnkAsync(string snkname, string sha1) {
            this.GetSnkAsync(snkname, sha1, null);
        }
        
        public void GetSnkAsync(string snkname, string sha1, object userState) {
            if ((this.GetSnkOperationCompleted == null)) {
                this.GetSnkOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetSnkOperationCompleted);
            }
            this.InvokeAsync("GetSnk", new object[] {
                        snkname,
                        sha1}, this.GetSnkOperationCompleted, userState);
        }
        
        private void OnGetSnkOperationCompleted(object arg) {
            if ((this.GetSnkCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetSnkCompleted(this, new GetSnkCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/Deo", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Deo(string stem, string version, string tr, string sha1) {
            object[] results = this.Invoke("Deo", new object[] {
                        stem,
                        version,
                        tr,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void DeoAsync(string stem, string version, string tr, string sha1) {
            this.DeoAsync(stem, version, tr, sha1, null);
        }
        
        public void DeoAsync(string stem, string version, string tr, string sha1, object userState) {
            if ((this.DeoOperationCompleted == null)) {
                this.DeoOperationCompleted = new System.Threading.SendOrPostCallback(this.OnDeoOperationCompleted);
            }
            this.InvokeAsync("Deo", new object[] {
                        stem,
                        version,
                        tr,
                        sha1}, this.DeoOperationCompleted, userState);
        }
        
        private void OnDeoOperationCompleted(object arg) {
            if ((this.DeoCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.DeoCompleted(this, new DeoCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/JobsPush", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string JobsPush(string id, string nom_util_ori, string nom_site_ori, string nom_util_dest, string nom_site_dest, string id_dest, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bundle, string sha1) {
            object[] results = this.Invoke("JobsPush", new object[] {
                        id,
                        nom_util_ori,
                        nom_site_ori,
                        nom_util_dest,
                        nom_site_dest,
                        id_dest,
                        bundle,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void JobsPushAsync(string id, string nom_util_ori, string nom_site_ori, string nom_util_dest, string nom_site_dest, string id_dest, byte[] bundle, string sha1) {
            this.JobsPushAsync(id, nom_util_ori, nom_site_ori, nom_util_dest, nom_site_dest, id_dest, bundle, sha1, null);
        }
        
        public void JobsPushAsync(string id, string nom_util_ori, string nom_site_ori, string nom_util_dest, string nom_site_dest, string id_dest, byte[] bundle, string sha1, object userState) {
            if ((this.JobsPushOperationCompleted == null)) {
                this.JobsPushOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJobsPushOperationCompleted);
            }
            this.InvokeAsync("JobsPush", new object[] {
                        id,
                        nom_util_ori,
                        nom_site_ori,
                        nom_util_dest,
                        nom_site_dest,
                        id_dest,
                        bundle,
                        sha1}, this.JobsPushOperationCompleted, userState);
        }
        
        private void OnJobsPushOperationCompleted(object arg) {
            if ((this.JobsPushCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JobsPushCompleted(this, new JobsPushCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/JobsGetNewBundles", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobsGetNewBundlesReturnType JobsGetNewBundles(string id_dest, string sha1) {
            object[] results = this.Invoke("JobsGetNewBundles", new object[] {
                        id_dest,
                        sha1});
            return ((JobsGetNewBundlesReturnType)(results[0]));
        }
        
        public void JobsGetNewBundlesAsync(string id_dest, string sha1) {
            this.JobsGetNewBundlesAsync(id_dest, sha1, null);
        }
        
        public void JobsGetNewBundlesAsync(string id_dest, string sha1, object userState) {
            if ((this.JobsGetNewBundlesOperationCompleted == null)) {
                this.JobsGetNewBundlesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJobsGetNewBundlesOperationCompleted);
            }
            this.InvokeAsync("JobsGetNewBundles", new object[] {
                        id_dest,
                        sha1}, this.JobsGetNewBundlesOperationCompleted, userState);
        }
        
        private void OnJobsGetNewBundlesOperationCompleted(object arg) {
            if ((this.JobsGetNewBundlesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JobsGetNewBundlesCompleted(this, new JobsGetNewBundlesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/JobsGetDoneBundle", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public JobsGetDoneBundleReturnType JobsGetDoneBundle(string id, string sha1) {
            object[] results = this.Invoke("JobsGetDoneBundle", new object[] {
                        id,
                        sha1});
            return ((JobsGetDoneBundleReturnType)(results[0]));
        }
        
        public void JobsGetDoneBundleAsync(string id, string sha1) {
            this.JobsGetDoneBundleAsync(id, sha1, null);
        }
        
        public void JobsGetDoneBundleAsync(string id, string sha1, object userState) {
            if ((this.JobsGetDoneBundleOperationCompleted == null)) {
                this.JobsGetDoneBundleOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJobsGetDoneBundleOperationCompleted);
            }
            this.InvokeAsync("JobsGetDoneBundle", new object[] {
                        id,
                        sha1}, this.JobsGetDoneBundleOperationCompleted, userState);
        }
        
        private void OnJobsGetDoneBundleOperationCompleted(object arg) {
            if ((this.JobsGetDoneBundleCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JobsGetDoneBundleCompleted(this, new JobsGetDoneBundleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/JobsMarkAsDone", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string JobsMarkAsDone(string id, string langue, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] bundle, string sha1) {
            object[] results = this.Invoke("JobsMarkAsDone", new object[] {
                        id,
                        langue,
                        bundle,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void JobsMarkAsDoneAsync(string id, string langue, byte[] bundle, string sha1) {
            this.JobsMarkAsDoneAsync(id, langue, bundle, sha1, null);
        }
        
        public void JobsMarkAsDoneAsync(string id, string langue, byte[] bundle, string sha1, object userState) {
            if ((this.JobsMarkAsDoneOperationCompleted == null)) {
                this.JobsMarkAsDoneOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJobsMarkAsDoneOperationCompleted);
            }
            this.InvokeAsync("JobsMarkAsDone", new object[] {
                        id,
                        langue,
                        bundle,
                        sha1}, this.JobsMarkAsDoneOperationCompleted, userState);
        }
        
        private void OnJobsMarkAsDoneOperationCompleted(object arg) {
            if ((this.JobsMarkAsDoneCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JobsMarkAsDoneCompleted(this, new JobsMarkAsDoneCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservice.torlevik.example/JobsDelete", RequestNamespace="http://webservice.torlevik.example/", ResponseNamespace="http://webservice.torlevik.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string JobsDelete(string id, string langue, string sha1) {
            object[] results = this.Invoke("JobsDelete", new object[] {
                        id,
                        langue,
                        sha1});
            return ((string)(results[0]));
        }
        
        public void JobsDeleteAsync(string id, string langue, string sha1) {
            this.JobsDeleteAsync(id, langue, sha1, null);
        }
        
        public void JobsDeleteAsync(string id, string langue, string sha1, object userState) {
            if ((this.JobsDeleteOperationCompleted == null)) {
                this.JobsDeleteOperationCompleted = new System.Threading.SendOrPostCallback(this.OnJobsDeleteOperationCompleted);
            }
            this.InvokeAsync("JobsDelete", new object[] {
                        id,
                        langue,
                        sha1}, this.JobsDeleteOperationCompleted, userState);
        }
        
        private void OnJobsDeleteOperationCompleted(object arg) {
            if ((this.JobsDeleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.JobsDeleteCompleted(this, new JobsDeleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}
