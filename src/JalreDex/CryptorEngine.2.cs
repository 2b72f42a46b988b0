using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;
using ValreZo;

namespace JalreDex
{
    public class CryptorEngine
    {
        private static readonly char StartMarker = '\u0001';
        private static readonly char SeparatorMarker = '\u0002';
        private static readonly char EndMarker = '\u0003';
        private static readonly byte[] HeaderBytes = new byte[] { 1, 2, 3, 1, 2, 3, 1, 2, 3, 0 };
        private static readonly byte[] TrailerBytes = new byte[] { 0, 1, 2, 3, 1, 2, 3, 1, 2, 3 };

        /// <summary>
        /// Encrypt the given string using TripleDES.
        /// </summary>
        /// <param name="toEncrypt">The string to be encrypted.</param>
        /// <param name="useHashing">A value determining whether the algorithm uses double hashing.</param>
        public static string Encrypt(string toEncrypt, bool useHashing)
        {
            byte[] keyArray;
            byte[] toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);
            string key = SecurityKey;


            if (useHashing)
            {
                using (MD5 hashmd5 = MD5.Create())
                {
                    keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
            }
            else
                keyArray = System.Text.Encoding.UTF8.GetBytes(key);

            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();
                return Convert.ToBase64String(resultArray, 0, resultArray.Length);
            }
        }

        /// <summary>
        /// Decrypt the given string using TripleDES.
        /// </summary>
        /// <param name="cipherString">The string to be decrypted.</param>
        /// <param name="useHashing">A value determining whether the algorithm uses double hashing.</param>
        public static string Decrypt(string cipherString, bool useHashing)
        {
            if (String.IsNullOrEmpty(cipherString)) return cipherString;

            byte[] keyArray;
            byte[] toEncryptArray = Convert.FromBase64String(cipherString);
            string key = SecurityKey;

            if (useHashing)
            {
                using (MD5 hashmd5 = MD5.Create())
                {
                    keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return Encoding.UTF8.GetString(resultArray);
            }
        }

        /// <summary>
        /// Encrypt the given BYTES presented as ARRAY USING TripleDES.
        /// </summary>
        /// <param name="toEncryptArray">The bytes to be encrypted.</param>
        /// <param name="useHashing">A value determining whether the algorithm uses double hashing.</param>
        public static byte[] Encrypt(byte[] toEncryptArray, bool useHashing)
        {
            byte[] keyArray;
            string key = SecurityKey;

            if (useHashing)
            {
                using (MD5 hashmd5 = MD5.Create())
                {
                    keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateEncryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return resultArray;
            }
        }

        /// <summary>
        /// Decrypt the given BYTES presented as ARRAY USING TripleDES.
        /// </summary>
        /// <param name="toEncryptArray">The bytes to be decrypted.</param>
        /// <param name="useHashing">A value determining whether the algorithm uses double hashing.</param>
        public static byte[] Decrypt(byte[] toEncryptArray, bool useHashing)
        {
            byte[] keyArray;
            string key = SecurityKey;

            if (useHashing)
            {
                using (MD5 hashmd5 = MD5.Create())
                {
                    keyArray = hashmd5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key));
                    hashmd5.Clear();
                }
            }
            else
                keyArray = Encoding.UTF8.GetBytes(key);

            using (TripleDES tdes = TripleDES.Create())
            {
                tdes.Key = keyArray;
                tdes.Mode = CipherMode.ECB;
                tdes.Padding = PaddingMode.PKCS7;

                ICryptoTransform cTransform = tdes.CreateDecryptor();
                byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
                tdes.Clear();

                return resultArray;
            }
        }

        /// <summary>
        /// Static key for the security clear, should be set next to: CryptorEngine.SecurityKey=...
        /// </summary>
        public static string SecurityKey;

