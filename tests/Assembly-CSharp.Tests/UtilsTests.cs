/*
 * Checks the length and text helpers in Utils: metres to whole feet and inches and back, and
 * string truncation with an ellipsis.
 */
using DORRATEC;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The unit conversions the wall divisions and placement rest on.</summary>
    public class UtilsTests
    {
        [Fact]
        public void MetresBecomeWholeFeetAndInches()
        {
            // The out arguments come inches first, then feet. 1 m is about 39.37 in, and that
            // becomes 3 ft 3 in.
            Utils.MetreToFootAndInch(1f, out int inches, out int feet);
            Assert.Equal((3, 3), (feet, inches));
        }

        [Fact]
        public void FeetAndInchesBecomeMetres()
        {
            // 3 ft 3 in is 39 × 0.0254 = 0.9906 m, compared to four decimal places.
            Assert.Equal(0.9906f, Utils.FootAndInchToMetre(3, 3), 4);
            Assert.Equal(0.3048f, Utils.InchToMetre(12), 4);
            Assert.Equal(0.9144f, Utils.FootToMetre(3), 4);
            // A round trip of 7 ft 11 in must come back exactly.
            Utils.MetreToFootAndInch(Utils.FootAndInchToMetre(7, 11), out int inches, out int feet);
            Assert.Equal((7, 11), (feet, inches));
        }

        [Fact]
        public void LongTextIsCutWithAnEllipsis()
        {
            // Only text longer than the limit is cut. Its first 5 characters are kept and "..." is
            // appended. Null comes back as null.
            Assert.Equal("Lobby...", Utils.TruncateString("Lobby chairs", 5));
            Assert.Equal("Lobby", Utils.TruncateString("Lobby", 5));
            Assert.Null(Utils.TruncateString(null, 5));
        }
    }
}
