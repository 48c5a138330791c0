namespace Unmined.Common.Graphics
{
    /// <summary>An opaque colour with 8-bit channels (0-255).</summary>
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

        /// <summary>The opaque ARGB value 0xFFrrggbb.</summary>
        public int ToBgra32() => unchecked((int)0xFF000000) | (Red << 16) | (Green << 8) | Blue;

        public override string ToString() => "#" + Red.ToString("x2") + Green.ToString("x2") + Blue.ToString("x2");
    }
}