        internal static byte[] AesEncrypt(string message, byte[] key)
        {
            if (key.Length != 256 / 8) throw new ApplicationException($"Encryption key length expected = {256 / 8}!");
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw==");
                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            using (StreamWriter sw = new StreamWriter((Stream)cs))
                            {
                                sw.Write(message);
                            }

                            return ms.ToArray();
                        }
                    }
                }
            }
        }

        internal static byte[] AesEncrypt(byte[] message, byte[] key)
        {
            if (key.Length != 256 / 8) throw new ApplicationException($"Encryption key length expected = {256 / 8}!");
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw==");
                using (ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        using (CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            cs.Write(message, 0, message.Length);
                        }

                        return ms.ToArray();
                    }
                }
            }
        }

        internal static string AesDecryptString(byte[] cipher, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw==");
                using (ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
                {
                    using (MemoryStream ms = new MemoryStream(cipher))
                    {
                        using (CryptoStream cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader sr = new StreamReader((Stream)cs))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
            }
        }

        internal static byte[] AesDecrypt(byte[] cipher, byte[] key)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = Convert.FromBase64String("jkdiRwgIfAhUBe8BDfaZcw==");
                using (var dst = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(dst, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipher, 0, cipher.Length);
                        cs.Close();
                    }

                    return dst.ToArray();
                }
            }
        }

        internal static byte[] RsaEncrypt(X509Certificate2 certificate, string message)
        {
            using (RSA publicKey = certificate.GetRSAPublicKey())
            {
                using (RSA wr = RSA.Create())
                {
                    wr.ImportParameters(publicKey.ExportParameters(false));
                    byte[] bytesToEncrypt = System.Text.Encoding.Unicode.GetBytes(message);
                    return wr.Encrypt(bytesToEncrypt,RSAEncryptionPadding.OaepSHA256);
                }
            }
        }

        internal static byte[] RsaEncrypt(X509Certificate2 certificate, byte[] message)
        {
            using (RSA publicKey = certificate.GetRSAPublicKey())
            {
                using (RSA wr = RSA.Create())
                {
                    wr.ImportParameters(publicKey.ExportParameters(false));
                    return wr.Encrypt(message, RSAEncryptionPadding.OaepSHA256);
                }
            }

        }

        internal static byte[] RsaDecrypt(X509Certificate2 certificate, byte[] cipher)
        {
            using (RSA privateKey = certificate.GetRSAPrivateKey())
            {
                return privateKey.Decrypt(cipher, RSAEncryptionPadding.OaepSHA256);
            }
        }

        internal static string RsaDecrypt(X509Certificate2 certificate, string cipher)
        {
            using (RSA privateKey = certificate.GetRSAPrivateKey())
            {
                byte[] bytesToDecrypt = Convert.FromBase64String(cipher);
                byte[] decrypted = privateKey.Decrypt(bytesToDecrypt, RSAEncryptionPadding.OaepSHA256);
                return Encoding.Unicode.GetString(decrypted);
            }
        }

        private static bool useLocalMachineStore = false;

        public static bool UseLocalMachineStore
        {
            get { return useLocalMachineStore; }
            set
            {
                if (loadedCertificate != null) throw new ApplicationException("Certificate already loaded!");
                useLocalMachineStore = value;
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static StoreLocation? certificateLoadedFrom = null;
        internal static X509Certificate2 loadedCertificate = null;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)] private static string certificateError;

        /// <summary>Store location the Torlevik certificate was loaded from.</summary>
        public static StoreLocation? CertificatedLoadedFrom
        {
            get => certificateLoadedFrom;
            private set => certificateLoadedFrom = value;
        }

        /// <summary>Error met while loading the Torlevik certificate, if any.</summary>
        public static string TorlevikCertificateError 
        {
            get => certificateError;
            private set => certificateError = value;
        }

        /// <summary>
        /// Loading the certificate by thumbprint is not supported on Android and iOS.
        /// </summary>
        /// <param name="thumbPrint">Certificate thumbprint to identify the right one in the store.</param>
        public static void LoadTorlevikCertificate(string thumbPrint)
        {
            throw new NotImplementedException("LoadTorlevikCertificate method with string parameter not supported in Android and iOS!");
        }

        /// <summary>
        /// Retrieve 'X509Certificate2.Thumbprint' property in the loaded certificate, or null if none is loaded.
        /// </summary>
        public static string TorlevikCertificateThumbprint => loadedCertificate?.Thumbprint;

        /// <summary>
        /// Set the certificate used for encryption and decryption. Only the UI assembly may call this method.
        /// </summary>
        /// <param name="certificate">Certificate to be loaded.</param>
        public static void LoadTorlevikCertificate(X509Certificate2 certificate)
        {
            string assemblyname = System.Reflection.Assembly.GetCallingAssembly().FullName;
            if (assemblyname != "TorlevikUi, Version=1.0.0.0, Culture=neutral, PublicKeyToken=edcf75076c769ec5")
                throw new ApplicationException("LoadTorlevikCertificate is not available in this context! (" + assemblyname + ")");
            loadedCertificate = certificate;
        }

        /// <summary>
        /// Generate a random 256-bit key to be used for AES encryption.
        /// </summary>
        /// <returns>Newly generated bytes.</returns>
        private static byte[] GenerateAesKey()
        {
            return RandomNumberGenerator.GetBytes(256 / 8);
        }


        /// <summary>
        /// Check if a string is encrypted because it starts by StartMarker, has a SeparatorMarker in the middle and ends by EndMarker.
        /// StartMarker, SeparatorMarker and EndMarker are all constants.
        /// </summary>
        /// <param name="s">The string to test.</param>
        public static bool IsTorlevikEncrypted(string s) => !string.IsNullOrWhiteSpace(s) && s.StartsWith(StartMarker) && s.EndsWith(EndMarker) && s.Contains(SeparatorMarker);

        /// <summary>
        /// Encrypt a string using certificate stored in loadedCertificate.
        /// The message is composed of StartMarker, followed by RSA encrypted generated Base 64 bytes,
        /// then SeparatorMarker, then AES encrypted clear message in Base64 then EndMarker.
        /// </summary>
        /// <param name="clearMessage">String message to encrypt.</param>
        /// <param name="certificate">Optional certificate, by default cryptor engine will use loadedCertificate.</param>
        /// <returns>Encrypted string to be decrypted in the SQL Server engine.</returns>
        public static string TorlevikEncryptRsaAes(string clearMessage, X509Certificate2 certificate = null)
        {
            if (IsTorlevikEncrypted(clearMessage)) throw new ApplicationException("Message is already encrypted!");
            if (certificate == null && loadedCertificate == null) throw new ApplicationException("No certificate provided for encryption!");
            if (certificate == null) certificate = loadedCertificate;
            byte[] ba3 = GenerateAesKey();
            return StartMarker + Convert.ToBase64String(RsaEncrypt(certificate, ba3)) + SeparatorMarker +
                Convert.ToBase64String(AesEncrypt(clearMessage, ba3)) + EndMarker;
        }

        /// <summary>
        /// Encrypt strings using certificate stored in loadedCertificate.
        /// Each message is composed of StartMarker, followed by RSA encrypted generated Base 64 bytes,
        /// then SeparatorMarker, then AES encrypted clear message in Base64 then EndMarker.
        /// </summary>
        /// <param name="clearMessages">String messages to encrypt.</param>
        /// <param name="certificate">Optional certificate, by default cryptor engine will use loadedCertificate.</param>
        /// <returns>Encrypted strings to be decrypted in the SQL Server engine.</returns>
        public static string[] TorlevikEncryptRsaAes(string[] clearMessages, X509Certificate2 certificate = null)
        {
            if (certificate == null && loadedCertificate == null) throw new ApplicationException("No certificate provided for encryption!");
            string[] encryptedMessages = new string[clearMessages.Length];
            for (int i = 0; i < clearMessages.Length; i++)
            {
                // Each message gets its own key: with the fixed IV, a shared key would give equal
                // messages equal ciphertexts.
                byte[] ba3 = GenerateAesKey();
                string heading = StartMarker + Convert.ToBase64String(RsaEncrypt(certificate ?? loadedCertificate, ba3)) + SeparatorMarker;
                if (clearMessages[i].StartsWith(StartMarker) && clearMessages[i].EndsWith(EndMarker) && clearMessages[i].Contains(SeparatorMarker))
                     throw new ApplicationException("Message is already encrypted!");

                encryptedMessages[i] = heading + Convert.ToBase64String(AesEncrypt(clearMessages[i], ba3)) + EndMarker;

            }
            return encryptedMessages;
        }

        internal static string TorlevikDecryptRsaAes(string message)
        {
            Assembly callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
            if (!callingAssembly.ToString().Contains("Anonymously Hosted DynamicMethods Assembly") && callingAssembly != typeof(CryptorEngine).Assembly)
                throw new ApplicationException($"This method is not available in this context! {callingAssembly} <> {typeof(CryptorEngine).Assembly}");

            if (!IsTorlevikEncrypted(message))
                throw new ApplicationException("Encrypted string is not compatible with TorlevikDecryptRsaAes!");

            if (loadedCertificate == null)
            {
                throw new ApplicationException(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue,
                    "No SQL certificate loaded in Torlevik!",
                    "Geen SQL-certificaat geladen in Torlevik!",
                    "Aucun certificat SQL chargé dans Torlevik !"));
            }

            int ind = message.IndexOf(SeparatorMarker);
            string s = message.Substring(1, ind - 1);
            byte[] rsa = Convert.FromBase64String(s);
            byte[] aes = RsaDecrypt(loadedCertificate, rsa);
            string aesenc = message.Substring(ind + 1, message.Length - ind - 2);
            byte[] aesenc2 = Convert.FromBase64String(aesenc);
            return AesDecryptString(aesenc2, aes);
        }

        /// <summary>
        /// Encrypt bytes using certificate stored in loadedCertificate.
        /// The message is composed of HeaderBytes, then 4 bytes as int32 Little Endian to state the length of the RSA encrypted data, then SeparatorMarker, followed by RSA encrypted key, then AES encrypted message, then TrailerBytes.
        /// HeaderBytes and TrailerBytes are constants.
        /// </summary>
        /// <param name="clearMessage">Bytes to encrypt.</param>
        /// <param name="certificate">Optional certificate, by default cryptor engine will use loadedCertificate.</param>
        /// <returns>Encrypted RSA cipher followed by AES cipher.</returns>
        public static byte[] TorlevikEncryptRsaAes(byte[] clearMessage, X509Certificate2 certificate = null)
        {
            if (clearMessage.StartsWith(HeaderBytes) && clearMessage.EndsWith(TrailerBytes))
                throw new ApplicationException("Message is already encrypted!");

            if (certificate == null && loadedCertificate == null) throw new ApplicationException("No certificate provided for encryption!");
            if (certificate == null) certificate = loadedCertificate;
            byte[] ba3 = GenerateAesKey();
            var rsa = RsaEncrypt(certificate, ba3);
            var aes = AesEncrypt(clearMessage, ba3);
            return ValreZoClass.Append(
                HeaderBytes, new[] { BitConverter.GetBytes(rsa.Length), new byte[] { 2 }, rsa, aes, TrailerBytes }
            );
        }


        /// <summary>
        /// Check if the given byte array is encrypted with these conventions.
        /// </summary>
        /// <param name="bytes">Bytes array to test.</param>
        /// <returns>True if the byte array has the right format.</returns>
        public static bool IsTorlevikEncrypted(byte[] bytes) => bytes != null && bytes.Length > HeaderBytes.Length + TrailerBytes.Length + 5 && bytes.StartsWith(HeaderBytes) && bytes.EndsWith(TrailerBytes) && bytes[HeaderBytes.Length + 4] == SeparatorMarker;

        /// <summary>
        /// Decrypt byte array using the given certificate or the one stored in loadedCertificate.
        /// The message is composed of HeaderBytes, then 4 bytes as int32 Little Endian to state the length of the RSA encrypted data, then SeparatorMarker, followed by RSA encrypted key, then AES encrypted message, then TrailerBytes.
        /// HeaderBytes and TrailerBytes are constants.
        /// </summary>
        /// <param name="message">Bytes to decrypt.</param>
        /// <param name="certificate">Optional certificate, by default cryptor engine will use loadedCertificate.</param>
        /// <returns>Decrypted bytes.</returns>
        internal static byte[] TorlevikDecryptRsaAes(byte[] message, X509Certificate2 certificate = null)
        {
            Assembly callingAssembly = System.Reflection.Assembly.GetCallingAssembly();
            if (!callingAssembly.ToString().Contains("Anonymously Hosted DynamicMethods Assembly") && callingAssembly != typeof(CryptorEngine).Assembly)
                throw new ApplicationException($"This method is not available in this context! {callingAssembly} <> {typeof(CryptorEngine).Assembly}");

            if (!IsTorlevikEncrypted(message))
                throw new ApplicationException("Encrypted bytes are not compatible with TorlevikDecryptRsaAes!");

            if ((certificate ?? loadedCertificate) == null)
            {
                throw new ApplicationException(TorlevikApi.Api.Iif_langue(TorlevikApi.Api.ApiLangue,
                    "No SQL certificate loaded in Torlevik!",
                    "Geen SQL-certificaat geladen in Torlevik!",
                    "Aucun certificat SQL chargé dans Torlevik !"));
            }
            int lrsa = BitConverter.ToInt32(message.Slice(HeaderBytes.Length,4),0);
            var rsabytes = message.Slice(HeaderBytes.Length+1+4, lrsa);
            byte[] aes = RsaDecrypt(certificate ?? loadedCertificate, rsabytes);
            int laes = message.Length - HeaderBytes.Length - TrailerBytes.Length - 5 - lrsa;
            var aesencbytes = message.Slice(HeaderBytes.Length + 5 + lrsa, laes);
            return AesDecrypt(aesencbytes, aes);
        }



        internal static void DecryptDataSet(DataSet dataSet)
        {
            if (dataSet is null) return;
            if (loadedCertificate is null) return;
            if (TorlevikApi.Api.GEAFKMLDLIKFIMELFPIEDHCLCNHFPJOODGPK) return;
            
            bool enabled = false;
            
            foreach (DataTable t in dataSet.Tables)
            {
                foreach (var c in t.Columns.Cast<DataColumn>().Where(p => p.DataType == typeof(string)))
                {
                    foreach (var r in t.Rows.Cast<DataRow>().Where(p => p[c.ColumnName] is string s1 && IsTorlevikEncrypted(s1)))
                    {
                        if (!enabled)
                            enabled = CheckDecryptionAllowed();
                        r[c.ColumnName] = CryptorEngine.TorlevikDecryptRsaAes(r[c.ColumnName].ToString());

                    }
                }

                foreach (var c in t.Columns.Cast<DataColumn>().Where(p => p.DataType == typeof(byte[])))
                {
                    foreach (var r in t.Rows.Cast<DataRow>().Where(p => p[c.ColumnName] is byte[] b1 && IsTorlevikEncrypted(b1)))
                    {
                        if (!enabled)
                            enabled = CheckDecryptionAllowed();

                        r[c.ColumnName] = CryptorEngine.TorlevikDecryptRsaAes((byte[])r[c.ColumnName]);
                    }
                }
            }
        }


        internal static bool CheckDecryptionAllowed()
        {
            return true;
        }

    }
}
