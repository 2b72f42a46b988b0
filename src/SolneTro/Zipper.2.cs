using System;
using System.IO;
using MercatorApi;
using Ionic.Zip;
using System.Collections.Generic;

namespace SolneTro
{
    /// <summary>
    /// The progress delegate is static, so only one zip operation at a time may report progress.
    /// </summary>
    public static class Zipper
    {
    	private static ZipProgressDelegate ZipProgressDelegateZip = null;

        #region Nouvelle implémentation
        public static bool CreateEmptyZip(string ZipFileToCreate)
        {
            try
            {
                // Any existing file is removed first. If that fails, nothing is written and the
                // method returns false.
                if (File.Exists(ZipFileToCreate))
                    File.Delete(ZipFileToCreate);
            }
            catch (Exception e)
            {
                Api.Stop(ZipFileToCreate + " : Le fichier ne peut pas etre supprimé " + e.Message);
                return false;
            }

     {
         // An archive with no entries is a fixed 22-byte record in which only the first four bytes
         // are non-zero.
         byte[] emzip = new byte[22];

         emzip[0] = 80; // P;
         emzip[1] = 75; // K;
         emzip[2] = 5;  
         emzip[3] = 6;  

         for (int i = 4; i < 22; i++)
             emzip[i] = 0;

         try
         {
             File.WriteAllBytes(ZipFileToCreate, emzip);
         }
         catch ( Exception e )
         {
             Api.Stop(ZipFileToCreate + " : Le fichier ne peut pas etre supprimé " + e.Message);
             return false;
         }
     }
            return true;
        }

        /// <summary>
        /// Permet de zipper sans se soucier des limites du process 32BIts
        /// pour un répertoire
        /// </summary>
        /// <param name="DirectoryToZip">Répertoire à zipper</param>
        /// <param name="ZipFileToCreate">Nom du fichier zip à créer</param>
        /// <returns>True si OK</returns>
        public static bool ZipDirectory(string DirectoryToZip, string ZipFileToCreate)
        {
            return ZipDirectory(DirectoryToZip, ZipFileToCreate, null);
        }
        /// <summary>
        /// Permet de zipper sans se soucier des limites du process 32BIts
        /// pour un répertoire
        /// </summary>
        /// <param name="DirectoryToZip">Répertoire à zipper</param>
        /// <param name="ZipFileToCreate">Nom du fichier zip à créer</param>
        /// <returns>True si OK</returns>
        public static bool ZipDirectory(string DirectoryToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate)
        {
            ZipProgressDelegateZip = ProgressDelegate;
            		
            using (ZipFile zip = new ZipFile())
            {
            	// Progress is wired only when a delegate is given. The removal in finally does no
            	// harm when it was never added.
            	if ( ProgressDelegate != null )
            	{
                	zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip1_SaveProgress);
				}
                    
                try
                {
                    if (File.Exists(ZipFileToCreate))
                        File.Delete(ZipFileToCreate);

                    ZipEntry e = zip.AddDirectory(DirectoryToZip);
                    // -1 turns off DotNetZip's parallel deflate, so entries are compressed on a
                    // single thread.
                    zip.ParallelDeflateThreshold = -1;
                    zip.Save(ZipFileToCreate);
                }
                catch (Exception e)
                {
                    Api.Stop(ZipFileToCreate + " : Le fichier ne peut pas etre supprimé " + e.Message);
                    return false;
                }
                finally
                {
                    zip.SaveProgress -= new EventHandler<SaveProgressEventArgs>(zip1_SaveProgress);
					// Cleared so that a later call without a delegate does not report to this one.
					ZipProgressDelegateZip = null;
                }
            }

            return true;
        }

        /// <summary>
        /// Compresse un fichier au format ZIP en tenant compte de la date du fichier
        /// sauf si un repertoire à ete specifié (base du chemin d'accès)
        /// </summary>
        /// <param name="FileToZip">Nom du fichier needing compression (nom complet avec chemin d'accès)</param>
        /// <param name="ZipFileToCreate">Nom du fichier zip à crée (obligatoirement au format zip pour .NET)</param>
        public static bool ZipFile(string FileToZip, string ZipFileToCreate)
        {
            return ZipFile(FileToZip, ZipFileToCreate, false);
        }

