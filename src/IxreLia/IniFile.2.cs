/*
 * Parses INI-style text into an in-memory map of section to key/value pairs, loaded from a
 * database-backed path through Api or from a disk file, and answers reads from that map. When a
 * CertificateDescriptor is supplied, the disk file is kept encrypted with its certificate: an
 * encrypted file is decrypted on load, a plain file is rewritten encrypted, and each write
 * regenerates the whole file and encrypts it. Writes update the map first and then rebuild the
 * file from it alone, so lines the parser skipped do not survive a write. Reads and writes share
 * _fileLock.
 */
using System.Text;
using JalreDex;
using MercatorApi;
namespace IxreLia;

public class IniFile
{
    public string Path { get; private set; }
    public Encoding Encoding { get; private set; }
    public CertificateDescriptor? CertificateDescriptor { get; private set; }

    /// <summary>
    /// Section name to key to raw value as parsed, with quotes still present; IniReadValue strips
    /// them.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _sections;
    private readonly object _fileLock;

    public IniFile(string iniPath, Encoding encoding, CertificateDescriptor? certificateDescriptor = null)
    {
        _fileLock = new object();
        Encoding = Encoding.UTF8;
        InitIniFile(iniPath, encoding, certificateDescriptor);
    }

    private void InitIniFile(string iniPath, Encoding encoding, CertificateDescriptor certificateDescriptor)
    {
        Path = iniPath;
        Encoding = encoding;
        this.CertificateDescriptor = certificateDescriptor;
        // Database-backed paths are read as text through Api, and certificates are rejected for
        // them; carriage returns are removed before splitting so CRLF content yields clean lines.
        if (Api.IsPathForSqlFileView(iniPath))
        {
            if (certificateDescriptor != null)
                throw new ApplicationException("Encryption not supported when file is stored in the database!");
            var fileLines = Api.FileToStr(iniPath, encoding).Replace("\r", "").Split('\n');
            _sections = new Dictionary<string, Dictionary<string, string>>();
            AnalyzeIniFile(fileLines);
        }
        else
        {
            // A bare file name with no directory separator is resolved against the default
            // directory, e.g. "app.ini" becomes DefaultDirectory joined with "app.ini".
            if (!Path.Contains(System.IO.Path.DirectorySeparatorChar))
                // INI file is located in default directory
                Path = System.IO.Path.Combine(ZalvoVex.PlatformMaui.Api.DefaultDirectory, Path);

            _sections = new Dictionary<string, Dictionary<string, string>>();

            // A missing file leaves the map empty, so every read returns "" until a write creates
            // the file.
            if (File.Exists(Path))
            {
                var lines = File.ReadAllLines(Path, encoding);

                // All INI files... whatever name... are allways encrypted when a certificate is offered
                if (lines.Length > 0 && CertificateDescriptor != null && CryptorEngine.IsMercatorEncrypted(File.ReadAllBytes(Path)))
                {
                    byte[] encryptedData = File.ReadAllBytes(Path);
                    var decryptedData = CryptorEngine.MercatorDecryptRsaAes(encryptedData, CertificateDescriptor.MercatorCertificate);
                    string csvContent = Encoding.UTF8.GetString(decryptedData);
                    lines = csvContent.Split('\n');
                }
                else if (lines.Length > 0 && CertificateDescriptor != null)
                {
                    lock (_fileLock)
                    {
                        if (File.Exists(Path)) File.Delete(Path);
                        var plaintext = string.Join("\n", lines);
                        byte[] plainTextData = System.Text.Encoding.UTF8.GetBytes(plaintext);
                        File.WriteAllBytes(Path, CryptorEngine.MercatorEncryptRsaAes(plainTextData, CertificateDescriptor.MercatorCertificate!));
                    }
                }

                AnalyzeIniFile(lines);
            }
        }
    }

    public IniFile(string[] lines)
    {
        _fileLock = new object();
        Encoding = Encoding.UTF8;
        _sections = new Dictionary<string, Dictionary<string, string>>();
        AnalyzeIniFile(lines);
    }

    /// <summary>
    /// Lines are right-trimmed; anything before the first [section] header is ignored, and a
    /// repeated header reopens the existing section. A key line splits at the first '=', trims the
    /// key's right side and keeps the value unchanged, e.g. "a = b=c" gives key "a" and value "
    /// b=c". A later duplicate key overwrites the earlier one, and lines without '=' or starting
    /// with '=' are skipped.
    /// </summary>
    private void AnalyzeIniFile(string[] lines)
    {
        string currentSection = null;
        foreach (var line in lines.Select(s => s.TrimEnd()))
        {
            if (currentSection == null && (!line.StartsWith("[") || !line.EndsWith("]"))) continue;
            if (line.StartsWith("[") && line.EndsWith("]") &&
                line.Substring(1, line.Length - 2) != currentSection)
            {
                currentSection = line.Substring(1, line.Length - 2);
                if (!_sections.ContainsKey(currentSection))
                    _sections.Add(currentSection, new Dictionary<string, string>());
            }
            else if (currentSection != null && line.Contains("=") &&
                     !line.StartsWith("="))
            {
                var i = line.IndexOf('=');
                _sections[currentSection][line.Substring(0, i).TrimEnd()] = line.Substring(i + 1);
            }
        }
    }

