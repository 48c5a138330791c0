/*
 * Shows one terrain stylesheet item with a display name built from the names it applies to, a base
 * colour swatch, and four previews of its elevation and depth gradients and lightness curves.
 * Everything is recomputed in the NotifyOfPropertyChange override when Item changes. The three
 * resolvers must therefore be set before Item is assigned; only ColorResolver is allowed to be
 * null.
 */
using System;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Misc;

namespace Unmined.WpfApp.Screens.Stylesheets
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

        /// <summary>
        /// Caliburn's lambda overload in the Item setter arrives here with the name "Item", so each
        /// assignment of a different Item rebuilds the name, swatch and images. Changes to the
        /// derived properties set below pass through here too and are ignored.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            RgbColor rgbColor;
            if (propertyName == "Item")
            {
                DisplayName = string.Join(", ", Item.AppliesTo.ToArray());
                // The checks run in order: a blank id clears the swatch, then a literal colour is
                // tried, then a lookup by id. If the id is not literal and ColorResolver is null,
                // BaseColor keeps its previous brush.
                if (string.IsNullOrWhiteSpace(Item.BaseColorId))
                {
                    // base color not specified.
                    BaseColor = null;
                }
                else if (ColorParser.TryParse(Item.BaseColorId, out rgbColor))
                {
                    // base color is literal
                    BaseColor = new SolidColorBrush(rgbColor.ToColor());
                }
                else if (ColorResolver != null)
                {
                    // see if it can be gotten via the stylesheet
                    BaseColor = new SolidColorBrush(ColorResolver.Resolve(Item.BaseColorId).ToColor());
                }

                // A null gradient or curve from a resolver clears the matching image.
                var elevationGradient = GradientResolver.Resolve(Item.ElevationColorsId);
                ElevationColorsImage = elevationGradient == null ? null : GetGradientBitmap(elevationGradient);

                var depthGradient = GradientResolver.Resolve(Item.DepthColorsId);
                DepthColorsImage = depthGradient == null ? null : GetGradientBitmap(depthGradient);

                var elevationCurve = CurveResolver.Resolve(Item.ElevationLightnessAdjustmentsId);
                ElevationLightnessImage = elevationCurve == null ? null : GetCurveBitmap(elevationCurve);

                var depthCurve = CurveResolver.Resolve(Item.DepthLightnessAdjustmentsId);
                DepthLightnessImage = depthCurve == null ? null : GetCurveBitmap(depthCurve);
            }
        }

        private WriteableBitmap GetCurveBitmap(ITerrainCurve curve)
        {
            // The mapping is read at indices 0 to 255, one value per column, and each value is
            // scaled by 255 into pixel units.
            var curveMapping = TerrainRenderOptionsGenerator.GenerateCurveMapping(curve);
            var bitmap = new WriteableBitmap(256, 256, 96, 96, PixelFormats.Pbgra32, null);
            var min = curveMapping.Min()*255;
            var max = curveMapping.Max()*255;
            // The vertical range is symmetric around zero and at least 8 units tall, so a nearly
            // flat curve is not stretched to full height.
            var extent = Math.Max(Math.Abs(min), Math.Abs(max));
            if (extent < 8)
            {
                extent = 8;
            }
            // Any negative value puts zero in the middle; otherwise zero is the bottom row. For
            // example, values from -0.1 to 0.2 give min -25.5 and max 51, so the range becomes -51
            // to 51, s becomes 2.5, zero maps to 127 and 0.2 maps to 255.
            min = min < 0 ? -extent : 0;
            max = extent;
            var s = 255/(max - min);
            for (var i = 0; i < 256; i++)
            {
                // j is the value's height and k the zero line's height, both counted from the
                // bottom, hence 255 minus each. Each column is a bar from zero to the value: light
                // grey when the value is not negative, dark grey when it is.
                var j = (byte) ( (curveMapping[i]*255 - min)*s);
                var k = (byte)((0 - min) * s);
                bitmap.DrawLine(i, 255 - j, i, 255 - k, curveMapping[i] >= 0 ? Colors.LightGray : Colors.DarkGray);
            }
            return bitmap;
        }

        private WriteableBitmap GetGradientBitmap(ITerrainColorGradient terrainColorGradient)
        {
            // Samples the gradient the same way as the gradient editor's preview.
            var colors = TerrainRenderOptionsGenerator.GenerateGradient(terrainColorGradient, ColorResolver, 256);
            var gradientImage = new WriteableBitmap(256, 1, 96, 96, PixelFormats.Pbgra32, null);
            for (var i = 0; i < 256; i++)
            {
                gradientImage.SetPixel(i, 0, colors[i].ToBgra32());
            }
            return gradientImage;
        }
    }
}
