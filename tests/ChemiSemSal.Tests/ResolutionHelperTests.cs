/*
 * Checks ResolutionHelper's tables: which width and height pairs count as Wide or Legacy, and how
 * binning factors map to map resolutions and back. It also checks which inputs throw, and how a
 * bare ratio is matched to a table ratio.
 */
using System;
using ChemiSemSal.EdsAnalysis;
using ChemiSemSal.EdsAnalysis.Interface;
using Xunit;

namespace ChemiSemSal.Tests
{
    public class ResolutionHelperTests
    {
        /// <summary>
        /// Lets InlineData name enum members as strings. Enum.Parse throws on a name the enum
        /// lacks, so a misspelt case fails the test.
        /// </summary>
        private static AspectRatioType Parse(string name) => (AspectRatioType) Enum.Parse(typeof(AspectRatioType), name);

        [Theory]
        [InlineData(1536, 1024, "Wide")]
        [InlineData(128, 111, "Legacy")]
        [InlineData(1024, 768, "Unsupported")]
        public void AspectRatioTypeComesFromTheTables(int width, int height, string expected)
        {
            Assert.Equal(Parse(expected), ResolutionHelper.GetAspectRatioType(width, height));
            // IsResolutionWide must agree with GetAspectRatioType: true for the Wide row, false
            // for Legacy and Unsupported.
            Assert.Equal(expected == "Wide", ResolutionHelper.IsResolutionWide(new Resolution(width, height)));
        }

        [Theory]
        [InlineData(2, "Wide", 384, 256)]
        [InlineData(4, "Legacy", 128, 111)]
        public void BinningAndMapResolutionMapBothWays(int binning, string aspectRatio, int width, int height)
        {
            // Binning 2 on Wide should give 384x256 and binning 4 on Legacy 128x111. The reverse
            // lookup must return the same factor.
            var mapResolution = ResolutionHelper.MapBinningFactorToMapResolution(binning, Parse(aspectRatio));

            Assert.Equal(new Resolution(width, height), mapResolution);
            Assert.Equal(binning, ResolutionHelper.MapResolutionToMapBinningFactor(mapResolution));
        }

        [Fact]
        public void UnsupportedBinningsAndResolutionsThrow()
        {
            Assert.Throws<InvalidOperationException>(() => ResolutionHelper.MapBinningFactorToMapResolution(3, AspectRatioType.Wide));
            Assert.Throws<InvalidOperationException>(() => ResolutionHelper.MapBinningFactorToMapResolution(1, AspectRatioType.Unsupported));
            // 1536x1024 is classed as Wide, yet it is not a map resolution in the table, so the
            // reverse lookup throws.
            Assert.Throws<InvalidOperationException>(() => ResolutionHelper.MapResolutionToMapBinningFactor(new Resolution(1536, 1024)));
            Assert.Throws<InvalidOperationException>(() => ResolutionHelper.MapResolutionIndexToMapBinningFactor(3));
        }

        [Theory]
        [InlineData(768, 512, "Wide")]
        [InlineData(512, 442, "Legacy")]
        [InlineData(4, 3, "Unsupported")]
        public void AspectRatioMatchesATableRatio(int width, int height, string expected)
        {
            // 768/512 = 1.5 matches Wide, 512/442 ≈ 1.158 matches Legacy, and 4/3 matches neither.
            // The cast to double keeps integer division from truncating the ratio.
            Assert.Equal(Parse(expected), ResolutionHelper.AspectRatioToAspectRatioType(width / (double) height));
        }
    }
}