    /// <summary>
    /// Adds or replaces the value in the map, then deletes and rewrites the whole file from the
    /// map: as text in Encoding without a certificate, otherwise as encrypted UTF-8 bytes.
    /// Database-backed paths throw.
    /// </summary>
    public void IniWriteValue(string section, string key, string value)
    {
        if (Path == null)
            throw new NullReferenceException("path");
        if (Api.IsPathForSqlFileView(Path))
            throw new NotImplementedException(nameof(IniWriteValue));
        lock (_fileLock)
        {
            if (!_sections.ContainsKey(section))
                _sections.Add(section, new Dictionary<string, string> { { key, value } });
            else
            {
                var sectionData = _sections[section];
                if (sectionData.ContainsKey(key))
                    sectionData[key] = value;
                else
                    sectionData.Add(key, value);
            }

            // Each section is written as its header followed by key=value lines.
            var lines = new List<string>();
            foreach (var dictionaryEntry in _sections)
            {
                lines.Add("[" + dictionaryEntry.Key + "]");
                foreach (var entry in dictionaryEntry.Value)
                {
                    lines.Add(entry.Key + "=" + entry.Value);
                }
            }
            if (File.Exists(Path))
                File.Delete(Path);
            
            // All INI files... whatever name... are allways encrypted when a certificate is offered
            if (CertificateDescriptor == null)
            {
                File.WriteAllLines(Path, lines, Encoding);
            }
            else
            {
                var plaintext = string.Join("\n", lines);
                byte[] plainTextData = System.Text.Encoding.UTF8.GetBytes(plaintext);
                File.WriteAllBytes(Path, CryptorEngine.MercatorEncryptRsaAes(plainTextData, CertificateDescriptor.MercatorCertificate!));
            }
        }
    }

    /// <summary>
    /// A missing section or key gives "" rather than throwing.
    /// </summary>
    public string IniReadValue(string section, string key)
    {
        lock (_fileLock)
        {
            if (!_sections.ContainsKey(section) || !_sections[section].ContainsKey(key))
            {
                return "";
            }

            var result = _sections[section][key];
            // One matching pair of single or double quotes is stripped, e.g. 'abc' becomes abc;
            // the length check keeps a lone quote character from counting as both ends.
            if (result.Length >= 2 &&
                ((result.StartsWith("'") && result.EndsWith("'")) ||
                 (result.StartsWith("\"") && result.EndsWith("\""))))
                 result = result.Substring(1, result.Length - 2);
            return result;
        }
    }
}

/// <summary>
/// Looks up a certificate by thumbprint, ignoring case, in the personal store at the given
/// location, and throws if none matches. It owns the found certificate and releases it on Dispose.
/// </summary>
public class CertificateDescriptor : IDisposable
{
    public string ThumbPrint { get; private set; }
    public System.Security.Cryptography.X509Certificates.StoreLocation StoreLocation { get; private set; }
    internal System.Security.Cryptography.X509Certificates.X509Certificate2 MercatorCertificate;

    public CertificateDescriptor(string thumbPrint, System.Security.Cryptography.X509Certificates.StoreLocation storeLocation)
    {
        ThumbPrint = thumbPrint;
        StoreLocation = storeLocation;

        using (var store = new System.Security.Cryptography.X509Certificates.X509Store(System.Security.Cryptography.X509Certificates.StoreName.My, StoreLocation))
        {
            store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
            var certCol = store.Certificates.OfType<System.Security.Cryptography.X509Certificates.X509Certificate2>().
                FirstOrDefault(c => c.Thumbprint.Equals(ThumbPrint, StringComparison.InvariantCultureIgnoreCase));
            store.Close();
            if (certCol == null) throw new ApplicationException($"Certificate with thumbprint {ThumbPrint} not found in {StoreLocation} store!");
            using (System.Security.Cryptography.RSA? rsaPrivateKey = System.Security.Cryptography.X509Certificates.RSACertificateExtensions.GetRSAPrivateKey(certCol)) { }
            MercatorCertificate = certCol;
        }
    }

    public void Dispose()
    {
        MercatorCertificate?.Dispose();
    }
}