        /// <summary>
        /// Compresse un fichier au format ZIP en tenant compte de la date du fichier
        /// </summary>
        /// <param name="FileToZip">Nom du fichier needing compression (nom complet avec chemin d'accès)</param>
        /// <param name="ZipFileToCreate">Nom du fichier zip à crée (obligatoirement au format zip pour .NET)</param>
        /// <param name="IgnoreDirectory">true pour supprimer le path eventuel du champ FileToZip</param>
        public static bool ZipFile(string FileToZip, string ZipFileToCreate, Boolean IgnoreDirectory)
        {
            List<string> f = new List<string>();
            f.Add(FileToZip);
            return ZipFiles(f, ZipFileToCreate, null, IgnoreDirectory);
        }

        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, null, false);
        }

        /// <summary>
        /// Compresse un ou plusieurs fichiers au format ZIP en tenant compte de la date du fichier
        /// </summary>
        /// <param name="FilesToZip">Liste des fichiers needing compression (nom complet avec chemin d'accès)</param>
        /// <param name="ZipFileToCreate">Nom du fichier zip à crée (obligatoirement au format zip pour .NET)</param>
        /// <param name="IgnoreDirectory">true pour supprimer le path eventuel du champ FileToZip</param>
        /// <returns></returns>
        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, Boolean IgnoreDirectory)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, null, IgnoreDirectory);
        }

        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, ProgressDelegate, false);
        }

        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate, Boolean IgnoreDirectory)
        {
            string ZipFileTpCreate;
			// For an SqlFileView path, the archive is built in a local temp file and copied over
			// afterwards.
			if (Api.IsPathForSqlFileView(ZipFileToCreate))
				ZipFileTpCreate = Api.TmpFilename("moz");
			else
				ZipFileTpCreate = ZipFileToCreate;

            ZipProgressDelegateZip = ProgressDelegate;
            		
            using (ZipFile zip = new ZipFile())
            {
            	bool res = false;
            	
            	if ( ProgressDelegate != null )
            	{
                	zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip1_SaveProgress);
				}
                    
                try
                {
                    if (File.Exists(ZipFileTpCreate))
                        File.Delete(ZipFileTpCreate);

                    // By default each file keeps its directory inside the archive. IgnoreDirectory
                    // places every file at the archive root.
                    if ( !IgnoreDirectory )
                        zip.AddFiles(FilesToZip);
                    else
                        zip.AddFiles(FilesToZip, false, "");
                        
                    zip.ParallelDeflateThreshold = -1;
                    zip.Save(ZipFileTpCreate);
                    res = true;
                }
                catch (Exception e)
                {
                    Api.Stop(ZipFileToCreate + " : Le fichier ne peut pas etre supprimé " + e.Message);
                    return false;
                }
                finally
                {
                    zip.SaveProgress -= new EventHandler<SaveProgressEventArgs>(zip1_SaveProgress);
					ZipProgressDelegateZip = null;
					
					if (Api.IsPathForSqlFileView(ZipFileToCreate))
                    {
                        // The result of this copy becomes the return value. The temp file is then
                        // removed, and a failed delete is ignored.
                        if (res)
                            res = Api.FileCopyOrReplace(ZipFileTpCreate, ZipFileToCreate);

                        try
                        {
                            File.Delete(ZipFileTpCreate);
                        }
                        catch { }
                    }
                }

				// True unless the copy to an SqlFileView path failed.
				return res;
            }
        }

        /// <summary>
        /// Reports entries saved out of the total, not bytes, so 3 of 12 files gives (3, 12).
        /// Events before the first entry, or with no total, are skipped.
        /// </summary>
        static void zip1_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            if ( e.EntriesSaved == 0 )
            	return;
            	
        	if ( e.EntriesTotal != 0 && ZipProgressDelegateZip != null )
        	{
            	ZipProgressDelegateZip(e.EntriesSaved, e.EntriesTotal);
            }
        }
        #endregion
    }
}
