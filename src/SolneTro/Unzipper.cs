using System;
using System.IO;
using Ionic.Zip;
using MercatorApi;

namespace SolneTro
{
    /// <summary>
    /// All the state below is static and shared by every call, so only one extraction at a time may
    /// use this class.
    /// </summary>
    public static class Unzipper
    {
        /// <summary>
        /// Holds the first entry name seen during extraction. A different second name aborts with
        /// an exception.
        /// </summary>
        static private String FileNameToGetContent = null;
        static private ZipProgressDelegate ZipProgressDelegateUnzip = null;
        static private int PercentUnZip = -1;
        /// <summary>
        /// When true, the progress handler skips the single-file check, since directory extraction
        /// allows many entries.
        /// </summary>
        static private bool IsUnZipToString = false;

        /// <summary>
        /// Methode de decompression d'un fichier au format zip
        /// </summary>
        /// <param name="DirectoryWhereToUnzip">Repertoire de decompression</param>
        /// <param name="ZipFileToUnzip">Nom du fichier a decompress (devant etre au format zip) complet avec chemin d'accès</param>
        public static void UnzipToDirectory(string DirectoryWhereToUnzip, string ZipFileToUnzip)
        {
            using (ZipFile zip = new ZipFile(ZipFileToUnzip))
            {
                // Checked before ExtractAll so nothing is written when any entry would resolve
                // outside the target directory.
                CheckEntriesInDirectory(zip, DirectoryWhereToUnzip);
                zip.ExtractAll(DirectoryWhereToUnzip, ExtractExistingFileAction.OverwriteSilently);
            }
        }
        
        /// <summary>
        /// Methode de decompression d'un fichier au format zip
        /// </summary>
        /// <param name="DirectoryWhereToUnzip">Repertoire de decompression</param>
        /// <param name="ZipFileToUnzip">Nom du fichier a decompress (devant etre au format zip) complet avec chemin d'accès</param>
        public static void UnzipToDirectory(string DirectoryWhereToUnzip, string ZipFileToUnzip, ZipProgressDelegate ProgressDelegate)
        {
            ZipProgressDelegateUnzip = ProgressDelegate;
            
            try
            {
                using (ZipFile zip = new ZipFile(ZipFileToUnzip))
                {
                    CheckEntriesInDirectory(zip, DirectoryWhereToUnzip);
                	// Set so the progress handler does not enforce a single entry here.
                	IsUnZipToString = true;
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip1_ExtractProgress);
                    zip.ExtractAll(DirectoryWhereToUnzip, ExtractExistingFileAction.OverwriteSilently);
				
                    // Sends a final 100 when the last event stopped short, so the caller's display
                    // always ends full.
                    if ( ZipProgressDelegateUnzip != null && PercentUnZip != 100 )
                    	ZipProgressDelegateUnzip(100, 100);
                }
            }
            finally
            {
                // Reset so the next call neither reuses this delegate nor skips its first
                // percentage.
                ZipProgressDelegateUnzip = null;
                PercentUnZip = -1;
                
                IsUnZipToString = false;
            }
        }
        
        /// <summary>
        /// Methode retournant le contenu d'un fichier zip passé en paramètre
        /// ce fichier doit etre un fichier unique 
        /// </summary>
        /// <param name="ZipFileToUnzip">Nom du fichier complet avec chemin d'accès</param>
        /// <returns>Contenu du fichier zip</returns>
        public static string UnzipToString(string ZipFileToUnzip)
        {
            // Extracts into the shared temp folder, overwriting any file of the same name there.
            string StrTempRep = Api.AddBS(System.IO.Path.GetTempPath());
            FileNameToGetContent = null;
            
            using (ZipFile zip = new ZipFile(ZipFileToUnzip))
            {
                CheckEntriesInDirectory(zip, StrTempRep);
                zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip1_ExtractProgress);
                zip.ExtractAll(StrTempRep, ExtractExistingFileAction.OverwriteSilently);
            }

            // No entry was seen, so an empty archive gives an empty string.
            if ( FileNameToGetContent == null )
            	return "";
            
            string res = Api.FileToStr(StrTempRep + FileNameToGetContent);
            
