/*
 * Builds HTTP clients whose default headers carry a fresh Guid, a Key hashed from the caller's
 * secret and that Guid, a config string and device details. It also decrypts strings with
 * CryptorEngine under derived keys, and posts a hashed login to a portal endpoint. K and J both
 * set the shared static CryptorEngine.SecurityKey before each Decrypt. Both throw while
 * GetRunSqlDataSetDelegate is unassigned. Decrypt failures are caught and come back as null.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Threading.Tasks;
using Newtonsoft.Json;
using static MercatorApi.Api;
using static CalvoRia.BaseCustomPage;
using MercatorController;
using DalsaTia;
using JalreDex;
using System.Globalization;
using System.Text;

namespace CalvoRia {
    public class CalvoRiaClient {
        //-----------------------------------------------------------------------------------------------------------
        public static DalsaTia.HttpClient GetHttpClient(out string k, string s, string c, string s2, string s3) {
            // A server certificate is accepted only when the platform reports no SSL policy
            // errors.
            var handler = new HttpClientHandler {
                ServerCertificateCustomValidationCallback = (message, cert2, chain, errors) => { return errors == SslPolicyErrors.None; }
            };
            DalsaTia.HttpClient httpClient = new DalsaTia.HttpClient(handler);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            string g = GetGuid();
            httpClient.DefaultRequestHeaders.Add("Guid", g);
            // The hash covers the secret s, the Guid and a fixed suffix, and the parity of the
            // Guid's first character code picks one part of it. For example, '4' (code 52, even)
            // keeps the first 32 characters, while 'a' (code 97, odd) keeps everything from index
            // 32 on.
            string k2 = Xsha256(s + g + "!@", Encoding.UTF8);
            if (g[0] % 2 == 0)
                k = k2.Substring(0, 32);
            else
                k = k2.Substring(32);
            // The same part is also returned through k, so the caller holds the key it sent.
            httpClient.DefaultRequestHeaders.Add("Key", k);
            httpClient.DefaultRequestHeaders.Add("Config", c);
            httpClient.DefaultRequestHeaders.Add("ClientVersion", "108");
            httpClient.DefaultRequestHeaders.Add("DeviceId", s2);
            httpClient.DefaultRequestHeaders.Add("DeviceName", s3);
            httpClient.DefaultRequestHeaders.Add("IsMaui", "1");
            httpClient.DefaultRequestHeaders.Add("Platform", "Android");
            return httpClient;
        }

        //-----------------------------------------------------------------------------------------------------------
        public static string[] K(string s1, string s2) {
            // This guard, shared with J, throws while the static GetRunSqlDataSetDelegate is null;
            // the PenguinToTunnel constructor is where it gets assigned.
            if (GetRunSqlDataSetDelegate == null)
                throw new ApplicationException("This method may only be used by CalvoRia !");
            string[] ret = null;
            try {
                // PadRight fills the key to 24 characters: for s2 = "abc" the key is "$!abc@"
                // followed by 18 underscores.
                CryptorEngine.SecurityKey = ("$!" + Left(s2, 21) + "@").PadRight(24, '_');
                string s = CryptorEngine.Decrypt(s1, false);
                CryptorEngine.SecurityKey = null;
                if (!string.IsNullOrEmpty(s))
                    ret = JsonConvertDeserializeObject<string[]>(s);
            } catch {
            }
            // Any exception, empty plaintext, wrong element count or blank element yields null;
            // only a pair of two non-blank strings is returned.
            if (ret == null || ret.Length != 2 || string.IsNullOrWhiteSpace(ret[0]) || string.IsNullOrWhiteSpace(ret[1]))
                return null;
            else
                return ret;
        }

        //-----------------------------------------------------------------------------------------------------------
        public static string J(string s) {
            if (GetRunSqlDataSetDelegate == null)
                throw new ApplicationException("This method may only be used by CalvoRia !");
            // Ten keys are tried, differing only in the padding digit. The eight-character date
            // plus the 14-character suffix is 22 long, so i = 3 appends "33". The first non-empty
            // decryption wins, and null comes back if all ten fail.
            for (int i = 0; i <= 9; i++) {
                CryptorEngine.SecurityKey = (DateTime.Today.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo) + "$AutoProvision").PadRight(24, i.ToString()[0]);
                try {
                    string ret = CryptorEngine.Decrypt(s, false);
                    if (!string.IsNullOrEmpty(ret))
                        return ret;
                } catch {
                }
            }
            return null;
        }

        //-----------------------------------------------------------------------------------------------------------
        public class TorlevikPortalDfaRequestDescriptor {
            public string Login { get; set; }
            public string Password { get; set; }
            public string Langue { get; set; }
            public string Key { get; set; }
            public Guid Guid { get; set; }
        }

		public class TorlevikPortalDfaRequestResponseDescriptor {
			public string Code { get; set; }
			public string Error { get; set; }
		}

		/// <summary>
		/// The caller's Guid and Key are overwritten: a new Guid is drawn and Key hashes it with
		/// Login and Password, so each post carries a different key.
		/// </summary>
		public static Task<TorlevikPortalDfaRequestResponseDescriptor> PostAsyncTorlevikPortalDfa(TorlevikPortalDfaRequestDescriptor torlevikPortalDfaRequestDescriptor) {
			torlevikPortalDfaRequestDescriptor.Guid = Guid.NewGuid();
			torlevikPortalDfaRequestDescriptor.Key = Xsha256(torlevikPortalDfaRequestDescriptor.Guid.ToString() + "@" + torlevikPortalDfaRequestDescriptor.Login + "#" + torlevikPortalDfaRequestDescriptor.Password + "&", Encoding.UTF8);
			return xFunctions.xCallWebService<TorlevikPortalDfaRequestResponseDescriptor>("https://api.vendor.example/api/PortalDfa", torlevikPortalDfaRequestDescriptor, 5);
		}
	}
}
