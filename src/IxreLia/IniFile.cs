/*
 * Reads and writes INI-style settings in one of two modes. With content null, reads and writes go
 * straight to the file through the kernel32 profile functions. With content loaded, readLines
 * parses the whole file into section and key dictionaries; reads then come from memory, and every
 * write rewrites the complete file. The constructor fixes the mode: the path-only one uses
 * kernel32 except for database-stored paths, while the encoding constructor always loads content.
 * In the loaded mode the file may also be decrypted or encrypted with the certificate of a
 * CertificateDescriptor, which looks that certificate up by thumbprint.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;

using MercatorApi;
using System.Reflection;

namespace IxreLia
{
    public class IniFile
    {
        string path;
        /// <summary>
        /// Maps section name to key to raw value; null selects the kernel32 mode, non-null the
        /// in-memory mode.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> content;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public string Path { get { return path; } }

        public System.Text.Encoding Encoding { get; private set; } = System.Text.Encoding.UTF8;
        /// <summary>
        /// One lock per instance, so it orders only the reads and writes made through this object.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        public IniFile(string iniPath)
        {
            path = iniPath;

            // Database-stored paths can't go through kernel32, so they are loaded into content as
            // UTF-8 without a certificate.
            if (MercatorApi.Api.IsPathForSqlFileView(iniPath))
            {
                BuildCore(iniPath, System.Text.Encoding.UTF8, null);
                return;
            }

            else if (!path.Contains("\\") && !path.Contains("/"))
            {
                // A bare file name is resolved against the directory of the executing assembly; a
                // name containing a directory separator is used as given.
                string sapproot = System.Reflection.Assembly.GetExecutingAssembly().Location;
                path = MercatorApi.Api.AddBS(MercatorApi.Api.JustPath(sapproot)) + path;
            }
        }

        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteValue(string section, string key, string value)
        {
            // In in-memory mode this updates content and rewrites the whole file; otherwise a
            // single key is written through WritePrivateProfileString.
            if (content != null)
                IniWriteValue2(section, key, value);
            else WritePrivateProfileString(section, key, value, path);
        }

        /// <summary>
        /// Read Data Value From the INI File
        /// </summary>
        public string IniReadValue(string section, string key)
        {
            // In-memory mode strips surrounding quotes but skips the ComplSqlPwdDb certificate
            // step done by the overload below.
            if (content != null)
                return IniReadValue2(section, key);
            else return IniReadValue(section, key, false);
        }

        /// <summary>
        /// Always reads through kernel32. For key ComplSqlPwdDb in section Mercator, unless the
        /// flag is true, a value derived from the certificate named by CertThumbPrint is appended.
        /// A missing key or file gives "".
        /// </summary>
        public string IniReadValue(string section, string key, bool doNoChangeComplSqlPwdDb)
        {
            // The 255-character buffer caps how much GetPrivateProfileString can return.
            StringBuilder temp = new StringBuilder(255);
            int i = GetPrivateProfileString(section, key, "", temp, 255, path);
            string extraPassword = "";
            if (section == "Mercator" && key == "ComplSqlPwdDb" && doNoChangeComplSqlPwdDb != true)
            {
                StringBuilder tempThumb = new StringBuilder(255);
                i = GetPrivateProfileString(section, "CertThumbPrint", "", tempThumb, 255, path);
                // Without a CertThumbPrint entry the stored value is returned unchanged.
                if (tempThumb.Length > 0)
                {
                    string certifThumbprint = tempThumb.ToString().Trim();
                    StringBuilder tempData = new StringBuilder(255);
                    i = GetPrivateProfileString(section, "DataBase", "", tempData, 255, path);
                    // The machine store is checked when any of the three flags is set, otherwise
                    // the current user's store.
                    string errMess = MercatorSqlConnectionIni.CheckCertifWindows(
                        ((Api.IsMercatorShieldService || Api.IsMcdServerService || JalreDex.CryptorEngine.UseLocalMachineStore) ?
                        System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine : System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser), certifThumbprint);
                    // A non-null message means the certificate check failed. It is recorded in
                    // Api.lastErrorCertifConnSql and passed to Api.Stop, and the stored value is
                    // returned without any extra part.
                    if (errMess != null)
                    {
                        Api.lastErrorCertifConnSql = errMess;
                        Api.Stop(Api.lastErrorCertifConnSql);
                        return temp.ToString();
                    }
                    else extraPassword = MercatorSqlConnectionIni.GetExtraPasswordFromCertif(tempData.ToString(), temp.ToString(), certifThumbprint);
                }
            }
            // The extra part, computed by GetExtraPasswordFromCertif from the DataBase value, the
            // stored value and the thumbprint, follows the stored value.
            return temp.ToString() + extraPassword;
        }

        /// <summary>
        /// Non-null means the file on disk is kept encrypted with this descriptor's certificate.
        /// </summary>
        public CertificateDescriptor CertificateDescriptor { get; private set; }

        /// <summary>
        /// Always uses in-memory mode; unlike the path-only constructor, it doesn't resolve bare
        /// file names against the assembly directory.
        /// </summary>
        public IniFile(string iniPath, System.Text.Encoding encoding, CertificateDescriptor certificateDescriptor = null)
        {
            BuildCore(iniPath, encoding, certificateDescriptor);
        }


        private void BuildCore(string iniPath, System.Text.Encoding encoding, CertificateDescriptor certificateDescriptor)
        {
            path = iniPath;
            this.Encoding = encoding;
            this.CertificateDescriptor = certificateDescriptor;
            if (MercatorApi.Api.IsPathForSqlFileView(iniPath))
            {
                // Database storage can't be combined with encryption, so passing a descriptor here
                // throws.
                if (certificateDescriptor != null) throw new ApplicationException("Encryption not supported when file is stored in the database!");
                // Carriage returns are dropped so that CRLF and LF text split the same way.
                string[] lines = MercatorApi.Api.FileToStr(iniPath, encoding).Replace("\r", "").Split('\n');
                content = new Dictionary<string, Dictionary<string, string>>();
                readLines(lines);
            }
            else
            {
                content = new Dictionary<string, Dictionary<string, string>>();
                // A missing file leaves content empty; the first write creates it.
                if (File.Exists(path))
                {
                    string[] lines = File.ReadAllLines(path, encoding);
                    // With a certificate, a file in the encrypted format is decrypted, read as
                    // UTF-8 and split on LF, replacing the lines just read.
                    if (lines.Length > 0 && CertificateDescriptor != null && JalreDex.CryptorEngine.IsMercatorEncrypted(File.ReadAllBytes(path)))
                    {
                        var buff = JalreDex.CryptorEngine.MercatorDecryptRsaAes(File.ReadAllBytes(path), CertificateDescriptor.certificate);
                        string txt = System.Text.Encoding.UTF8.GetString(buff);
                        lines = txt.Split('\n');
                    }
                    else if (lines.Length > 0 && this.CertificateDescriptor != null)
                    {
                        // A plaintext file opened with a certificate is encrypted in place here,
                        // and the plaintext lines already read are still parsed below.
                        lock (locker)
                        {
                            if (File.Exists(path))
                                File.Delete(path);
                            var str = string.Join("\n", lines);
                            byte[] buff = System.Text.Encoding.UTF8.GetBytes(str);
                            File.WriteAllBytes(path, JalreDex.CryptorEngine.MercatorEncryptRsaAes(buff, this.CertificateDescriptor.certificate));
                        }
                    }
                    readLines(lines);
                }
            }
        }

        public IniFile(string[] lines)
        {
            content = new Dictionary<string, Dictionary<string, string>>();
            readLines(lines);
        }

        /// <summary>
        /// Lines before the first header are ignored; a header opens a section, and later key=value
        /// lines fill it. Lines without "=" or starting with "=" are skipped. A header equal to the
        /// current section is ignored, reopening a section name after another section adds to it,
        /// and a key repeated within a section keeps its last value.
        /// </summary>
        private void readLines(string[] lines)
        {

            string currentSection = null;

            // Only trailing whitespace is trimmed from each line.
            foreach (string line in lines.Select(s => s.TrimEnd()))
            {
                if (currentSection == null && (!line.StartsWith("[") || !line.EndsWith("]")))
                { }
                else if (line.StartsWith("[") && line.EndsWith("]") && line.Substring(1, line.Length - 2) != currentSection)
                {
                    currentSection = line.Substring(1, line.Length - 2);
                    if (!content.ContainsKey(currentSection))
                        content.Add(currentSection, new Dictionary<string, string>());
                }
                else if (currentSection != null && line.Contains("=") && !line.StartsWith("="))
                {
                    // The line is split at the first "=": "Host = db1 " gives key "Host" and value
                    // " db1". Leading spaces in values are kept, and any later "=" signs stay in
                    // the value.
                    int splitPos = line.IndexOf('=');
                    content[currentSection][line.Substring(0, splitPos).TrimEnd()] = line.Substring(splitPos + 1);
                }
            }
        }
        /// <summary>
        /// Replacement for IniWriteValue which works with content
        /// </summary>
        private void IniWriteValue2(string section, string key, string value)
        {
            // Only the string-array constructor leaves path null.
            if (path == null) throw new NullReferenceException("path");

            // Database-stored files can be read here but not written.
            if (MercatorApi.Api.IsPathForSqlFileView(path))
                throw new NotImplementedException("IniWriteValue");

            lock (locker)
            {
                //set value
                if (!content.ContainsKey(section))
                    content.Add(section, new Dictionary<string, string>() { { key, value } });
                else
                {
                    var sectioncontent = content[section];
                    if (sectioncontent.ContainsKey(key))
                        sectioncontent[key] = value;
                    else sectioncontent.Add(key, value);
                }

                //save file
                var lines = new List<string>();
                // The file is rebuilt from content alone, so comments and other lines that
                // readLines skipped are not written back.
                foreach (var sectionkvp in content)
                {
                    lines.Add("[" + sectionkvp.Key + "]");
                    foreach (var valuekvp in sectionkvp.Value)
                    {
                        lines.Add(valuekvp.Key + "=" + valuekvp.Value);
                    }
                }

                if (File.Exists(path))
                    File.Delete(path);
                // Plain files use the Encoding property. Encrypted ones are always joined with LF,
                // encoded as UTF-8 and encrypted, matching what BuildCore decrypts.
                if (this.CertificateDescriptor == null)
                {
                    File.WriteAllLines(path, lines, Encoding);
                }
                else
                {
                    var str = string.Join("\n", lines);
                    byte[] buff = System.Text.Encoding.UTF8.GetBytes(str);
                    File.WriteAllBytes(path, JalreDex.CryptorEngine.MercatorEncryptRsaAes(buff, this.CertificateDescriptor.certificate));
                }
            }
        }
        /// <summary>
        /// Replacement for IniReadValue which work with content
        /// </summary>
        private string IniReadValue2(string section, string key)
        {
            lock (locker)
            {
                // A missing section or key gives "" rather than null.
                if (!content.ContainsKey(section) || !content[section].ContainsKey(key))
                {
                    return "";
                }

                string value = content[section][key];
                // One pair of matching single or double quotes is removed: 'abc' and "abc" both
                // give abc, while 'abc" stays as written.
                if (value.Length > 1 && ((value.StartsWith(@"'") && value.EndsWith(@"'"))
                    || (value.StartsWith(@"""") && value.EndsWith(@""""))))
                {
                    value = value.Substring(1, value.Length - 2);
                }
                return value;
            }
        }
    }

    /// <summary>
    /// Holds a certificate from the personal (My) store of the given location, found by thumbprint;
    /// IniFile uses it to encrypt and decrypt settings files.
    /// </summary>
    public class CertificateDescriptor : IDisposable
    {
        public string ThumbPrint { get; private set; }
        public System.Security.Cryptography.X509Certificates.StoreLocation StoreLocation { get; private set; }

        internal System.Security.Cryptography.X509Certificates.X509Certificate2 certificate { get; private set; }

        public CertificateDescriptor(string thumbPrint, System.Security.Cryptography.X509Certificates.StoreLocation storeLocation)
        {
            this.ThumbPrint = thumbPrint;
            this.StoreLocation = storeLocation;
            using (var certStore = new System.Security.Cryptography.X509Certificates.X509Store(
            System.Security.Cryptography.X509Certificates.StoreName.My, this.StoreLocation))
            {
                certStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                // Thumbprints are compared ignoring case, and the first match wins.
                var cert = certStore.Certificates
                    .OfType<System.Security.Cryptography.X509Certificates.X509Certificate2>()
                    .FirstOrDefault(c => c.Thumbprint.Equals(ThumbPrint, StringComparison.InvariantCultureIgnoreCase));
                certStore.Close();
                // A failed lookup throws, so a constructed descriptor always holds a certificate.
                if (cert == null) throw new ApplicationException($"Certificate with thumbprint {ThumbPrint} not found in {StoreLocation} store!");

                //try decrypt
                using (var d = cert.GetRSAPrivateKey()) { }

                // Set only after the lookup succeeded and the private key was fetched.
                this.certificate = cert;
            }
        }

        public void Dispose()
        {
            // Disposes the certificate, which an IniFile holding this descriptor uses on every
            // encrypted write.
            this.certificate?.Dispose();
        }
    }
}
