/*
 * Computes a maximum tile size from the pixel count and from the detector throughput over the
 * analysis duration.
 */
using System;
using ChemiSemSal.EdsAnalysis.Interface;

namespace ChemiSemSal.EdsAcquisition.Interface
{
    public static class AcquisitionHelper
    {
        public static long GetMaxTileSize(Resolution resolution, long detectorThroughput, TimeSpan analysisDuration)
        {
            uint maxAcquisitionTimeInSeconds = (uint) Math.Round(analysisDuration.TotalSeconds, MidpointRounding.AwayFromZero);
            // E.g. 100x100, throughput 1000, 2 s: (40000 + 12000) * 2 + 2000 = 106000; a 2.5 s
            // duration rounds up to 3.
            return (resolution.Width * resolution.Height * 4 + detectorThroughput * maxAcquisitionTimeInSeconds * 6L) * 2L + 2000L;
        }
    }
}
