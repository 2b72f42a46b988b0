/*
 * Wraps DotNetZip to pack files and folders into archives and unpack them. Unzipper opens an
 * archive, rejects it if any entry would resolve outside the target folder, and extracts
 * everything. Its handler turns DotNetZip extract events into percentages; for the text and
 * single-file readers it also records the one entry name and refuses a second. Zipper builds
 * archives from a directory, a file list or descriptor lists and forwards save events as entry
 * counts. The active callback and flags live in static fields that each call sets before
 * extracting or saving. Paths matched by Api.IsPathForSqlFileView go through a temporary local
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ionic.Zip;
using System.IO;
using MercatorApi;

namespace SolneTro
{
    /// <summary>
    /// Each method opens the archive in a using block, so the file handle is released even when
    /// extraction throws.
    /// </summary>
    public static class Unzipper
    {
        /// <summary>
        /// Extracts every entry under DirectoryWhereToUnzip and overwrites existing files without
        /// prompting. No ExtractProgress handler is attached, so neither progress reporting nor the
        /// single-entry check runs here.
        /// </summary>
        public static void UnzipToDirectory(string DirectoryWhereToUnzip, string ZipFileToUnzip)
        {
            using (ZipFile zip = new ZipFile(ZipFileToUnzip))
            {
                // The check covers all entries before ExtractAll starts, so an archive with one
                // escaping entry writes nothing at all rather than a partial tree.
                CheckEntriesInsideDirectory(zip, DirectoryWhereToUnzip);
                zip.ExtractAll(DirectoryWhereToUnzip, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Throws ApplicationException if any entry name resolves to a path outside directory; a
        /// null or empty directory stands for the current working directory. Example: base
        /// /data/out/ and entry ../etc/x resolve to /data/etc/x, which does not start with
        /// /data/out/, so the archive is rejected.
        /// </summary>
        private static void CheckEntriesInsideDirectory(ZipFile zip, string directory)
        {
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            // The trailing separator stops a sibling folder with a longer name from passing the
            // prefix test: without it, base /data/out would accept /data/outside/x.
            if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString()))
                fullBase += Path.DirectorySeparatorChar;
            foreach (ZipEntry entry in zip)
            {
                string target = Path.GetFullPath(Path.Combine(fullBase, entry.FileName));
                // Case is ignored in the prefix test, so a base of C:\Out matches entries that
                // resolve under C:\out.
                if (!target.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase))
                    throw new ApplicationException("Zip entry outside of the target directory: " + entry.FileName);
            }
        }

        /// <summary>
        /// Does the same extraction as the two-argument overload, but turns DotNetZip extract
        /// events into percentage calls on ProgressDelegate. It then makes a final (100, 100) call
        /// if the last reported value was not already 100.
        /// </summary>
        public static void UnzipToDirectory(string DirectoryWhereToUnzip, string ZipFileToUnzip, ZipProgressDelegate ProgressDelegate)
        {
            currentUnzipProgressDelegate = ProgressDelegate;

            using (ZipFile zip = new ZipFile(ZipFileToUnzip))
            {
                CheckEntriesInsideDirectory(zip, DirectoryWhereToUnzip);
                // Set before the handler is attached so zip_ExtractProgress skips its single-entry
                // bookkeeping for this full-directory extraction; it is set back to false after
                // ExtractAll.
                allowMultipleFiles = true;
                try
                {
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                    zip.ExtractAll(DirectoryWhereToUnzip, ExtractExistingFileAction.OverwriteSilently);
                    // Rounding may never land on exactly 100, and an archive of empty files gives no
                    // event with nonzero byte counts, so completion is signalled explicitly.
                    if (last_step != 100)
                        currentUnzipProgressDelegate(100, 100);
                }
                finally
                {
                    // Resetting these shared fields returns the class to its idle state: no callback,
                    // nothing reported yet, single-entry check on.
                    currentUnzipProgressDelegate = null;
                    last_step = -1;
                    allowMultipleFiles = false;
                }
            }
        }

        /// <summary>
        /// Entry name recorded by zip_ExtractProgress during a single-file extraction; if it is
        /// still null after ExtractAll, the archive produced no entry.
        /// </summary>
        private static String UnzipToStringFileExtracted = null;

        /// <summary>
        /// Returns the contents of the only entry as read by Api.FileToStr, or an empty string for
        /// an archive with no entries. The entry is extracted into the system temp folder, read
        /// back, then deleted. A second entry with another name makes zip_ExtractProgress throw
        /// from ExtractAll.
        /// </summary>
        public static string UnzipToString(string ZipFileToUnzip)
        {
            String tmpDir = Api.AddBS(Path.GetTempPath());
            // Cleared before extraction so a name left over from an earlier call cannot be
            // mistaken for this archive's entry.
            UnzipToStringFileExtracted = null;
            using (ZipFile zip = new ZipFile(ZipFileToUnzip))
            {
                CheckEntriesInsideDirectory(zip, tmpDir);
                zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                zip.ExtractAll(tmpDir, ExtractExistingFileAction.OverwriteSilently);
            }

            string extractedFile = null;
            if (UnzipToStringFileExtracted == null)
                return "";

            // The entry name is appended directly to tmpDir, so an entry stored under a folder,
            // such as a/b.txt, is read from that subfolder of the temp path.
            extractedFile = Api.FileToStr(tmpDir + UnzipToStringFileExtracted);
            try {
                // A failure to delete the extracted copy is ignored, since the text has already
                // been read.
                File.Delete(tmpDir + UnzipToStringFileExtracted);
            } catch { }

            return extractedFile;
        }
        
        private static ZipProgressDelegate currentUnzipProgressDelegate = null;
        /// <summary>
        /// Last percentage passed to the unzip callback; -1 means nothing has been reported yet, so
        /// the first computed percentage is always forwarded.
        /// </summary>
        private static int last_step = -1;

        public static bool UnzipToOneFile(string ZipFileToUnzip, string destFile)
        {
            return UnzipToOneFile(ZipFileToUnzip, destFile, null);
        }

        /// <summary>
        /// While this is false, zip_ExtractProgress requires every extract event to name the same
        /// entry; only the progress overload of UnzipToDirectory sets it to true.
        /// </summary>
        private static bool allowMultipleFiles = false;

        /// <summary>
        /// Extracts the archive's only entry, writes it to destFile and returns whether destFile
        /// exists afterwards. Returns false when the archive has no entries or the copy step
        /// throws. A second entry makes ExtractAll throw rather than return false.
        /// </summary>
        public static bool UnzipToOneFile(string ZipFileToUnzip, string destFile, ZipProgressDelegate ProgressDelegate)
        {
            bool IsLocalCopy;
            String localZipFile;
            // When Api.IsPathForSqlFileView matches, DotNetZip is given a local copy at a path
            // from Api.TmpFilename; that copy is deleted once extraction is done.
            if (Api.IsPathForSqlFileView(ZipFileToUnzip))
            {
                localZipFile = Api.TmpFilename("zip");
                Api.FileCopy(ZipFileToUnzip, localZipFile);
                IsLocalCopy = true;
            }
            else
            {
                localZipFile = ZipFileToUnzip;
                IsLocalCopy = false;
            }
            currentUnzipProgressDelegate = ProgressDelegate;

            String tmpDir = Api.AddBS(Path.GetTempPath());
            UnzipToStringFileExtracted = null;
            try
            {
                using (ZipFile zip = new ZipFile(localZipFile))
                {
                    CheckEntriesInsideDirectory(zip, tmpDir);
                    zip.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                    zip.ExtractAll(tmpDir, ExtractExistingFileAction.OverwriteSilently);
                }
                // The final (100, 100) call is made only when a callback was given; last_step is reset
                // either way for the next call.
                if (currentUnzipProgressDelegate != null)
                    if (last_step != 100)
                        currentUnzipProgressDelegate(100, 100);
            }
            catch
            {
                if (UnzipToStringFileExtracted != null)
                {
                    try
                    {
                        File.Delete(tmpDir + UnzipToStringFileExtracted);
                    }
                    catch { }
                }
                throw;
            }
            finally
            {
                currentUnzipProgressDelegate = null;
                last_step = -1;
                if (IsLocalCopy)
                {
                    try
                    {
                        File.Delete(localZipFile);
                    }
                    catch { }
                }
            }

            // This test comes after the local copy is removed, so an empty archive still leaves no
            // temporary zip behind.
            if (UnzipToStringFileExtracted == null)
                return false;
            // A failed delete is ignored because CopyBinaryFile opens destFile with
            // FileMode.Create, which truncates any existing file.
            if (File.Exists(destFile))
            {
                try {
                    File.Delete(destFile);
                }catch { }
            }
            try
            {
                // The copy is followed by deleting the extracted entry; an exception from either
                // step, including a missing source, becomes a false result.
                CopyBinaryFile(tmpDir + UnzipToStringFileExtracted, destFile);
                File.Delete(tmpDir + UnzipToStringFileExtracted);
            } catch {
                return false;
            }
            return File.Exists(destFile);
        }
        
        /// <summary>
        /// Matches an entry name case-insensitively after turning backslashes into forward slashes,
        /// the separator stored in entry names. Example: Docs\Readme.txt becomes DOCS/README.TXT
        /// and matches the entry docs/readme.txt. The whole name must match, so a bare file name
        /// does not match an entry inside a folder.
        /// </summary>
        public static bool FileExistsInZip(string zipFile, string fileToSearch)
        {
            fileToSearch = fileToSearch.ToUpper().Replace("\\", "/");
            using (ZipFile zip = new ZipFile(zipFile))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (entry.FileName.ToUpper() == fileToSearch)
                        return true;
                }
            }
            return false;
        }

        public static bool DirectoryExistsInZip(string zipFile, string dirToSearch)
        {
            // The name passes through Api.AddBS before it is normalised. FileExistsInZip then
            // matches it as a whole entry name, normalising it again with no further change.
            dirToSearch = Api.AddBS(dirToSearch).ToUpper().Replace("\\", "/");
            return FileExistsInZip(zipFile, dirToSearch);
        }

        /// <summary>
        /// Copy a binary file into destFile
        /// </summary>
        /// <param name="srcfilename"></param>
        /// <param name="destfilename"></param>
        /// <returns>true if copied</returns>
        private static bool CopyBinaryFile(string srcfilename, string destfilename)
        {
            if (!File.Exists(srcfilename))
                throw new ApplicationException("Could not find the Source file");

            using (var srcFile = File.Open(srcfilename, FileMode.Open))
            using (var destFile = File.Open(destfilename, FileMode.Create))
            using (BinaryReader read = new BinaryReader(srcFile))
            using (var writer = new BinaryWriter(destFile))
            {
                // Reads in 10240-byte chunks and stops at the first short read. Example: a
                // 25000-byte file is read as 10240, 10240 and 4520 bytes. A 20480-byte file needs
                // a third read that returns 0 and writes nothing.
                while (true)
                {
                    byte[] data = new byte[10240];
                    int dataread = read.Read(data, 0, 10240);
                    if (dataread > 0) writer.Write(data, 0, dataread);
                    if (dataread < 10240) break;
                }
            }
            return true;
        }

        /// <summary>
        /// Report to the progress delegate the state of the unzipping
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // The percentage is bytes transferred over total bytes for the current entry, rounded:
            // 512 of 2048 gives 25. Events with a zero count are skipped, which also keeps the
            // division off a zero total. A value equal to last_step is not sent again.
            if (currentUnzipProgressDelegate != null && e.BytesTransferred > 0 && e.TotalBytesToTransfer > 0)
            {
                int val = Convert.ToInt32(Math.Round((100.0 * e.BytesTransferred) / e.TotalBytesToTransfer, 0));
                if (last_step != val)
                {
                    currentUnzipProgressDelegate(val, 100);
                    last_step = val;
                }
            }

            // This is the single-entry rule behind UnzipToString and UnzipToOneFile. The first
            // entry name seen is recorded, and an event naming a different entry throws, which
            // aborts ExtractAll. Repeated events for the same entry are allowed.
            if (e.CurrentEntry != null && !allowMultipleFiles)
            {
                if (UnzipToStringFileExtracted == null)
                    UnzipToStringFileExtracted = e.CurrentEntry.FileName;
                else
                    if (UnzipToStringFileExtracted != e.CurrentEntry.FileName)
                        throw new ApplicationException("UnzipToString / UnzipToOneFile  support zip archives with only 1 file !");
            }
        }
    }

    /// <summary>
    /// This class is to zip a file
    /// </summary>
    public static class Zipper
    {
        /// <summary>
        /// Create an empty Zipfile
        /// </summary>
        /// <param name="ZipFileToCreate"></param>
        /// <returns></returns>
        public static bool CreateEmptyZip(string ZipFileToCreate)
        {
            // Deletes any existing file, then writes a 22-byte file with no entries: four fixed
            // leading bytes followed by eighteen zeros. A failure in either step is passed to
            // Api.Stop with the path, and the method returns false.
            byte[] endOfZipFile;
            try
            {
                if (File.Exists(ZipFileToCreate))
                    File.Delete(ZipFileToCreate);
            }
            catch (Exception e)
            {
                Api.Stop(ZipFileToCreate + " : " + e.Message);
                return false;
            }

            endOfZipFile = new byte[22];
            endOfZipFile[0] = 0x50; // P
            endOfZipFile[1] = 0x4b; // K
            endOfZipFile[2] = 0x05;
            endOfZipFile[3] = 0x06;
            for (int idx = 4; idx < 22; idx++)
                endOfZipFile[idx] = 0;

            try {
                File.WriteAllBytes(ZipFileToCreate, endOfZipFile);
            }catch (Exception e)
            {
                Api.Stop(ZipFileToCreate + " : " + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Zip a directory into a Zip file
        /// </summary>
        /// <param name="DirectoryToZip"></param>
        /// <param name="ZipFileToCreate"></param>
        /// <returns></returns>
        public static bool ZipDirectory(string DirectoryToZip, string ZipFileToCreate)
        {
            // Builds the archive with no progress callback and no entry filter.
            return ZipDirectory(DirectoryToZip, ZipFileToCreate, null, null);
        }

        public static bool ZipDirectory(string DirectoryToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate)
        {
            return ZipDirectory(DirectoryToZip, ZipFileToCreate, ProgressDelegate, null);
        }

        /// <summary>
        /// Zip a directory into a Zip file
        /// </summary>
        /// <param name="DirectoryToZip"></param>
        /// <param name="ZipFileToCreate"></param>
        /// <returns></returns>
        public static bool ZipDirectory(string DirectoryToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate, ZippingDirectoryDelegate zippingDirectoryDelegate)
        {
            // Adds DirectoryToZip, lets zippingDirectoryDelegate drop entries, then saves. Any
            // exception goes to Api.Stop and gives false. The finally block detaches the save
            // handler and clears the shared callback on both paths, before either return takes
            // effect.
            currentZipProgressDelegate = ProgressDelegate;
            using (ZipFile zip = new ZipFile())
            {
                if (ProgressDelegate != null)
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip_SaveProgress);
                try
                {
                    // An existing target is removed first, so the archive is rebuilt from scratch
                    // rather than added to.
                    if (File.Exists(ZipFileToCreate))
                        File.Delete(ZipFileToCreate);
                    zip.AddDirectory(DirectoryToZip);
                    if (zippingDirectoryDelegate != null)
                    {
                        // The delegate receives the entry names as stored in the archive and may
                        // set FilesToRemove to some of those names; leaving it null removes
                        // nothing.
                        ZippingDirectoryEventArgs args = new ZippingDirectoryEventArgs(zip.Entries.Select(e => e.FileName).ToArray());
                        zippingDirectoryDelegate(args);
                        if (args.FilesToRemove != null)
                            zip.RemoveEntries(args.FilesToRemove);
                    }
                    // With -1, DotNetZip never uses parallel deflate, whatever the entry sizes.
                    zip.ParallelDeflateThreshold = -1;
                    zip.Save(ZipFileToCreate);
                }
                catch (Exception e)
                {
                    Api.Stop(ZipFileToCreate + " : " + e.Message);
                    return false;
                }
                finally
                {
                    zip.SaveProgress -= zip_SaveProgress;
                    currentZipProgressDelegate = null;
                }
                return true;
            }
        }
        
        /// <summary>
        /// Zip A File
        /// </summary>
        /// <param name="FileToZip">Full path to the file</param>
        /// <param name="ZipFileToCreate">Full path to the destination zip file</param>
        /// <returns></returns>
        public static bool ZipFile(string FileToZip, string ZipFileToCreate)
        {
            return ZipFile(FileToZip, ZipFileToCreate, false);
        }
        /// <summary>
        /// Zip A File
        /// </summary>
        /// <param name="FileToZip">Full path to the file</param>
        /// <param name="ZipFileToCreate">Full path to the destination zip file</param>
        /// <param name="IgnoreDirectory">True if you want only file name into the zip (no directory)</param>
        /// <returns></returns>
        public static bool ZipFile(string FileToZip, string ZipFileToCreate, bool IgnoreDirectory)
        {
            // The collection expression wraps the one path in a List<string>, so all the file
            // overloads share a single implementation.
            return ZipFiles([FileToZip], ZipFileToCreate, null, IgnoreDirectory);
        }

        /// <summary>
        /// Zip several Files
        /// </summary>
        /// <param name="FilesToZip">A list of full path</param>
        /// <param name="ZipFileToCreate">The zipfile to create</param>
        /// <returns></returns>
        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, null);
        }

        /// <summary>
        /// Zip several Files
        /// </summary>
        /// <param name="FilesToZip">A list of full path</param>
        /// <param name="ZipFileToCreate">The zipfile to create</param>
        /// <param name="IgnoreDirectory">True if you want only file name into the zip (no directory)</param>
        /// <returns></returns>
        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, bool IgnoreDirectory)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, null, IgnoreDirectory);
        }

        /// <summary>
        /// Zip several Files
        /// </summary>
        /// <param name="FilesToZip">A list of full path</param>
        /// <param name="ZipFileToCreate">The zipfile to create</param>
        /// <param name="ProgressDelegate">The delegate to show the progress</param>
        /// <returns></returns>
        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate)
        {
            return ZipFiles(FilesToZip, ZipFileToCreate, ProgressDelegate, false);
        }

        /// <summary>
        /// Zip several Files
        /// </summary>
        /// <param name="FilesToZip">A list of full path</param>
        /// <param name="ZipFileToCreate">The zipfile to create</param>
        /// <param name="IgnoreDirectory">True if you want only file name into the zip (no directory)</param>
        /// <param name="ProgressDelegate">The delegate to show the progress</param>
        /// <returns></returns>
        public static bool ZipFiles(List<string> FilesToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate, bool IgnoreDirectory)
        {
            //Check if the zip directory is a sql view
            //In this case we will zip into a tmp file and copy the result at the end
            bool isReallyCopied;
            // The archive is built at localZipFile. For a path matched by
            // Api.IsPathForSqlFileView, that is a temporary file copied to ZipFileToCreate in the
            // finally block, and the copy result becomes the return value.
            string localZipFile;
            if (Api.IsPathForSqlFileView(ZipFileToCreate))
                localZipFile = Api.TmpFilename("zip");
            else
                localZipFile = ZipFileToCreate;

            currentZipProgressDelegate = ProgressDelegate;
            using (ZipFile zip = new ZipFile())
            {
                isReallyCopied = false;
                if (ProgressDelegate != null)
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip_SaveProgress);
                try
                {
                    if (File.Exists(localZipFile))
                    {
                        File.Delete(localZipFile);
                    }
                    // With IgnoreDirectory, files are added with an empty archive folder and no
                    // hierarchy, so each entry holds only its file name at the archive root.
                    // Otherwise DotNetZip stores each file under its own directory path.
                    if (!IgnoreDirectory)
                        zip.AddFiles(FilesToZip);
                    else
                        zip.AddFiles(FilesToZip, false, "");
                    zip.ParallelDeflateThreshold = -1;
                    zip.Save(localZipFile);
                    isReallyCopied = true;
                }
                catch (Exception e)
                {
                    Api.Stop(ZipFileToCreate + " : " + e.Message);
                    return false;
                }
                finally
                {
                    zip.SaveProgress -= zip_SaveProgress;
                    currentZipProgressDelegate = null;
                    //Check if the zip directory is a sql view
                    //In this case we will zip into a tmp file and copy the result at the end
                    if (Api.IsPathForSqlFileView(ZipFileToCreate))
                    {
                        // Only a saved archive is copied, so a failed save leaves the target as it was.
                        if (isReallyCopied)
                            isReallyCopied = Api.FileCopyOrReplace(localZipFile, ZipFileToCreate);
                        try {
                            File.Delete(localZipFile);
                        }catch { }
                    }
                }
                return isReallyCopied;
            }
        }
        
        /// <summary>
        /// Pairs one file path with the archive folder it goes into; ZipFilesAndDirectories treats
        /// a null or empty folder as the archive root.
        /// </summary>
        public class FileDescriptor
        {
            /// <summary>
            /// Chemin complet d'un fichier à ajouter dans l'archive
            /// </summary>
            public string FileToZip { get; set; }

            /// <summary>
            /// Chemin du répertoire dans l'archive où ajouter le fichier.
            /// </summary>
            public string DirectoryPathInArchive { get; set; }
            public FileDescriptor()
            {
            }
        }

        /// <summary>
        /// Pairs a directory with the archive folder its contents go under; a null or empty folder
        /// means AddDirectory is called without a folder argument.
        /// </summary>
        public class DirectoryDescriptor
        {
            /// <summary>
            /// Chemin complet du répertoire à ajouter dans l'archive
            /// </summary>
            public string DirectoryToZip { get; set; }
            /// <summary>
            /// Chemin du  répertoire dans l'archive  où ajouter les éléments du répertoire.
            /// </summary>
            public string DirectoryPathInArchive { get; set; }

            public DirectoryDescriptor()
            {
            }
        }

        /// <summary>
        /// Zip several Files and/or Directories
        /// </summary>
        /// <param name="FilesToZip">Array de nom complet de fichiers à mettres dans l'archive, avec répertoire optionnel dans l'archive.</param>
        /// <param name="DirectoriesToZip">Array de nom complet de répertoires à mettres dans l'archive.</param>
        /// <param name="ZipFileToCreate">Fichier à créer.</param>
        /// <returns></returns>
        public static bool ZipFilesAndDirectories(List<FileDescriptor> FilesToZip, List<DirectoryDescriptor> DirectoriesToZip, string ZipFileToCreate)
        {
            // Builds the archive with no progress callback.
            return ZipFilesAndDirectories(FilesToZip, DirectoriesToZip, ZipFileToCreate, null);
        }

        /// <summary>
        /// Zip several Files and/or Directories
        /// </summary>
        /// <param name="FilesToZip">Array de nom complet de fichiers à mettres dans l'archive, avec répertoire optionnel dans l'archive.</param>
        /// <param name="DirectoriesToZip">Array de nom complet de répertoires à mettres dans l'archive avec répértoire optionnel dans l'archive.</param>
        /// <param name="ZipFileToCreate">Fichier Zip à créer.</param>
        /// <param name="ProgressDelegate">The delegate to show the progress</param>
        /// <returns></returns>
        public static bool ZipFilesAndDirectories(List<FileDescriptor> FilesToZip, List<DirectoryDescriptor> DirectoriesToZip, string ZipFileToCreate, ZipProgressDelegate ProgressDelegate)
        {
            //Check if the zip directory is a sql view
            //In this case we will zip into a tmp file and copy the result at the end
            bool isReallyCopied;
            // Uses the same temporary-file and copy-back flow as ZipFiles, with the same effect of
            // finally on the result. Files are placed by their DirectoryPathInArchive, directories
            // by their own descriptor. If both lists are null, an archive with no entries is
            // saved.
            string localZipFile;
            if (Api.IsPathForSqlFileView(ZipFileToCreate))
                localZipFile = Api.TmpFilename("zip");
            else
                localZipFile = ZipFileToCreate;

            currentZipProgressDelegate = ProgressDelegate;
            using (ZipFile zip = new ZipFile())
            {
                isReallyCopied = false;
                if (ProgressDelegate != null)
                    zip.SaveProgress += new EventHandler<SaveProgressEventArgs>(zip_SaveProgress);
                try
                {
                    if (File.Exists(localZipFile))
                    {
                        File.Delete(localZipFile);
                    }
                    if (FilesToZip != null)
                    {
                        // Descriptors with a null or empty archive folder are added at the archive
                        // root under their file name only.
                        zip.AddFiles(FilesToZip.Where(d => string.IsNullOrEmpty(d.DirectoryPathInArchive)).Select(d => d.FileToZip), false, "");
                        // Makes one AddFiles call per distinct archive folder, and folder strings
                        // are compared exactly, so docs and Docs become two folders. Example:
                        // (a.txt, empty), (b.txt, docs), (c.txt, docs) puts a.txt at the root and
                        // b.txt and c.txt under docs in a single call.
                        var distinctDirectory = FilesToZip.Where(d => !string.IsNullOrEmpty(d.DirectoryPathInArchive)).GroupBy(d => d.DirectoryPathInArchive).Select(p => p.First().DirectoryPathInArchive).ToArray();
                        foreach (var directoryPathInArchive in distinctDirectory)
                        {
                            zip.AddFiles(FilesToZip.Where(d => d.DirectoryPathInArchive == directoryPathInArchive).Select(d => d.FileToZip), false, directoryPathInArchive);
                        }

                    }
                    if (DirectoriesToZip != null)
                    {
                        foreach (DirectoryDescriptor descriptor in DirectoriesToZip)
                        {
                            // With no archive folder, AddDirectory is called without a target
                            // path; otherwise the directory's contents are placed under
                            // DirectoryPathInArchive.
                            if (string.IsNullOrEmpty(descriptor.DirectoryPathInArchive))
                                zip.AddDirectory(descriptor.DirectoryToZip);
                            else
                                zip.AddDirectory(descriptor.DirectoryToZip, descriptor.DirectoryPathInArchive);
                        }
                    }
                    zip.ParallelDeflateThreshold = -1;
                    zip.Save(localZipFile);
                    isReallyCopied = true;
                }
                catch (Exception e)
                {
                    Api.Stop(ZipFileToCreate + " : " + e.Message);
                    return false;
                }
                finally
                {
                    zip.SaveProgress -= zip_SaveProgress;
                    currentZipProgressDelegate = null;
                    //Check if the zip directory is a sql view
                    //In this case we will zip into a tmp file and copy the result at the end
                    if (Api.IsPathForSqlFileView(ZipFileToCreate))
                    {
                        if (isReallyCopied)
                            isReallyCopied = Api.FileCopyOrReplace(localZipFile, ZipFileToCreate);
                        try
                        {
                            File.Delete(localZipFile);
                        }
                        catch { }
                    }
                }
                return isReallyCopied;
            }

        }
        /// <summary>
        /// Callback for the save under way. Each zipping method sets it before saving and clears it
        /// in its finally block; it is shared by every call.
        /// </summary>
        private static ZipProgressDelegate currentZipProgressDelegate;
        private static void zip_SaveProgress(object sender, SaveProgressEventArgs e)
        {
            // Reports entries saved out of the total, for example (3, 10); events where either
            // count is zero are dropped.
            if (e.EntriesSaved != 0 && e.EntriesTotal != 0)
                if (currentZipProgressDelegate != null)
                    currentZipProgressDelegate(e.EntriesSaved, e.EntriesTotal);
        }

        /// <summary>
        /// Carries the entry names from ZipDirectory to its filter delegate and carries back the
        /// names to remove. FilesInZip is fixed at construction, and FilesToRemove starts as null.
        /// </summary>
        public class ZippingDirectoryEventArgs
        {
            public string[] FilesInZip { get; private set; }
            public List<string> FilesToRemove { get; set; }
            internal ZippingDirectoryEventArgs(string[] filesInZip)
            {
                FilesInZip = filesInZip;
            }
        }
        /// <summary>
        /// ZipDirectory calls this once, after the directory is added and before the archive is
        /// saved.
        /// </summary>
        public delegate void ZippingDirectoryDelegate(ZippingDirectoryEventArgs e);
    }
}
