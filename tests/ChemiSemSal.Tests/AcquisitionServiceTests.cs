/*
 * Runs the acquisition service end to end. A prepared tile gathers X-ray counts and saves its
 * folder, and a second Prepare leaves the first tile unable to save. The microscope version is
 * read from a platform binary whose version string uses commas. That last check points
 * FBT_BINCURRENT at a patched copy and runs in a fresh application domain. Afterwards it restores
 * the variable and deletes the copied folder.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ChemiSemSal.EdsAcquisition;
using ChemiSemSal.EdsAcquisition.Interface;
using Xunit;

namespace ChemiSemSal.Tests
{
    public class AcquisitionServiceTests
    {
        /// <summary>
        /// Builds a fresh path under the temp folder without creating it. The first test shows that
        /// Save makes the folder itself.
        /// </summary>
        private static string NewTileFolder() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [Fact]
        public async Task PreparedTileCountsAndSavesTheTileFolder()
        {
            using var service = new AcquisitionService();
            Assert.True(service.IsEnabled);

            using ITileAcquisition tile = await service.Prepare();
            // Gives the running acquisition time to gather counts before TotalCounts is read,
            // since the assertion needs at least one count by then.
            await Task.Delay(100);
            Assert.True(tile.AcquiredData.TotalCounts > 0);

            string folder = NewTileFolder();
            await tile.Save(folder);
            Assert.True(File.Exists(Path.Combine(folder, "stream.ced")));
            Assert.True(File.Exists(Path.Combine(folder, "descriptor.txt")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public async Task TileWhoseContextALaterPrepareInvalidatedFailsToSave()
        {
            using var service = new AcquisitionService();
            using ITileAcquisition first = await service.Prepare();
            using ITileAcquisition second = await service.Prepare();

            // Both tiles stay open. Only the first, whose context the second Prepare invalidated,
            // is expected to fail, and with this exact message.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => first.Save(NewTileFolder()));
            Assert.Equal("ChemiSem context was unexpectedly invalidated.", error.Message);
        }

        [Fact]
        public void PlatformBinaryWithACommaSeparatedFileVersionGivesItsVersion()
        {
            // The platform folders are read once a domain, so the check runs in a new domain that
            // sees a copy of the platform binary whose version string reads "37,0,0,28300".
            string? platformFolder = Environment.GetEnvironmentVariable("FBT_BINCURRENT");
            string commaFolder = NewTileFolder();
            Directory.CreateDirectory(commaFolder);
            // Code page 28591 (Latin-1) maps each byte to one char and back, so the binary can be
            // edited with string Replace and written back byte for byte.
            Encoding latin1 = Encoding.GetEncoding(28591);
            string binary = latin1.GetString(File.ReadAllBytes(Path.Combine(platformFolder!, "libxTInstrument.dll")));
            // The search is for the UTF-16 bytes of the version string. Both strings have the same
            // length, so the patched binary keeps its size.
            binary = binary.Replace(latin1.GetString(Encoding.Unicode.GetBytes("37.0.0.28300")),
                latin1.GetString(Encoding.Unicode.GetBytes("37,0,0,28300")));
            File.WriteAllBytes(Path.Combine(commaFolder, "libxTInstrument.dll"), latin1.GetBytes(binary));

            // Environment variables are process-wide, so the new domain sees the copied folder;
            // the finally block puts the old value back.
            Environment.SetEnvironmentVariable("FBT_BINCURRENT", commaFolder);
            // Reuses this domain's setup information so that the test assembly can be loaded in
            // the new domain.
            AppDomain domain = AppDomain.CreateDomain("PlatformCheck", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ReportThePlatformVersion);
                // DoCallBack returns nothing, so the result comes back through the new domain's
                // data slot.
                Assert.Equal(new Version(37, 0, 0, 28300), domain.GetData("version"));
            }
            finally
            {
                AppDomain.Unload(domain);
                Environment.SetEnvironmentVariable("FBT_BINCURRENT", platformFolder);
                Directory.Delete(commaFolder, true);
            }
        }

        /// <summary>
        /// Runs inside the new domain. Being static, it can be called there without an instance
        /// from this domain.
        /// </summary>
        private static void ReportThePlatformVersion()
        {
            AppDomain.CurrentDomain.SetData("version", MicroscopeVersionProvider.TryGetVersion());
        }
    }
}
