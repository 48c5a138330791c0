/*
 * Turns an HSL colour into an RGB one. HslColor is an immutable value, and its ToRgb hands itself
 * to HslColorConverter. The converter computes chroma, picks one of six 60-degree hue sectors and
 * then lifts all three channels by a lightness offset.
 */
using System;

namespace Unmined.Common.Graphics
{
    // Hue in degrees (0-360), saturation and lightness 0-1.
    public struct HslColor
    {
        public HslColor(double hue, double saturation, double lightness)
        {
            Hue = hue;
            Saturation = saturation;
            Lightness = lightness;
        }

        public double Hue { get; }
        public double Saturation { get; }
        public double Lightness { get; }

        public RgbColor ToRgb()
        {
            return HslColorConverter.ToRgb(this);
        }
    }

    public static class HslColorConverter
    {
        public static RgbColor ToRgb(HslColor color)
        {
            var chroma = (1 - Math.Abs(2 * color.Lightness - 1)) * color.Saturation;
            // The double modulo folds any hue, negative or above 360, into 0..360 before dividing,
            // so -30 becomes 330 and sector 5.5, which the switch sends to default.
            var sector = (color.Hue % 360 + 360) % 360 / 60;
            var x = chroma * (1 - Math.Abs(sector % 2 - 1));
            double r = 0, g = 0, b = 0;
            switch ((int)sector)
            {
                case 0: r = chroma; g = x; break;
                case 1: r = x; g = chroma; break;
                case 2: g = chroma; b = x; break;
                case 3: g = x; b = chroma; break;
                case 4: r = x; b = chroma; break;
                default: r = chroma; b = x; break;
            }
            // Trace for hue 120, saturation 1, lightness 0.5: chroma 1, sector 2, x 0, so g is 1,
            // m is 0 and the result is (0, 255, 0).
            var m = color.Lightness - chroma / 2;
            return new RgbColor(ToByte(r + m), ToByte(g + m), ToByte(b + m));
        }

        private static int ToByte(double value)
        {
            return (int)Math.Round(value * 255);
        }
    }
}
