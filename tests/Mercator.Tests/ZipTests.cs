/*
 * Sends a folder holding a nested subfolder through Zipper and back through Unzipper, checking
 * file contents and that progress was reported. It also checks that an archive whose entry path
 * climbs above the target folder is refused with an exception and leaves no files behind.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using SolneTro;
using Xunit;

namespace Mercator.Tests
{
    public class ZipTests
    {
        [Fact]
        public void A_folder_zipped_and_unzipped_comes_back_whole()
        {
            string source = ControllerTests.EmptyDataFolder();
            Directory.CreateDirectory(Path.Combine(source, "sub"));
            File.WriteAllText(Path.Combine(source, "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(source, "sub", "b.txt"), "beta");
            string zip = Path.Combine(ControllerTests.EmptyDataFolder(), "out.zip");
            var progress = new List<int>();
            // The callback gets a value and a maximum; only values are kept, and the test asks
            // just that at least one report arrived.
            Assert.True(Zipper.ZipDirectory(source, zip, (value, max) => progress.Add(value)));
            Assert.NotEmpty(progress);

            string target = ControllerTests.EmptyDataFolder();
            Unzipper.UnzipToDirectory(target, zip);
            Assert.Equal("alpha", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("beta", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }

        [Fact]
        public void A_zip_whose_entry_leaves_the_target_folder_is_refused()
        {
            string zipPath = Path.Combine(ControllerTests.EmptyDataFolder(), "evil.zip");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("ok.txt", "fine");
                // The "../" prefix would resolve to the parent of the target folder, beside "t".
                zip.AddEntry("../evil.txt", "bad");
                zip.Save(zipPath);
            }
            string target = Path.Combine(ControllerTests.EmptyDataFolder(), "t");
            Directory.CreateDirectory(target);
            Assert.Throws<ApplicationException>(() => Unzipper.UnzipToDirectory(target, zipPath));
            // "ok.txt" comes before the bad entry, so its absence means nothing may be left
            // written, even from entries listed earlier.
            Assert.False(File.Exists(Path.Combine(target, "ok.txt")));
            Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(target), "evil.txt")));
        }
    }
}
