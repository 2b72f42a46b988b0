/*
 * Gets a SQL password tied to an Android KeyChain certificate whose thumbprint matches the one
 * requested. An alias stored under "SqlCert_" plus the thumbprint is tried first on a worker
 * thread. If that gives no result or one starting with "ERROR:", the system alias picker opens,
 * and the awaiting task resumes when Alias is called back. The fields carry the request's
 * arguments and the picked alias between the call and that callback, so each instance should serve
 * one request at a time.
 */
namespace SqlCertificates {
    using System;
    using Android.Content;
    using Android.Runtime;
    using Android.Security;
    using Java.Interop;
    using Java.Security;
    using Java.Security.Cert;
    using System.Linq;
    using Microsoft.Maui.ApplicationModel;
    using Microsoft.Maui.Storage;
    using System.Threading.Tasks;
    using System.Security.Cryptography.X509Certificates;
    using MercatorApi;

    internal class SqlCertificateAliasProvider : Java.Lang.Object, IKeyChainAliasCallback {
        private string _thumbPrint;
        private string _dataBase;
        private string _complSqlPwdDb;
        private string _chosenAlias;
        private TaskCompletionSource<string> _aliasCompletion;

        internal async Task<string> GetSqlPasswordAsync(String thumbPrint, String dataBase, String complSqlPwdDb) {
            String password = await ResolveSqlPasswordAsync(thumbPrint, dataBase, complSqlPwdDb);
            // Only an alias picked through the callback is saved; when the stored alias works,
            // _chosenAlias stays null and storage is left unchanged.
            if (_chosenAlias != null) await SecureStorage.Default.SetAsync("SqlCert_" + thumbPrint, _chosenAlias);
            return password;
        }

        private async Task<String> ResolveSqlPasswordAsync(String thumbPrint, String dataBase, String complSqlPwdDb){
            String right = null;
            _thumbPrint = thumbPrint;
            _dataBase = dataBase;
            _complSqlPwdDb = complSqlPwdDb;
            // Cleared so a previous call's alias can't be saved under this thumbprint.
            _chosenAlias = null;
            String choosedThumbPrint = await SecureStorage.Default.GetAsync("SqlCert_" + thumbPrint);
            if (choosedThumbPrint != null) {
                // The KeyChain lookups are run via Task.Run instead of on the caller's thread.
                await Task.Run(() => {
                    IPrivateKey key = KeyChain.GetPrivateKey(Platform.CurrentActivity, choosedThumbPrint);
                    if (key != null) {
                        Java.Security.Cert.X509Certificate[] chain = KeyChain.GetCertificateChain(Platform.CurrentActivity, choosedThumbPrint);
                        if (chain.Any()) {
                            Java.Security.Cert.X509Certificate certif = chain.First();
                            byte[] er = certif.GetEncoded();
                            X509Certificate2 gefn = new X509Certificate2(er);
                            // Thumbprints are hex strings, so they are compared ignoring case.
                            if (!gefn.Thumbprint.Equals(_thumbPrint, StringComparison.InvariantCultureIgnoreCase)) right = "ERROR:Certificate has wrong ThumbPrint!";
                            else right = MercatorSqlConnectionIni.COOJFNDHDGLCADOCFCAJAHMGLGKNIMAPNBFC(_dataBase, _complSqlPwdDb, _thumbPrint);
                        }
                    }
                });
                // A null or error result falls through to the picker, so a stale or unusable
                // stored alias can be replaced.
                if (right != null && ! right.StartsWith("ERROR:")) return right;
            }
            // Created before the picker starts, because Alias completes it.
            _aliasCompletion = new TaskCompletionSource<String>();
            // Offers only RSA keys, with no issuer, host or preselected alias hints.
            KeyChain.ChoosePrivateKeyAlias(Platform.CurrentActivity, this, new []{"RSA"}, null, null, -1, null);
            var ose = await _aliasCompletion.Task;
            return ose;

        }

        /// <summary>
        /// Picker callback; a null alias means nothing was selected. Each branch yields a string,
        /// either an "ERROR:" message or the password.
        /// </summary>
        public void Alias(string alias){
            _chosenAlias = null;
            String ret;
            if (alias == null) ret = "ERROR:Certificate not found or not selected by user!";
            else{
                IPrivateKey key = KeyChain.GetPrivateKey(Platform.CurrentActivity, alias);
                if (key == null || !key.Algorithm.Equals("RSA", StringComparison.InvariantCultureIgnoreCase)) ret = "ERROR:Private key not found!";
                else {
                    Java.Security.Cert.X509Certificate[] chain = KeyChain.GetCertificateChain(Platform.CurrentActivity, alias);
                    if (!chain.Any()) ret = "ERROR:Certificate not found! (in chain)";
                    else{
                        Java.Security.Cert.X509Certificate certif = chain.First();
                        X509Certificate2 gefn = new X509Certificate2(certif.GetEncoded());
                        if (!gefn.Thumbprint.Equals(_thumbPrint, StringComparison.InvariantCultureIgnoreCase)) ret = "ERROR:Certificate has wrong ThumbPrint!";
                        else {
                            ret = MercatorSqlConnectionIni.COOJFNDHDGLCADOCFCAJAHMGLGKNIMAPNBFC(_dataBase, _complSqlPwdDb, _thumbPrint);
                            // Recorded only on success, so that GetSqlPasswordAsync stores it.
                            _chosenAlias = alias;
                        }
                    }
                }
            }
            // Resumes the await in ResolveSqlPasswordAsync; a second SetResult on the same source
            // would throw.
            _aliasCompletion.SetResult(ret);
        }
    }
}
