/*
 * Drives TileAnalysis against a tile folder written in the constructor and deleted in Dispose.
 * xUnit makes a new instance for each test, so every test gets its own folder of seven counts:
 * four iron, two silicon and one near no line. The tests cover the total count, gross-count maps
 * at binning 1 and 2, and atomic and weight quant maps over the two image segments. They also
 * cover the errors for missing data, a mismatched image and an element without a line, the licence
 * refusal and the forwarding of vendor log messages. Map pixels are read as little-endian 16-bit
 * values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ChemiSemSal.EdsAnalysis;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Services;
using ThermoScientific.Microanalysis.gen;
using Xunit;

namespace ChemiSemSal.Tests
{
    /// <summary>
    /// A 768x512 tile with iron (Ka 6375 eV) and silicon (Ka 1724 eV) counts, and a tile image whose
    /// left and right halves are two segments.
    /// </summary>
    public class TileAnalysisTests : IDisposable
    {
        /// <summary>
        /// Atomic numbers of the two elements whose counts are written into the stream.
        /// </summary>
        private const int Iron = 26, Silicon = 14;
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public TileAnalysisTests()
        {
            Directory.CreateDirectory(_folder);
            // The stub's Moseley formula gives iron Ka 10.2·25² = 6375 eV and silicon Ka 10.2·13²
            // ≈ 1724 eV. The counts near those energies are iron's and silicon's, and 3000 eV is
            // near neither.
            File.WriteAllLines(Path.Combine(_folder, "stream.ced"), new[]
            {
                "768 512",
                "0 0 6375", "1 1 6380", "0 0 6370", // left half, iron
                "767 511 6375",                      // right half, iron
                "400 100 1724", "400 100 1700",      // right half, silicon
                "10 10 3000"                         // no element's line
            });
            // The stub periodic table keeps only lines no higher than the beam energy, so 15000 eV
            // keeps both Ka lines.
            File.WriteAllText(Path.Combine(_folder, "descriptor.txt"), "BeamEnergy=15000\n");
        }

        public void Dispose() => Directory.Delete(_folder, true);

        /// <summary>
        /// A Gray8 image with one byte per pixel, where i % width is the column. For width 768, x
        /// 0–383 is segment 0 and x 384–767 is segment 1.
        /// </summary>
        private static Image TileImage(int width = 768, int height = 512)
        {
            var data = new byte[width * height];

            for (int i = 0; i < data.Length; i++)
            {
                data[i] = (byte) (i % width < width / 2 ? 0 : 1);
            }

            return new Image(PixelFormat.Gray8, new Resolution(width, height), data);
        }

        /// <summary>
        /// Every element gets the same red colour. A null quant or gross-count argument leaves that
        /// analysis out, as Assert.Null(binned.Quant) later shows.
        /// </summary>
        private static AnalysisParameters Parameters(QuantAnalysisParameters quant, GrossCountAnalysisParameters grossCount,
            params int[] elements)
        {
            return new AnalysisParameters(elements.Select(z => new ElementDefinition(z, new Color(255, 0, 0))), quant, grossCount);
        }

        /// <summary>
        /// Gray16 maps hold two bytes per pixel, low byte first, so pixel (x, y) starts at byte
        /// 2·(y·width + x).
        /// </summary>
        private static int Pixel(Image image, int x, int y)
        {
            int i = 2 * (y * image.Resolution.Width + x);
            return image.Data[i] | image.Data[i + 1] << 8;
        }

        [Fact]
        public void TileCountsAllItsXRays()
        {
            using var tile = new TileAnalysis(_folder, TileImage());

            // Every line after the header is counted, including the 3000 eV one that matches no
            // element: 7 in all.
            Assert.Equal(7ul, tile.TotalCounts);
        }

        [Fact]
        public async Task GrossCountMapsFollowTheCountsAndTheBinning()
        {
            using var tile = new TileAnalysis(_folder, TileImage());

            IGrossCountMap[] maps = (await tile.Analyze(Parameters(null, new GrossCountAnalysisParameters(1), Iron, Silicon))).GrossCount.Maps.ToArray();
            Assert.Equal(new[] { Iron, Silicon }, maps.Select(map => map.AtomicNumber));
            Assert.Equal(new Resolution(768, 512), maps[0].Image.Resolution);
            Assert.Equal(PixelFormat.Gray16, maps[0].Image.PixelFormat);
            // (0,0) holds the 6375 and 6370 counts, giving 2, while (1,1) and (767,511) hold one
            // each.
            Assert.Equal(new[] { 2, 1, 1 }, new[] { Pixel(maps[0].Image, 0, 0), Pixel(maps[0].Image, 1, 1), Pixel(maps[0].Image, 767, 511) });
            Assert.Equal(2u, maps[0].Intensity);
            Assert.Equal(2, Pixel(maps[1].Image, 400, 100));

            IAnalysisResult binned = await tile.Analyze(Parameters(null, new GrossCountAnalysisParameters(2), Iron));
            Image ironBinned = binned.GrossCount.Maps.Single().Image;
            Assert.Equal(new Resolution(384, 256), ironBinned.Resolution);
            // With binning 2, (0,0) and (1,1) fall in the same 2x2 block and add up to 3, and
            // (767,511) lands in (383,255).
            Assert.Equal(new[] { 3, 1 }, new[] { Pixel(ironBinned, 0, 0), Pixel(ironBinned, 383, 255) });
            Assert.Null(binned.Quant);

            IGrossCountMap reused = (await tile.Analyze(Parameters(null, new GrossCountAnalysisParameters(2), Silicon))).GrossCount.Maps.Single();
            Assert.Equal(Silicon, reused.AtomicNumber);
            // Silicon's two counts at (400,100) fall into the binned pixel (200,50).
            Assert.Equal(2, Pixel(reused.Image, 200, 50));
        }

        [Fact]
        public async Task QuantMapsShowEachSegmentsAtomicOrWeightShare()
        {
            using var tile = new TileAnalysis(_folder, TileImage());

            IQuantMap[] atomic = (await tile.Analyze(Parameters(new QuantAnalysisParameters(QuantMapsType.AtomicPercentage), null, Iron, Silicon))).Quant.Maps.ToArray();
            Assert.Equal(new[] { Iron, Silicon }, atomic.Select(map => map.AtomicNumber));
            // The left segment has three iron counts and no silicon, so iron is 100 there. The
            // right segment has one iron count against two silicon, so iron is 1/3 (33) and
            // silicon 2/3 (67).
            Assert.Equal(new[] { 100, 33 }, new[] { Pixel(atomic[0].Image, 0, 0), Pixel(atomic[0].Image, 700, 0) });
            Assert.Equal(67, Pixel(atomic[1].Image, 700, 0));
            // Over the whole tile, 4 of the 6 counts that match an element are iron; the 3000 eV
            // count takes no part.
            Assert.Equal(100.0 * 4 / 6, atomic[0].Intensity, 6);
            Assert.Equal(100, atomic[0].NormalizationFactor);

            // Iron weighs 52 and silicon 28: the right half holds 52 of iron against 56 of silicon.
            IQuantMap[] weight = (await tile.Analyze(Parameters(new QuantAnalysisParameters(QuantMapsType.WeightPercentage), null, Iron, Silicon))).Quant.Maps.ToArray();
            // 52 / (52 + 56) ≈ 48.1%, shown as 48.
            Assert.Equal(48, Pixel(weight[0].Image, 700, 0));
            // Over the whole tile, four iron counts weigh 208 against 56 for silicon's two, so
            // 208/264 ≈ 78.8%.
            Assert.Equal(100.0 * 4 * 52 / (4 * 52 + 2 * 28), weight[0].Intensity, 6);
        }

        [Fact]
        public async Task TileAnalysisRefusesWhatItCannotAnalyse()
        {
            string empty = Path.Combine(_folder, "empty");
            Directory.CreateDirectory(empty);
            // The empty folder holds no stream.ced, so the constructor throws before any analysis.
            Assert.StartsWith("EDS data file does not exist", Assert.Throws<InvalidOperationException>(() => new TileAnalysis(empty, TileImage())).Message);

            // A 1024x768 image differs from the stream's 768x512 scan size and is refused.
            Assert.Throws<InvalidOperationException>(() => new TileAnalysis(_folder, TileImage(1024, 768)));

            using var tile = new TileAnalysis(_folder, TileImage());
            // Hydrogen gets no line from the stub table: 1 is not above any screening value, so
            // Ka, Kb, La and Ma are all 0 eV and fall below the 100 eV floor.
            var noLine = await Assert.ThrowsAsync<InvalidOperationException>(() => tile.Analyze(Parameters(null, new GrossCountAnalysisParameters(1), 1)));
            Assert.Equal("Default spectral line was not found.", noLine.Message);
        }

        [Fact]
        public void AnalysisServiceIsRefusedWithoutTheLicence()
        {
            // The stub licence check always throws, and the service constructor lets its message
            // through.
            Assert.Equal("The Advanced ChemiSem licence is not available.",
                Assert.Throws<InvalidOperationException>(() => new AnalysisService()).Message);
        }

        [Fact]
        public async Task VendorMessagesReachTheCallersLogger()
        {
            var logger = new RecordingLogger();
            var vendorLogger = new OfflineChemiSemLogger();
            var loggerService = new LoggerServiceClass();
            LoggingService.Logger = logger;
            loggerService.RegisterLogger(vendorLogger);

            // LoggingService.Logger is static and the vendor loggers are registered process-wide,
            // so the finally block undoes both to keep this test's sinks out of later tests.
            try
            {
                using var tile = new TileAnalysis(_folder, TileImage());
                await tile.Analyze(Parameters(null, new GrossCountAnalysisParameters(1), Iron));
            }
            finally
            {
                loggerService.UnregisterLogger(vendorLogger);
                LoggingService.Logger = null;
            }

            Assert.Contains("info: GrossCountEngine rendered 1 maps from 7 counts.", logger.Lines);
            // Only the text before the first ';' is matched, so whatever follows it on that debug
            // line does not affect the test.
            Assert.Contains("debug: TileAnalysis created", logger.Lines.Select(line => line.Split(';')[0]));
        }

        /// <summary>
        /// An ILogger that stores each message as "level: message". The lock guards the list, and
        /// Lines returns a snapshot.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            private readonly List<string> _lines = new();

            public string[] Lines
            {
                get { lock (_lines) return _lines.ToArray(); }
            }

            public void Debug(string message) => Record("debug", message);
            public void Info(string message) => Record("info", message);
            public void Warning(string message) => Record("warning", message);
            public void Error(string message) => Record("error", message);

            private void Record(string level, string message)
            {
                lock (_lines) _lines.Add($"{level}: {message}");
            }
        }
    }
}
