/*
 * Parses #rrggbb or #rgb hex text into an RgbColor; any other form returns false with a default
 * colour.
 */
using System.Globalization;
using Unmined.Common.Graphics;

namespace Unmined.Core.Stylesheets
{
    public static class ColorParser
    {
        public static bool TryParse(string text, out RgbColor color)
        {
            color = default(RgbColor);
            int value;
            if (text == null || (text.Length != 7 && text.Length != 4) || text[0] != '#'
                || !int.TryParse(text.Substring(1), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }

            color = text.Length == 7
                ? new RgbColor(value >> 16, (value >> 8) & 0xff, value & 0xff)
                : new RgbColor((value >> 8) * 17, ((value >> 4) & 0xf) * 17, (value & 0xf) * 17);
            return true;
        }
    }
}
