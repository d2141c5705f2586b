/*
 * Runs one acquisition and one analysis from the command line. It sets a console logger, asks the
 * acquisition service to prepare a tile, reads the tile's counts after one second and saves the
 * tile to the given folder. It then loads that same folder in the analysis service with a blank
 * image and prints the gross-count and quant maps for two elements. The acquisition service is
 * disposed before the analysis begins, and only the analysis stage is wrapped in an exception
 * handler. Exit code 0 means success, 1 a disabled acquisition or a failed analysis, and 2 a wrong
 * argument count.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ChemiSemSal.EdsAcquisition.Interface;
using ChemiSemSal.EdsAnalysis.Interface;
using ChemiSemSal.Services;

namespace ChemiSemSal.Example
{
    /// <summary>
    /// Acquires a tile, saves it to the folder given as the argument, then analyses that folder.
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("Usage: Example.exe <tile folder>");
                return 2;
            }

            // Set before either service is made, so anything they send to LoggingService reaches
            // the console; with no logger set, those messages are dropped.
            LoggingService.Logger = new ConsoleLogger();

            using (var acquisitionService = new AcquisitionService())
            {
                Console.WriteLine($"Acquisition enabled: {acquisitionService.IsEnabled}");

                // When acquisition is not enabled, the program stops with 1 and never creates the
                // analysis service.
                if (!acquisitionService.IsEnabled)
                {
                    return 1;
                }

                using ITileAcquisition tile = await acquisitionService.Prepare();
                // Gives the acquisition one second before its data are read and saved.
                await Task.Delay(TimeSpan.FromSeconds(1));
                IAcquiredData acquiredData = tile.AcquiredData;
                Console.WriteLine($"Acquired {acquiredData.TotalCounts} counts at {acquiredData.CountRate} counts/s.");
                // The folder written here is the one loaded again below, so both stages use
                // args[0].
                await tile.Save(args[0]);
                Console.WriteLine($"Saved the tile to {Path.GetFullPath(args[0])}");
            }

            try
            {
                // The tile image passed to Load is 768x512 Gray8: one byte per pixel, 768*512
                // bytes, all zero, so every pixel has the same value.
                using var analysisService = new AnalysisService();
                using ITileAnalysis tileAnalysis = analysisService.Load(
                    args[0],
                    new Image(PixelFormat.Gray8, new Resolution(768, 512), new byte[768 * 512]));
                Console.WriteLine($"The tile holds {tileAnalysis.TotalCounts} counts.");

                // Elements are given by atomic number and display colour; Z=26 is iron and Z=14 is
                // silicon.
                ElementDefinition[] elements =
                {
                    new ElementDefinition(26, new Color(255, 0, 0)),
                    new ElementDefinition(14, new Color(0, 0, 255))
                };
                // A single call asks for quant maps as atomic percentages and for gross-count
                // maps.
                IAnalysisResult result = await tileAnalysis.Analyze(new AnalysisParameters(
                    elements,
                    new QuantAnalysisParameters(QuantMapsType.AtomicPercentage),
                    new GrossCountAnalysisParameters(1)));

                foreach (IGrossCountMap map in result.GrossCount.Maps)
                {
                    Console.WriteLine($"Gross-count map of Z={map.AtomicNumber}: {map.Image.Resolution.Width}x" +
                                      $"{map.Image.Resolution.Height}, highest pixel {map.Intensity} counts");
                }

                foreach (IQuantMap map in result.Quant.Maps)
                {
                    // The 0.# format prints at most one decimal: 42.36 prints as 42.4, and 50
                    // prints as 50.
                    Console.WriteLine($"Quant map of Z={map.AtomicNumber}: {map.Image.Resolution.Width}x" +
                                      $"{map.Image.Resolution.Height}, {map.Intensity:0.#} at.% of the tile");
                }
            }
            catch (Exception exception)
            {
                // Any exception from loading or analysing ends up here; only its message is
                // printed, and the exit code is 1, the same as for a disabled acquisition.
                Console.WriteLine($"Analysis failed: {exception.Message}");
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Writes every level to standard output with a bracketed level prefix; the usage error
        /// above goes to standard error instead.
        /// </summary>
        private class ConsoleLogger : ILogger
        {
            public void Debug(string message) => Console.WriteLine($"[debug] {message}");
            public void Info(string message) => Console.WriteLine($"[info] {message}");
            public void Warning(string message) => Console.WriteLine($"[warning] {message}");
            public void Error(string message) => Console.WriteLine($"[error] {message}");
        }
    }
}
