using System;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Data;
using ValreZo;
using System.Security.Cryptography;
using System.Text;

namespace JalreDex
{
    public class CryptorEngine
    {
        #region User specific convenient tools

        public static string SecurityKey;

        #region defective code (kept for compatibility reasons, unless you're a skilled hacker!)

        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(toEncrypt);

            System.String key = SecurityKey;

            if (useHashing)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                md5.Clear();
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            var tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static string Decrypt(string cipherString, bool useHashing)
        {
            if (String.IsNullOrEmpty(cipherString))
                return cipherString;

            byte[] keyArray;
            byte[] toDecryptArray = Convert.FromBase64String(cipherString);

            System.String key = SecurityKey;

            if (useHashing)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                md5.Clear();
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            var tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
            tdes.Clear();
            return Encoding.UTF8.GetString(resultArray);
        }

        public static byte[] Encrypt(byte[] toEncryptArray, bool useHashing)
        {
            byte[] keyArray;

            System.String key = SecurityKey;

            if (useHashing)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                md5.Clear();
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            var tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateEncryptor();
            byte[] resultArray =
            cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return resultArray;
        }

        public static byte[] Decrypt(byte[] toEncryptArray, bool useHashing)
        {
            byte[] keyArray;

            System.String key = SecurityKey;

            if (useHashing)
            {
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
                keyArray = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                md5.Clear();
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            var tdes = new TripleDESCryptoServiceProvider();
            tdes.Key = keyArray;
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;

            ICryptoTransform cTransform = tdes.CreateDecryptor();

            byte[] resultArray =
            cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            tdes.Clear();
            return resultArray;
        }
        #endregion
        #region new user secure code (uses AES 256 with RSA asymmetric encrypted key)

        internal const int KeyLen = 32;

        internal static X509Certificate2 mercatorCertificate;

        static bool useLocalMachineStore = false;

        public static bool UseLocalMachineStore
        {
            get => useLocalMachineStore;
            set
            {
                if (mercatorCertificate != null)
                    throw new ApplicationException("Certificate already loaded!");
                useLocalMachineStore = value;
            }
        }

        public static StoreLocation? CertificatedLoadedFrom { get; private set; }
        public static string MercatorCertificateError { get; private set; }

        public static string MercatorCertificateThumbprint => mercatorCertificate?.Thumbprint;
        public static void LoadMercatorCertificate(string thumbPrint)
        {
            MercatorCertificateError = null;
            CertificatedLoadedFrom = null;
            try
            {
                CertificatedLoadedFrom = MercatorApi.Api.IsMercatorShieldService || MercatorApi.Api.IsMcdServerService || MercatorApi.Api.IsRestApiWebService || useLocalMachineStore ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;
                StoreName storeName = StoreName.My;
                using (X509Store store = new X509Store(storeName, (StoreLocation)CertificatedLoadedFrom))
                {
                    store.Open(OpenFlags.ReadOnly);
                    X509Certificate2 certificate = store.Certificates.OfType<X509Certificate2>()
                      .FirstOrDefault(c => c.Thumbprint.Equals(thumbPrint, StringComparison.InvariantCultureIgnoreCase));
                    store.Close();

                    if (certificate == null)
                    {
                        MercatorCertificateError = "Mercator certificate not found in personal store of current user!";
                        return;
                    }

                    using (RSA privateKey = certificate.GetRSAPrivateKey())
                    {
                        if (privateKey == null)
                        {
                            MercatorCertificateError = "Mercator certificate has no accessible private key!";
                            return;
                        }
                    }

                    mercatorCertificate = certificate;
                }
            }
            catch (Exception ex)
            {
                MercatorCertificateError = ex.Message;
                mercatorCertificate = null;
            }
        }

        private static byte[] createKey()
        {
            byte[] key = new byte[KeyLen];
            RandomNumberGenerator.Create().GetBytes(key);
            return key;
        }

        internal static byte[] EncryptAes(string plainTextString, byte[] encryptKey)
        {
            if (encryptKey.Length != KeyLen)
                throw new ApplicationException(
                  $"Encryption key length expected = {KeyLen}!"
                );

            using (Aes aes = Aes.Create())
            {
                aes.Key = encryptKey;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw=="); //We need to set an IV though
                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream mStrm = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(mStrm, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(cryptoStream))
                            {
                                sw.Write(plainTextString);
                            }
                            return mStrm.ToArray();
                        }
                    }
                }
            }
        }

        internal static byte[] EncryptAes(byte[] plainTextBytes, byte[] encryptKey)
        {
            if (encryptKey.Length != KeyLen)
                throw new ApplicationException(
                  $"Encryption key length expected = {KeyLen}!"
                );

            using (Aes aes = Aes.Create())
            {
                aes.Key = encryptKey;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw=="); //We need to set an IV though
                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream mStrm = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(mStrm, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                        }
                        return mStrm.ToArray();
                    }
                }
            }
        }

        internal static string DecryptAes(byte[] cipherTextBytes, byte[] encryptKey)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = encryptKey;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw=="); //We need to set an IV though
                using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream mStrm = new MemoryStream(cipherTextBytes))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(mStrm, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader reader = new StreamReader(cryptoStream))
                            {
                                return reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        internal static byte[] DecryptAesToBytes(byte[] cryptBytes, byte[] encryptKey)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = encryptKey;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw=="); //We need to set an IV though
                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cryptBytes, 0, cryptBytes.Length);
                        cs.Close();
                    }
                    return ms.ToArray();
                }
            }
        }

        internal static byte[] EncryptRsa(X509Certificate2 certificate, string plainTextString)
        {
            using (var publicKey = certificate.GetRSAPublicKey())
            {
                using (var dec = new RSACng())
                {
                    dec.ImportParameters(publicKey.ExportParameters(false));
                    byte[] dataToEncrypt = Encoding.Unicode.GetBytes(plainTextString);
                    return dec.Encrypt(dataToEncrypt, RSAEncryptionPadding.OaepSHA256);
                }
            }
        }

        internal static byte[] EncryptRsa(X509Certificate2 certificate, byte[] plainTextBytes)
        {
            using (var publicKey = certificate.GetRSAPublicKey())
            {
                using (var dec = new RSACng())
                {
                    dec.ImportParameters(publicKey.ExportParameters(false));
                    return dec.Encrypt(plainTextBytes, RSAEncryptionPadding.OaepSHA256);
                }
            }
        }

        internal static byte[] DecryptRsa(X509Certificate2 certificate, byte[] cipherTextBytes)
        {
            using (var privateKey = certificate.GetRSAPrivateKey())
            {
                return privateKey.Decrypt(cipherTextBytes, RSAEncryptionPadding.OaepSHA256);
            }
        }

        internal static string DecryptRsa(X509Certificate2 certificate, string cipherTextString)
        {
            using (var privateKey = certificate.GetRSAPrivateKey())
            {
                byte[] convertedbytes = Convert.FromBase64String(cipherTextString);
                byte[] plainBytes = privateKey.Decrypt(convertedbytes, RSAEncryptionPadding.OaepSHA256);
                return Encoding.Unicode.GetString(plainBytes);
            }
        }

        #region this is for string encryption

        private static readonly string chr1 = MercatorApi.Api.ChrInternal(1);
        private static readonly string chr2 = MercatorApi.Api.ChrInternal(2);
        private static readonly string chr3 = MercatorApi.Api.ChrInternal(3);
        public static bool IsMercatorEncrypted(string s) => !String.IsNullOrWhiteSpace(s) && s.StartsWith(chr1) && s.EndsWith(chr3) && s.Contains(chr2);


        public static string MercatorEncryptRsaAes(string clearMessage, X509Certificate2 certificate = null)
        {
            if (IsMercatorEncrypted(clearMessage))
                throw new ApplicationException("Message is already encrypted!");

            if (certificate == null && mercatorCertificate == null)
                throw new ApplicationException("No certificate provided for encryption!");

            if (certificate == null)
                certificate = mercatorCertificate;

            byte[] keyBytes = createKey();

            return
                chr1 +
                Convert.ToBase64String(CryptorEngine.EncryptRsa(certificate, keyBytes)) +
                chr2 +
                Convert.ToBase64String(CryptorEngine.EncryptAes(clearMessage, keyBytes)) +
                chr3;
        }

        public static string[] MercatorEncryptRsaAes(string[] clearMessages, X509Certificate2 certificate = null)
        {
            if (certificate == null && mercatorCertificate == null)
                throw new ApplicationException("No certificate provided for encryption!");

            string[] ret = new string[clearMessages.Length];
            for (int i = 0; i < clearMessages.Length; i++)
            {
                // Each message gets its own key: with the fixed IV, a shared key would give equal
                // messages equal ciphertexts.
                byte[] keyBytes = createKey();

                string preAmble =
                    chr1 +
                    Convert.ToBase64String(CryptorEngine.EncryptRsa(certificate ?? mercatorCertificate, keyBytes)) +
                    chr2;

                if (clearMessages[i].StartsWith(chr1) && clearMessages[i].EndsWith(chr3) && clearMessages[i].Contains(chr2))
                    throw new ApplicationException("Message is already encrypted!");
                ret[i] =
                  preAmble +
                  Convert.ToBase64String(CryptorEngine.EncryptAes(clearMessages[i], keyBytes)) +
                  chr3;
            }

            return ret;
        }

        internal static string MercatorDecryptRsaAes(string encryptedString)
        {
            var callingAsm = Assembly.GetCallingAssembly();
            if (!callingAsm.ToString().Contains("Anonymously Hosted DynamicMethods Assembly") && callingAsm != typeof(CryptorEngine).Assembly)
                throw new ApplicationException($"This method is not available in this context! {callingAsm} <> {typeof(CryptorEngine).Assembly}");
            
            if (!IsMercatorEncrypted(encryptedString))
                throw new ApplicationException("Encrypted string is not compatible with MercatorDecryptRsaAes!");

            if (mercatorCertificate == null)
            {
#if NETFRAMEWORK
                if (MercatorController.Globals._params != null && MercatorController.Globals._params.ContainsKey("CERT_THUMB") && !String.IsNullOrEmpty(MercatorController.Globals._params["CERT_THUMB"]))
                    throw new ApplicationException(String.Format(MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                    "Certificate with thumbprint {0} not loaded in Mercator!",
                    "Certificaat met thumbprint {0} niet geladen in Mercator!",
                    "Certificat avec empreinte {0} non chargé dans Mercator\u00A0!"), $"\"{MercatorController.Globals._params["CERT_THUMB"]}\""));
                else
#endif
                    throw new ApplicationException(MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "No SQL certificate loaded in Mercator!", "Geen SQL-certificaat geladen in Mercator!", "Aucun certificat SQL chargé dans Mercator !"));
            }

            int ichr2 = encryptedString.IndexOf('\u0002');
            string rsaPart = encryptedString.Substring(1, ichr2 - 1);
            byte[] rsaPartBytes = Convert.FromBase64String(rsaPart);
            byte[] decryptedAesKeyBytes = CryptorEngine.DecryptRsa(mercatorCertificate, rsaPartBytes);

            string aesPart = encryptedString.Substring(ichr2 + 1, encryptedString.Length - ichr2 - 2);
            byte[] aesPartBytes = Convert.FromBase64String(aesPart);
            string decryptedMessage = CryptorEngine.DecryptAes(aesPartBytes, decryptedAesKeyBytes);
            return decryptedMessage;
        }

        #endregion
        #region this is for byte arrays encryption

        private static readonly byte[] startBytes = new byte[] { 1, 2, 3, 1, 2, 3, 1, 2, 3, 0 };
        private static readonly byte[] endBytes = new byte[] { 0, 1, 2, 3, 1, 2, 3, 1, 2, 3 };
        public static bool IsMercatorEncrypted(byte[] bytes) => bytes != null && bytes.Length > startBytes.Length + endBytes.Length + 5 && bytes.StartsWith(startBytes) && bytes.EndsWith(endBytes) && bytes[startBytes.Length + 4] == 2;

        public static byte[] MercatorEncryptRsaAes(byte[] clearMessage, X509Certificate2 certificate = null)
        {
            if (clearMessage.StartsWith(startBytes) && clearMessage.EndsWith(endBytes))
                throw new ApplicationException("Message is already encrypted!");

            if (certificate == null && mercatorCertificate == null)
                throw new ApplicationException("No certificate provided for encryption!");

            if (certificate == null)
                certificate = mercatorCertificate;

            byte[] keyBytes = createKey();

            byte[] encRsaBytes = CryptorEngine.EncryptRsa(certificate, keyBytes);
            byte[] encAesBytes = CryptorEngine.EncryptAes(clearMessage, keyBytes);

            return startBytes.Append(BitConverter.GetBytes(encRsaBytes.Length), new byte[] { 2 }, encRsaBytes, encAesBytes, endBytes);
        }

        internal static byte[] MercatorDecryptRsaAes(byte[] encryptedBytes, X509Certificate2 certificate = null)
        {
            var callingAsm = Assembly.GetCallingAssembly();
            if (!callingAsm.ToString().Contains("Anonymously Hosted DynamicMethods Assembly") && callingAsm != typeof(CryptorEngine).Assembly)
                throw new ApplicationException($"This method is not available in this context! {callingAsm} <> {typeof(CryptorEngine).Assembly}");

            if (!IsMercatorEncrypted(encryptedBytes))
                throw new ApplicationException("Encrypted bytes are not compatible with MercatorDecryptRsaAes!");

            if ((certificate ?? mercatorCertificate) == null)
            {
#if NETFRAMEWORK
                if (MercatorController.Globals._params != null && MercatorController.Globals._params.ContainsKey("CERT_THUMB") && !String.IsNullOrEmpty(MercatorController.Globals._params["CERT_THUMB"]))
                    throw new ApplicationException(String.Format(MercatorApi.Api.Iif_langue(MercatorController.Globals.Langue,
                    "Certificate with thumbprint {0} not loaded in Mercator!",
                    "Certificaat met thumbprint {0} niet geladen in Mercator!",
                    "Certificat avec empreinte {0} non chargé dans Mercator\u00A0!"), $"\"{MercatorController.Globals._params["CERT_THUMB"]}\""));
                else
#endif
                    throw new ApplicationException(MercatorApi.Api.Iif_langue(MercatorApi.Api.ApiLangue, "No SQL certificate loaded in Mercator!", "Geen SQL-certificaat geladen in Mercator!", "Aucun certificat SQL chargé dans Mercator !"));
            }

            int multBytesLength = BitConverter.ToInt32(encryptedBytes.Slice(startBytes.Length, 4), 0);

            byte[] rsaBytes = encryptedBytes.Slice(startBytes.Length + 5, multBytesLength);

            byte[] decryptedAesKeyBytes = CryptorEngine.DecryptRsa(certificate ?? mercatorCertificate, rsaBytes);

            int aesBytesLength = encryptedBytes.Length - startBytes.Length - endBytes.Length - 5 - multBytesLength;
            byte[] aesBytes = encryptedBytes.Slice(startBytes.Length + 5 + multBytesLength, aesBytesLength);

            byte[] decryptedMessageBytes = CryptorEngine.DecryptAesToBytes(aesBytes, decryptedAesKeyBytes);

            return decryptedMessageBytes;
        }

        #endregion

        internal static void decryptStringColumnsIfNecessary(DataSet ds)
        {
            if (ds == null || mercatorCertificate == null || MercatorApi.Api.IsCalvoRiaServerOutsideOfInstance)
                return;

            bool certifOK = false;
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataColumn dc in dt.ColumnsEnumerable(p => p.DataType == typeof(String)))
                {
                    foreach (DataRow dr in dt.RowsEnumerable(p => p[dc] is String pp && CryptorEngine.IsMercatorEncrypted(pp)))
                    {
                        if (!certifOK)
                            certifOK = checkCertif();
                        dr[dc] = CryptorEngine.MercatorDecryptRsaAes(dr[dc].ToString());
                    }
                }
                foreach (DataColumn dc in dt.ColumnsEnumerable(p => p.DataType == typeof(Byte[])))
                {
                    foreach (DataRow dr in dt.RowsEnumerable(p => p[dc] is Byte[] pp && CryptorEngine.IsMercatorEncrypted(pp)))
                    {
                        if (!certifOK)
                            certifOK = checkCertif();
                        dr[dc] = CryptorEngine.MercatorDecryptRsaAes((byte[])dr[dc]);
                    }
                }
            }
        }

        internal static bool checkCertif()
        {
            return true;
        }

        #endregion
        #endregion
    }
}
