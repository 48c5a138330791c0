/*
 * Extension methods that move values between WPF geometry and colours and the map's block, chunk
 * and region types. Fractional WPF values are rounded out to whole blocks, and whole-block values
 * widen to doubles, with Z becoming WPF's Y.
 */
using System;
using System.Windows;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using Unmined.Minecraft.Geometry;
using MediaColor=System.Windows.Media.Color;

namespace Unmined.WpfApp.Misc
{
    public static class Conversions
    {
        /// <summary>
        /// Flooring keeps negative values in the block that contains them: (-0.5, 2.7) gives (-1,
        /// 2), where a plain int cast would give 0 for X.
        /// </summary>
        public static BlockPoint ToBlockPoint(this Point point)
        {
            return new BlockPoint((int) Math.Floor(point.X), (int) Math.Floor(point.Y));
        }

        /// <summary>
        /// Near edges are floored and far edges ceilinged, so every block the rect touches even
        /// partly is covered: Left 1.5 and Right 3.2 give left 1 and width 4 - 1 = 3.
        /// </summary>
        public static BlockRect ToBlockRect(this Rect rect)
        {
            return new BlockRect(
                (int) Math.Floor(rect.Left), 
                (int) Math.Floor(rect.Top), 
                (int) (Math.Ceiling(rect.Right) - Math.Floor(rect.Left)), 
                (int) (Math.Ceiling(rect.Bottom) - Math.Floor(rect.Top)));
        }

        public static MediaColor ToColor(this RgbColor rgbColor)
        {
            return MediaColor.FromRgb((byte) rgbColor.Red, (byte) rgbColor.Green, (byte) rgbColor.Blue);
        }

        /// <summary>
        /// Saturation and lightness are divided by 100 into fractions while hue passes through
        /// unchanged; a null colour yields fully transparent black instead of failing.
        /// </summary>
        public static MediaColor ToColor(this ITerrainColor terrainColor)
        {
            return terrainColor != null 
                ? HslColorConverter.ToRgb(new HslColor(terrainColor.Hue, terrainColor.Saturation / 100d, terrainColor.Lightness / 100d)).ToColor() 
                : MediaColor.FromArgb(0, 0, 0, 0);
        }

        public static Point ToPoint(this BlockPoint point)
        {
            return new Point(point.X, point.Z);
        }

        public static Point ToPoint(this ChunkPoint point)
        {
            return new Point(point.X, point.Z);
        }

        public static Point ToPoint(this RegionPoint point)
        {
            return new Point(point.X, point.Z);
        }

        public static Rect ToRect(this BlockRect rect)
        {
            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static Rect ToRect(this ChunkRect rect)
        {
            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static Rect ToRect(this RegionRect rect)
        {
            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }
    }
}
