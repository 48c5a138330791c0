/*
 * Holds an RGB triple with channels expected in 0..255, packs it into one opaque 32-bit int, and
 * prints it as lower-case #rrggbb text.
 */
namespace Unmined.Common.Graphics
{
    public struct RgbColor
    {
        public RgbColor(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public int Red { get; }
        public int Green { get; }
        public int Blue { get; }

        public int ToBgra32()
        {
            // Alpha 255 goes in the top byte, then red, green and blue, so (255, 136, 0) gives
            // 0xFFFF8800.
            return unchecked((int)0xFF000000) | (Red << 16) | (Green << 8) | Blue;
        }

        public override string ToString()
        {
            return "#" + Red.ToString("x2") + Green.ToString("x2") + Blue.ToString("x2");
        }
    }
}
