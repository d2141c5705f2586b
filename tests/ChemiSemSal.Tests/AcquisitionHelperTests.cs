/*
 * Checks GetMaxTileSize for a 1024x768 image and 100000. A 2.5 s duration gives the same size as 3
 * s, because the duration is taken in whole seconds, rounded up.
 */
using System;
using ChemiSemSal.EdsAcquisition.Interface;
using ChemiSemSal.EdsAnalysis.Interface;
using Xunit;

namespace ChemiSemSal.Tests
{
    public class AcquisitionHelperTests
    {
        [Theory]
        [InlineData(3.0, 9893456L)]
        [InlineData(2.5, 9893456L)] // half a second rounds up
        public void MaxTileSizeBudgetsImageAndCountsOfWholeSeconds(double seconds, long expected)
        {
            Assert.Equal(expected,
                AcquisitionHelper.GetMaxTileSize(new Resolution(1024, 768), 100000, TimeSpan.FromSeconds(seconds)));
        }
    }
}
