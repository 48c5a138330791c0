/*
 * Edits one stylesheet color by keeping a ColorPickerViewModel and an ITerrainColor in two-way
 * sync. It also exposes the color as an RGB string in Color. Assigning TerrainColor or ColorPicker
 * pushes hue, saturation and lightness into the picker. Changes raised by the picker are copied
 * back onto TerrainColor, and changes raised by the color re-run Update. The picker is resolved
 * from the IoC container during OnInitialize, so a TerrainColor set earlier is pushed into it as
 * soon as the picker arrives.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Screens.ColorPicker;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetColorViewModel : Screen
    {
        private ColorPickerViewModel _colorPicker;
        private ITerrainColor _terrainColor;
        /// <summary>
        /// Recomputed by Update from the HSL components and read-only from outside, so views only
        /// ever see the converted value.
        /// </summary>
        public string Color { get; private set; }

        public ColorPickerViewModel ColorPicker
        {
            get { return _colorPicker; }
            set
            {
                if (Equals(value, _colorPicker)) return;
                _colorPicker = value;
                NotifyOfPropertyChange(() => ColorPicker);

                UpdateColorPicker();
            }
        }

        public ITerrainColor TerrainColor
        {
            get { return _terrainColor; }
            set
            {
                if (Equals(value, _terrainColor)) return;
                // Moves the change subscription from the old color to the new one, so only the
                // current color can trigger Update.
                if (_terrainColor != null)
                    ((INotifyPropertyChanged) TerrainColor).PropertyChanged -= TerrainColorOnPropertyChanged;
                _terrainColor = value;
                if (_terrainColor != null)
                    ((INotifyPropertyChanged) TerrainColor).PropertyChanged += TerrainColorOnPropertyChanged;
                NotifyOfPropertyChange(() => TerrainColor);

                Update();
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            ColorPicker = IoC.Get<ColorPickerViewModel>();
            ColorPicker.PropertyChanged += (sender, args) =>
            {
                // Any picker property change copies all three components back; if TerrainColor
                // raises PropertyChanged for these writes, Update runs and pushes the same values
                // into the picker again.
                TerrainColor.Hue = ColorPicker.Hue;
                TerrainColor.Saturation = ColorPicker.Saturation;
                TerrainColor.Lightness = ColorPicker.Lightness;
            };
        }

        private void TerrainColorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            UpdateColorPicker();

            // Saturation and lightness are held as percentages and scaled to fractions here. For
            // example, saturation 50 and lightness 75 become 0.5 and 0.75 before the conversion to
            // RGB.
            Color = new HslColor(TerrainColor.Hue, TerrainColor.Saturation/100d, TerrainColor.Lightness/100d).ToRgb().
                ToString();
            NotifyOfPropertyChange(() => Color);
        }

        private void UpdateColorPicker()
        {
            // Either side may still be missing, because TerrainColor can be set before
            // OnInitialize creates the picker.
            if (TerrainColor == null || ColorPicker == null) return;

            ColorPicker.Hue = TerrainColor.Hue;
            ColorPicker.Saturation = TerrainColor.Saturation;
            ColorPicker.Lightness = TerrainColor.Lightness;
        }
    }
}
