using System;
using System.IO;
using System.Threading.Tasks;
using ChemiSemSal.EdsAcquisition.Interface;
using Xunit;

namespace ChemiSemSal.Tests
{
    public class AcquisitionServiceTests
    {
        private static string NewTileFolder() => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        [Fact]
        public async Task PreparedTileCountsAndSavesTheTileFolder()
        {
            using var service = new AcquisitionService();
            Assert.True(service.IsEnabled);

            using ITileAcquisition tile = await service.Prepare();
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

            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => first.Save(NewTileFolder()));
            Assert.Equal("ChemiSem context was unexpectedly invalidated.", error.Message);
        }
    }
}
