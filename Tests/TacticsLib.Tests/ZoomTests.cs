/*
 * At zoom scales 1, 2 and 4, computes where hex (8, 5) is drawn: the base position from Offsets at
 * that scale, plus 8 hex widths and 5 hex heights, plus the map offset scaled. It then checks that
 * this point lies within half a hex of where the map point under it at scale 1 moves when the map
 * is scaled about GridCenter. The drawn y must also stay within 0 to 2·GridCenter.Y.
 */
using System;
using TacticsLib;
using Xunit;

namespace TacticsLib.Tests
{
    public class ZoomTests
    {
        [Fact]
        public void AtEverySizeTheCentreHexIsOnScreenOverWhatTheMapShowedUnderItAtTheSmallestSize()
        {
            var offsets = new Offsets();
            // The default offsets are the starting point for every scale in this test.
            offsets.SetDefaultValues();
            // Each entry is a scale paired with the hex width and height used at that scale.
            var sizes = new[]
            {
                Tuple.Create(1.0, GameHex.SmlHexWidth, GameHex.SmlHexHeight),
                Tuple.Create(2.0, GameHex.MedHexWidth, GameHex.MedHexHeight),
                Tuple.Create(4.0, GameHex.LrgHexWidth, GameHex.LrgHexHeight),
            };
            // Set on the scale-1 pass, which must come first, because later passes compare against
            // it.
            double smallX = 0, smallY = 0;
            foreach (var size in sizes)
            {
                offsets.BackScaleFactor = size.Item1;
                // GetBaseXYbyScale depends on BackScaleFactor, so the scale is set before it.
                offsets.GetBaseXYbyScale(out int baseX, out int baseY);
                // Hex (col 8, row 5) as GameHex.GetStartXy places it, moved by the offset at the map's scale.
                double x = baseX + 8 * size.Item2 + offsets.BackOffsetX * size.Item1;
                double y = baseY + 5 * size.Item3 + offsets.BackOffsetY * size.Item1;
                if (size.Item1 == 1.0)
                {
                    smallX = x;
                    smallY = y;
                }
                // The map is centred on the grid centre and scales about it.
                double mapX = offsets.GridCenter.X + size.Item1 * (smallX - offsets.GridCenter.X);
                double mapY = offsets.GridCenter.Y + size.Item1 * (smallY - offsets.GridCenter.Y);
                // The tolerance is half a hex in each direction, so the centre hex still sits over
                // the same map point.
                Assert.InRange(x - mapX, -size.Item2 / 2, size.Item2 / 2);
                Assert.InRange(y - mapY, -size.Item3 / 2, size.Item3 / 2);
                // Keeps the hex vertically inside the span that has GridCenter.Y as its middle.
                Assert.InRange(y, 0, 2 * offsets.GridCenter.Y);
            }
        }
    }
}
