/*
 * Checks value equality of Color, Resolution and SolidColorAssignment. The == and != operators
 * compare contents, equal values hash alike, and comparisons with null do not throw.
 */
using ChemiSemSal.EdsAnalysis.Interface;
using Xunit;

namespace ChemiSemSal.Tests
{
    public class ValueTypeTests
    {
        [Fact]
        public void ColorsCompareByChannels()
        {
            var red = new Color(255, 0, 0);

            Assert.True(red == new Color(255, 0, 0));
            Assert.Equal(red.GetHashCode(), new Color(255, 0, 0).GetHashCode());
            Assert.True(red != new Color(0, 255, 0));
            // Channel order matters: (1,2,3) and (3,2,1) must hash differently, which a hash built
            // only from the channel sum could not achieve.
            Assert.NotEqual(new Color(1, 2, 3).GetHashCode(), new Color(3, 2, 1).GetHashCode());
            Assert.False(red == null);
            // Expects the == operator to treat two null Colors as equal rather than throw.
            Assert.True((Color) null == null);
        }

        [Fact]
        public void ResolutionsCompareBySize()
        {
            Assert.True(new Resolution(768, 512) == new Resolution(768, 512));
            Assert.Equal(new Resolution(768, 512).GetHashCode(), new Resolution(768, 512).GetHashCode());
            Assert.True(new Resolution(768, 512) != new Resolution(512, 768));
            // Equals with null must give false rather than throw.
            Assert.False(new Resolution(768, 512).Equals(null));
        }

        [Fact]
        public void SolidColorAssignmentsCompareBySubjectAndColour()
        {
            var assignment = new SolidColorAssignment(26, new Color(255, 0, 0));
            // SetColor returns a new assignment, and the original keeps its red colour, as the
            // next line checks.
            var recoloured = assignment.SetColor(new Color(0, 0, 255));

            Assert.Equal(new Color(255, 0, 0), assignment.Color);
            Assert.Equal(new SolidColorAssignment(26, new Color(0, 0, 255)), recoloured);
            Assert.True(assignment != recoloured);
            Assert.True(assignment != new SolidColorAssignment(14, new Color(255, 0, 0)));
            // A null colour is allowed and takes part in both equality and hashing.
            Assert.True(new SolidColorAssignment(26, null) == assignment.SetColor(null));
            Assert.Equal(new SolidColorAssignment(26, null).GetHashCode(), assignment.SetColor(null).GetHashCode());
        }
    }
}
