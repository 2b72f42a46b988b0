/*
 * Stores PFX certificates as encrypted files in a per-user or system directory and returns them by
 * thumbprint. The constructor reads the machine id and makes sure the directory exists.
 * LoadCertificate packs the password and the PFX bytes into one buffer, encrypts it with a key
 * built from the machine id and the thumbprint, and names the file from a hash of the thumbprint.
 * GetCertificate rebuilds the same name and key, then unpacks the buffer. Both methods set the
 * static JalreDex.CryptorEngine.SecurityKey only around their own crypto calls.
 */
using ValreZo;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;


namespace ZalvoVex
{
	/// <summary>
	/// Help deal with certificates.  
	/// </summary>
	public class X509StoreCustom : IDisposable
	{
		/// <summary>
		/// Seed of every encryption key, so each stored file is tied to this machine id.
		/// </summary>
		private string machineId;
		private string aoppath;

		/// <summary>
		/// Open a new certificate store object. You must dispose it as any regular object.
		/// Unlike X509Store, no need to Open() / Close()
		/// </summary>
		/// <param name="storeLocation"></param>
		public X509StoreCustom(StoreLocation storeLocation)
		{
            string error;
			this.machineId = MercatorApi.Api.MachineId(out error);
			// A reported error and an empty id both stop construction, because no key could be
			// built without the id.
			if(error!=null) throw new System.ApplicationException("Impossible to read machine configuration : " + error);
            if (string.IsNullOrEmpty(this.machineId)) throw new System.ApplicationException("Impossible to read machine configuration!");

			// CurrentUser uses a "mercator" folder under Documents, and any other location uses a
			// fixed system folder.
			this.aoppath = (storeLocation==StoreLocation.CurrentUser) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify), "mercator") : "/etc/mercator";

