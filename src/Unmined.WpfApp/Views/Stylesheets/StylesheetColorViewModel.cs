/*
 * Edits one stylesheet terrain color through a color picker and shows it as an RGB string. Changes
 * flow both ways: picker property changes are copied into TerrainColor, and TerrainColor change
 * events run Update, which pushes the values back into the picker and recomputes Color.
 * TerrainColor keeps saturation and lightness on a 0–100 scale, while the HSL conversion takes
 * fractions.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Caliburn.Micro;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Views.ColorPicker;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetColorViewModel : Screen
    {
        ColorPickerViewModel _colorPicker;
        ITerrainColor _terrainColor;

        public string Color { get; private set; }

        public ColorPickerViewModel ColorPicker
        {
            get { return _colorPicker; }
            set
            {
                if (Equals(value, _colorPicker)) return;
                _colorPicker = value;
                NotifyOfPropertyChange(() => ColorPicker);
                // A picker assigned after the terrain color is loaded with that color's current
                // values right away.
                UpdateColorPicker();
            }
        }

        public ITerrainColor TerrainColor
        {
            get { return _terrainColor; }
            set
            {
                if (Equals(value, _terrainColor)) return;
                
                // Unsubscribe from the old color so later edits to it no longer update this view
                // model.
                if (_terrainColor != null)
                    TerrainColor.PropertyChanged -= TerrainColorOnPropertyChanged;

                _terrainColor = value;

                if (_terrainColor != null)
                    TerrainColor.PropertyChanged += TerrainColorOnPropertyChanged;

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
                TerrainColor.Hue = ColorPicker.Hue;
                TerrainColor.Saturation = ColorPicker.Saturation;
                TerrainColor.Lightness = ColorPicker.Lightness;
            };
        }

        void TerrainColorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        void Update()
        {
            UpdateColorPicker();
            // Scales percentages to fractions: hue 120, saturation 50, lightness 25 becomes
            // HslColor(120, 0.5, 0.25) before conversion.
            Color = HslColorConverter.ToRgb(new HslColor(TerrainColor.Hue, TerrainColor.Saturation/100d, TerrainColor.Lightness/100d)).ToString();
            NotifyOfPropertyChange(() => Color);
        }

        void UpdateColorPicker()
        {
            // Either side may still be unset, because the TerrainColor and ColorPicker setters
            // both call this, whichever is assigned first.
            if (TerrainColor == null || ColorPicker == null)
                return;

            ColorPicker.Hue = TerrainColor.Hue;
            ColorPicker.Saturation = TerrainColor.Saturation;
            ColorPicker.Lightness = TerrainColor.Lightness;
        }
    }
}