            // On supprime le fichier decompressé
            try
            {
                // A failed delete is ignored because the content has already been read.
                System.IO.File.Delete(StrTempRep + FileNameToGetContent);
            }
            catch { }
            return res;
        }
                
        /// <summary>
        /// Decompresse le fichier unique contenu dans un zip vers le fichier destination
        /// </summary>
        /// <param name="ZipFileToUnzip">Fichier zip à decompresser</param>
        /// <param name="destFile">Fichier qui sera crée en sortie</param>
        /// <returns>true si reussite</returns>
        public static bool UnzipToOneFile(string ZipFileToUnzip, string destFile)
        {
        	return UnzipToOneFile(ZipFileToUnzip, destFile, null);
        }
        
        /// <summary>
        /// Decompresse le fichier unique contenu dans un zip vers le fichier destination
        /// </summary>
        /// <param name="ZipFileToUnzip">Fichier zip à decompresser</param>
        /// <param name="destFile">Fichier qui sera crée en sortie</param>
        /// <returns>true si reussite</returns>
        public static bool UnzipToOneFile(string ZipFileToUnzip, string destFile, ZipProgressDelegate ProgressDelegate)
        {
        	bool IsPath = false;
        	string localFileToUnzip;
        	
			// A path for SqlFileView is first copied to a local temp file, which is deleted after
			// extraction.
			if (Api.IsPathForSqlFileView(ZipFileToUnzip))
			{
				localFileToUnzip = Api.TmpFilename("moz");
				Api.FileCopy(ZipFileToUnzip, localFileToUnzip);
				IsPath = true;
			}
			else
			{
				localFileToUnzip = ZipFileToUnzip;
				IsPath = false;
			}
			
			ZipProgressDelegateUnzip = ProgressDelegate;
			
            string StrTempRep = Api.AddBS(System.IO.Path.GetTempPath());
            
            FileNameToGetContent = null;
            
            try
            {
                using (ZipFile zip = new ZipFile(localFileToUnzip))
                {
                    CheckEntriesInDirectory(zip, StrTempRep);
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip1_ExtractProgress);
                    zip.ExtractAll(StrTempRep, ExtractExistingFileAction.OverwriteSilently);
                }
            }
            catch
            {
                if ( IsPath )
                {
                    try { System.IO.File.Delete(localFileToUnzip); } catch { }
                }
                if ( FileNameToGetContent != null )
                {
                    try { System.IO.File.Delete(StrTempRep + FileNameToGetContent); } catch { }
                }
                throw;
            }

            if ( ZipProgressDelegateUnzip != null && PercentUnZip != 100 )
               	ZipProgressDelegateUnzip(100, 100);
               	
            ZipProgressDelegateUnzip = null;
            PercentUnZip = -1;
            
            // On supprime le fichier "local" driect decompressé
            if ( IsPath )
            {
	            try
	            {
	                System.IO.File.Delete(localFileToUnzip);
	            }
	            catch { }
	        }        
            // Returns false when the archive held no entry.
            if ( FileNameToGetContent == null )
                return false;
            // A failed delete is ignored here because MoveFile opens the destination with
            // FileMode.Create, which truncates it.
            if ( System.IO.File.Exists(destFile) )
            {
                try
                {
                    System.IO.File.Delete(destFile);
                }
                catch { }
            }
            
            try
            {
               	// Copies, then removes the temp file. A failure in either step returns false.
               	bool r = MoveFile(StrTempRep + FileNameToGetContent, destFile);
               	System.IO.File.Delete(StrTempRep + FileNameToGetContent);
            }
            catch 
            { 
                return false; 
            }

            // Success is judged only by the destination existing.
            return System.IO.File.Exists(destFile); 
        }
        
        /// <summary>
        /// Fonction utilisée pour le decompression
        /// </summary>
        static private void zip1_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            if (ZipProgressDelegateUnzip != null)
            {
                if (e.BytesTransferred > 0)
               	{
                    if (e.TotalBytesToTransfer > 0)
                    {
                        // Percent of the event's byte counts, for example 2,500 of 10,000 gives
                        // 25. Only a change from the last value is reported.
                        int percent = Convert.ToInt32(Math.Round(((100 * e.BytesTransferred)/(e.TotalBytesToTransfer * 1.0))));
                        if (PercentUnZip != percent)
                        {
                            ZipProgressDelegateUnzip(percent, 100);
                            PercentUnZip = percent;
                        }
                    }
                }
            }

            // One entry raises several events, so only a different name counts as a second file.
            // Throwing here aborts ExtractAll.
            if (e.CurrentEntry != null 
            && !IsUnZipToString )
            {
                if (FileNameToGetContent == null)
                    FileNameToGetContent = e.CurrentEntry.FileName;
                else if (FileNameToGetContent != e.CurrentEntry.FileName)
                    throw new ApplicationException("Le fichier Zip doit contenir un fichier unique");
            }
        }

        static private void CheckEntriesInDirectory(ZipFile zip, string directory)
        {
            // An empty directory means the current one. GetFullPath resolves any '..' in entry
            // names.
            string baseDir = Path.GetFullPath(String.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator stops C:\out from also matching C:\outside\x.
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;

            foreach (ZipEntry entry in zip)
            {
                string target = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                // Compared ignoring case, as Windows paths are.
                if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    throw new ApplicationException("Le fichier Zip contient une entrée située hors du répertoire de decompression : " + entry.FileName);
            }
        }

        static private bool MoveFile(string srcPath, string destPath)
        {
            if (!File.Exists(srcPath))
            {
                throw new ApplicationException(@"Le fichier source n'existe pas");
            }
            
            // Copies rather than moves, and the caller deletes the source. FileMode.Create
            // truncates an existing destination.
            using ( Stream fs = File.Open(srcPath, FileMode.Open) )
            {
            	using ( Stream fsFile = File.Open(destPath, FileMode.Create))
            	{
	                using ( BinaryReader br = new BinaryReader(fs))
    	            {
    	            	using (BinaryWriter bw = new BinaryWriter(fsFile) )
        	        	{
	                        byte[] buffer;
	                        int lgr;
        	                
                            do
                            {
                            	buffer = new byte[10 * 1024];
                            
	                            // The loop ends at the first read shorter than 10 KB, which it
	                            // takes as the end of the file.
	                            lgr = br.Read(buffer, 0, 10 * 1024);
	                            
	                            if ( lgr <= 0 )
        	                    	break;
                            	
                	            bw.Write(buffer, 0, lgr);
                	        } while (lgr >= 10 * 1024);
                    	}
    	            }
            	}
            }
            return true;
        }

        /// <summary>
        /// Verifie la présence d'un fichier dans un zip
        /// </summary>
        /// <param name="ZipFile">Nom du fichier zip si possible avec son chemin complet</param>
        /// <param name="fileToSearch">Nom du fichier à recherche dans le zip sans tenir compte de la casse</param>
        /// <returns>True si le fichier est trouvé dans le zip</returns>
        public static bool FileExistsInZip(string ZipFile, string fileToSearch)
        {
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(ZipFile))
            {
                foreach (ZipEntry entry in zip)
                {
                    // Matches the whole entry name, including any folder part, ignoring case.
                    if ( entry.FileName.ToUpper() == fileToSearch.ToUpper() )
                    	return true;
                }
            }
            return false;
        }
    }
}
