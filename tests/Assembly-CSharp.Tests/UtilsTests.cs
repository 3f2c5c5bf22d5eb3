using DORRATEC;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The unit conversions the wall divisions and placement rest on.</summary>
    public class UtilsTests
    {
        [Theory]
        [InlineData(1f, 3, 3)]
        [InlineData(2.5f, 8, 2)]
        [InlineData(0.3048f, 1, 0)]
        public void MetresBecomeWholeFeetAndInches(float metres, int feet, int inches)
        {
            Utils.MetreToFootAndInch(metres, out int gotInches, out int gotFeet);
            Assert.Equal(feet, gotFeet);
            Assert.Equal(inches, gotInches);
        }

        [Fact]
        public void FeetAndInchesBecomeMetres()
        {
            Assert.Equal(0.9906f, Utils.FootAndInchToMetre(3, 3), 4);
            Assert.Equal(0.3048f, Utils.InchToMetre(12), 4);
            Assert.Equal(0.9144f, Utils.FootToMetre(3), 4);
            Utils.MetreToFootAndInch(Utils.FootAndInchToMetre(7, 11), out int inches, out int feet);
            Assert.Equal((7, 11), (feet, inches));
        }

        [Fact]
        public void LongTextIsCutWithAnEllipsis()
        {
            Assert.Equal("Lobby...", Utils.TruncateString("Lobby chairs", 5));
            Assert.Equal("Lobby", Utils.TruncateString("Lobby", 5));
            Assert.Null(Utils.TruncateString(null, 5));
        }
    }
}