			if (!Directory.Exists(this.aoppath))
			{
				try
				{
					Directory.CreateDirectory(this.aoppath);
				}
				catch (Exception e)
				{
					throw new System.ApplicationException("Creating directory " + aoppath + " : " + e.Message);
				}
			}
		}

		/// <summary>
		/// Holds no resources, so this does nothing and only lets callers use a using block.
		/// </summary>
		public void Dispose()
		{
		}

		public bool LoadCertificate(string pfxFile, string password, out string error)
		{
			// Same as the full overload, with no thumbprint filter.
			return this.LoadCertificate(pfxFile, password, null, out error);
		}

		/// <summary>
		/// Load a certificate in the store.
		/// </summary>
		/// <param name="pfxFile"></param>
		/// <param name="password"></param>
		/// <param name="error"></param>
		/// <returns></returns>
		public bool LoadCertificate(string pfxFile, string password, string onlyThisThumbprint,out string error)
		{
			// Failures are reported through error and a false return rather than by throwing.
			error = null;
			if (!File.Exists(pfxFile))
			{
				error = pfxFile + " : file not found!";
				return false;
			}

			if (string.IsNullOrWhiteSpace(password))
			{
				error = "Certificate password not provided!";
				return false;
			}

			// The password length goes into one leading byte of the packed buffer, so it must fit
			// in 255.
			if (Encoding.UTF8.GetByteCount(password) > 255)
			{
				error = "Certificate password max length = 255 bytes (UTF-8)!";
				return false;
			}

            string step = null;
			try
			{
				step = "Reading";
				byte[] content = File.ReadAllBytes(pfxFile);

				// Opening the file with the password checks that it is correct. A wrong password
				// throws and is reported with step "Reading".
				using (X509Certificate2 cert = new X509Certificate2(pfxFile, password))
				{
					if (!string.IsNullOrEmpty(onlyThisThumbprint) && !cert.Thumbprint.Equals(onlyThisThumbprint, StringComparison.InvariantCultureIgnoreCase))
					{
						error = $"The provided certificate thumprint {cert.Thumbprint} does not match the expected one {onlyThisThumbprint}!";
						return false;
					}

                    step = "Encrypting";
					byte[] bpassword = Encoding.UTF8.GetBytes(password);
					// Layout is [length][password][PFX]. For example, a 10-byte password and a
					// 2000-byte PFX make a 2011-byte buffer with 10 in byte 0.
					byte[] buffer = new byte[content.Length + bpassword.Length + 1];
					buffer[0] = Convert.ToByte(bpassword.Length);
					Array.Copy(bpassword, 0, buffer, 1, bpassword.Length);
					Array.Copy(content, 0, buffer, 1 + bpassword.Length, content.Length);
                    // The key depends on the thumbprint, so each certificate has its own key, and
                    // the finally block clears it whether the call succeeds or fails.
                    JalreDex.CryptorEngine.SecurityKey = GetEncryptionKey(cert.Thumbprint);
					buffer = JalreDex.CryptorEngine.Encrypt(buffer, false);

                    step = "Deleting previous file of";

					string path = this.getHashedName(cert.Thumbprint);
					// Replaces any earlier stored copy of the same thumbprint.
					if (File.Exists(path)) File.Delete(path);

                    step = "Writing encrypted version of";
                    File.WriteAllBytes(path, buffer);
				}
			}
			catch (Exception e)
			{
				// Names the stage that failed, for example "Encrypting cert.pfx : <message>".
				error = $"{step} {pfxFile} : {e.Message}";
				return false;
			}
            finally
            {
                JalreDex.CryptorEngine.SecurityKey = null;

            }

            return true;
		}

		private string GetEncryptionKey(string thumbprint)
		{
			string key=MercatorApi.Api.Xsha1(this.machineId, Encoding.UTF8);
			// Parity of the first character's code chooses the slice: '0' (48) is even and gives
			// Left(key, 24), while 'a' (97) is odd and gives Right(key, 24).
			if (thumbprint.ToLower()[0] % 2 == 0) return MercatorApi.Api.Left(key, 24);
			else return MercatorApi.Api.Right(key, 24);
		}

        /// <summary>
        /// Get a certificate from the store, given its thumbprint
        /// </summary>
        /// <param name="thumbprint"></param>
        /// <param name="error"></param>
        /// <returns></returns>
		public X509Certificate2 GetCertificate(string thumbprint, out string error)
        {
            string step = null;
			error = null;
			// The name is derived as in LoadCertificate, so lookup needs only the thumbprint.
			string path = this.getHashedName(thumbprint);
			if (!File.Exists(path))
			{
				error = "Certificate with thumbprint \"" + thumbprint + "\" not found in store!";
				return null;
			}


			try
            {
                step = "reading store";
                byte[] encrypted = File.ReadAllBytes(path);

                step = "decrypting certificate";

                JalreDex.CryptorEngine.SecurityKey = GetEncryptionKey(thumbprint);
                byte[] buffer = JalreDex.CryptorEngine.Decrypt(encrypted, false);

                step = "parsing certificate";
                byte pwLen = buffer[0];
                string password = Encoding.UTF8.GetString(buffer,1, pwLen);
                // For a 2011-byte buffer with pwLen 10, this takes 2000 bytes starting at index
                // 11.
                byte[] cert = buffer.Slice(pwLen + 1, buffer.Length - pwLen - 1);

                step = "instanciating certificate";
                X509Certificate2 res = new X509Certificate2(cert, password);
				// A decoded certificate whose thumbprint differs from the requested one is
				// disposed and rejected.
				if (!res.Thumbprint.Equals(thumbprint, StringComparison.InvariantCultureIgnoreCase))
				{
                    res.Dispose();
                    error = "Certificate has wrong ThumbPrint!";
					return null;
				}

				return res;
			}
			catch (Exception e)
			{
				error = $"Certificate with thumbprint \"{thumbprint}\" : {step} : {e.Message}";
				return null;
			}
            finally
            {
                JalreDex.CryptorEngine.SecurityKey = null;

            }

        }

        private string getHashedName(string thumbprint)
        {
            // Lowercasing makes the name the same for either letter case of the thumbprint, and
            // the leading dot makes the file hidden in Unix-style listings.
            string name = "." + MercatorApi.Api.Xsha256("!coucou" + thumbprint.ToLower() + "@gamin", System.Text.Encoding.UTF8).ToLower();
            return Path.Combine(this.aoppath, name);
        }

    }
}
