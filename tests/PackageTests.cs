/*
 * Checks that Package.BuildPlugIn writes a plugin zip and reports the outcome as a string. The
 * theory saves into a fresh temp folder, reads entries back through ReadEntry and checks the main
 * PHP file's header and defines plus the bundled core file. The fact points the save path into a
 * folder that does not exist and checks the error text.
 */
using System;
using System.IO;
using Ionic.Zip;
using Xunit;

namespace WP_Auto_Links.Tests
{
    // One class, as Package keeps its values in static fields.
    public class PackageTests
    {
        private static string ReadEntry(ZipFile zip, string entryName)
        {
            using (StreamReader reader = new StreamReader(zip[entryName].OpenReader()))
            {
                return reader.ReadToEnd();
            }
        }

        [Theory]
        [InlineData(true, "yes")]
        [InlineData(false, "no")]
        public void BuildPlugInSavesTheZip(bool frameScrolling, string scrolling)
        {
            // A GUID folder keeps runs apart and is removed at the end.
            string saveDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(saveDir);
            string savePath = Path.Combine(saveDir, "myplugin.zip");

            // As BackgroundWorker_DoWork builds it from checkInput's values; a NULL help link text is null.
            Package package = new Package("Bob's Links", "Links keywords", "http://example.com/plugin", "Bob", "http://example.com", savePath,
                null, "http://example.com/help", "http://example.com/frame", "300", "400", frameScrolling, "TOP",
                "0", "myplugin.zip", savePath);
            string result = package.BuildPlugIn();

            Assert.Equal("Plugin Bob's Links has been saved to:\n" + savePath, result);
            using (ZipFile zip = ZipFile.Read(savePath))
            {
                string mainFile = ReadEntry(zip, "myplugin.php");
                Assert.Contains("Plugin Name: Bob's Links", mainFile);
                // The PHP define escapes the apostrophe while the header line keeps it plain.
                Assert.Contains("define('PLB2_NAME','Bob\\'s Links');", mainFile);
                // A null help link text is expected to give the 'Help...' anchor.
                Assert.Contains("define('PLB2_HELP_ANCHOR', 'Help...');", mainFile);
                Assert.Contains("define('PLB2_IFRAME_POSTION', 'TOP');", mainFile);
                // True maps to 'yes' and false to 'no'.
                Assert.Contains("define('PLB2_IFRAME_SCROLLING', '" + scrolling + "');", mainFile);
                Assert.Contains("require_once('core/plb.core.php');", mainFile);
                Assert.Contains("class plb2_core", ReadEntry(zip, "core/plb.core.php"));
            }
            // No temp folder named after the zip without its extension may remain.
            Assert.False(Directory.Exists(Path.Combine(Path.GetTempPath(), "myplugin")));
            Directory.Delete(saveDir, true);
        }

        [Fact]
        public void BuildPlugInReportsAFailedSave()
        {
            // The GUID folder is never created, so the save fails.
            string savePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "failed.zip");

            Package package = new Package("Links", "Links keywords", null, null, null, savePath,
                null, null, null, null, null, false, "NONE", null, "failed.zip", savePath);

            Assert.StartsWith("An error has occured: ", package.BuildPlugIn());
            // Directory.Delete throws if the temp "failed" folder is missing, so the test also
            // needs that folder to exist.
            Directory.Delete(Path.Combine(Path.GetTempPath(), "failed"), true);
        }
    }
}
