/*
 * Shows one terrain stylesheet item. Assigning Item derives a display name from its AppliesTo
 * entries, a base color brush, and four preview bitmaps: two color gradient strips and two
 * lightness curve charts. The resolvers turn the item's ids into colors, gradients and curves, so
 * GradientResolver and CurveResolver must be set before Item, while ColorResolver is optional. The
 * rebuild runs inside NotifyOfPropertyChange, which Caliburn's expression-based overload in the
 * setters reaches by property name.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Misc;
using Colors = System.Windows.Media.Colors;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetItemViewModel : Screen
    {
        private Brush _baseColor;
        private WriteableBitmap _depthColorsImage;
        private WriteableBitmap _depthLightnessImage;
        private WriteableBitmap _elevationColorsImage;
        private WriteableBitmap _elevationLightnessImage;
        private ITerrainStylesheetItem _item;

        public Brush BaseColor
        {
            get { return _baseColor; }
            set
            {
                // Setters return early on equal values, so reassigning the same brush raises no
                // change.
                if (Equals(value, _baseColor)) return;
                _baseColor = value;
                NotifyOfPropertyChange(() => BaseColor);
            }
        }

        public IColorResolver ColorResolver { get; set; }
        public ICurveResolver CurveResolver { get; set; }

        public WriteableBitmap DepthColorsImage
        {
            get { return _depthColorsImage; }
            set
            {
                if (Equals(value, _depthColorsImage)) return;
                _depthColorsImage = value;
                NotifyOfPropertyChange(() => DepthColorsImage);
            }
        }

        public WriteableBitmap DepthLightnessImage
        {
            get { return _depthLightnessImage; }
            set
            {
                if (Equals(value, _depthLightnessImage)) return;
                _depthLightnessImage = value;
                NotifyOfPropertyChange(() => DepthLightnessImage);
            }
        }

        public WriteableBitmap ElevationColorsImage
        {
            get { return _elevationColorsImage; }
            set
            {
                if (Equals(value, _elevationColorsImage)) return;
                _elevationColorsImage = value;
                NotifyOfPropertyChange(() => ElevationColorsImage);
            }
        }

        public WriteableBitmap ElevationLightnessImage
        {
            get { return _elevationLightnessImage; }
            set
            {
                if (Equals(value, _elevationLightnessImage)) return;
                _elevationLightnessImage = value;
                NotifyOfPropertyChange(() => ElevationLightnessImage);
            }
        }

        public IGradientResolver GradientResolver { get; set; }

        /// <summary>
        /// Setting Item triggers the full rebuild in NotifyOfPropertyChange, while reassigning the
        /// same item does nothing.
        /// </summary>
        public ITerrainStylesheetItem Item
        {
            get { return _item; }
            set
            {
                if (Equals(value, _item)) return;
                _item = value;
                NotifyOfPropertyChange(() => Item);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "Item")
            {
                DisplayName = string.Join(", ", Item.AppliesTo.ToArray());

                // A blank id clears the brush. Otherwise the id is first parsed as a literal color
                // and then looked up through ColorResolver. If parsing fails and no resolver is
                // set, the previous brush stays.
                if (string.IsNullOrWhiteSpace(Item.BaseColorId))
                {
                    BaseColor = null;
                }
                else
                {
                    var parsedRgbColor = default(Unmined.Common.Graphics.RgbColor);

                    if (ColorParser.TryParse(Item.BaseColorId, out parsedRgbColor))
                        BaseColor = new SolidColorBrush(parsedRgbColor.ToColor());
                    else if (ColorResolver != null)
                        BaseColor = new SolidColorBrush(ColorResolver.Resolve(Item.BaseColorId).ToColor());
                }

                // A null result from a resolver clears the matching image instead of keeping the
                // last item's picture.
                var elevationColors = GradientResolver.Resolve(Item.ElevationColorsId);
                ElevationColorsImage = elevationColors == null ? null : GetGradientBitmap(elevationColors);

                var depthColors = GradientResolver.Resolve(Item.DepthColorsId);
                DepthColorsImage = depthColors == null ? null : GetGradientBitmap(depthColors);

                var elevationLightness = CurveResolver.Resolve(Item.ElevationLightnessAdjustmentsId);
                ElevationLightnessImage = elevationLightness == null ? null : GetCurveBitmap(elevationLightness);

                var depthLightness = CurveResolver.Resolve(Item.DepthLightnessAdjustmentsId);
                DepthLightnessImage = depthLightness == null ? null : GetCurveBitmap(depthLightness);
            }
        }

        /// <summary>
        /// Draws a 256x256 bar chart of the curve mapping with one vertical line per column, from
        /// the zero baseline to the scaled value. Non-negative values are drawn light gray and
        /// negative ones dark gray.
        /// </summary>
        private WriteableBitmap GetCurveBitmap(ITerrainCurve curve)
        {
            var mappings = TerrainRenderOptionsGenerator.GenerateCurveMapping(curve);

            var writeableBitmap = new WriteableBitmap(256, 256, 96, 96, PixelFormats.Pbgra32, null);

            var min = mappings.Min()*255;
            var max = mappings.Max()*255;

            // This is the floor for the scaled range. Curves whose largest scaled magnitude is
            // under 8 are drawn on a ±8 scale, so small adjustments stay small instead of filling
            // the height.
            const double minRange = 8;

            var m = Math.Max(Math.Abs(min), Math.Abs(max));
            if (m < minRange)
                m = minRange;

            // The scale is symmetric around zero when any value is negative and runs from zero
            // upward otherwise, so the baseline sits at mid-height or at the bottom. For example,
            // mappings from -0.1 to 0.05 scale to -25.5 and 12.75, giving m = 25.5, a range of
            // -25.5..25.5 and k = 5. The value 0.05 then maps to byte 191 and the baseline v0 to
            // 127, so the line runs from y 64 to y 128.
            min = min < 0 ? -m : 0;
            max = m;

            var k = 255/(max - min);

            for (var i = 0; i < 256; i++)
            {
                var v = (byte) ((mappings[i]*255 - min)*k);
                var v0 = (byte) ((0 - min)*k);

                // Y is flipped because bitmap rows grow downward.
                writeableBitmap.DrawLine(i, 255 - v, i, 255 - v0, (mappings[i] >= 0) ? Colors.LightGray : Colors.DarkGray);
            }

            return writeableBitmap;
        }

        /// <summary>
        /// Samples the gradient at 256 steps into a 256x1 strip, with one pixel per step.
        /// </summary>
        private WriteableBitmap GetGradientBitmap(ITerrainColorGradient terrainColorGradient)
        {
            var colors = TerrainRenderOptionsGenerator.GenerateGradient(terrainColorGradient, ColorResolver, 256);
            var writeableBitmap = new WriteableBitmap(256, 1, 96, 96, PixelFormats.Pbgra32, null);

            for (var i = 0; i < 256; i++)
            {
                writeableBitmap.SetPixel(i, 0, colors[i].ToBgra32());
            }

            return writeableBitmap;
        }
    }
}
