/*
 * Holds a color as hue, saturation and lightness integers for binding in a Caliburn.Micro screen.
 * Each setter returns early when the value is unchanged and otherwise raises a property-changed
 * notification, so bound views update only on real changes. No range is enforced on any of the
 * three values.
 */
using Caliburn.Micro;
using System;

namespace Unmined.WpfApp.Screens.ColorPicker
{
    public class ColorPickerViewModel : Screen
    {
        private int _hue;
        private int _lightness;
        private int _saturation;

        public int Hue
        {
            get => _hue;
            set
            {
                if (value.Equals(_hue)) return;
                _hue = value;
                NotifyOfPropertyChange(() => Hue);
            }
        }

        public int Lightness
        {
            get => _lightness;
            set
            {
                if (value.Equals(_lightness)) return;
                _lightness = value;
                NotifyOfPropertyChange(() => Lightness);
            }
        }

        public int Saturation
        {
            get => _saturation;
            set
            {
                if (value.Equals(_saturation)) return;
                _saturation = value;
                NotifyOfPropertyChange(() => Saturation);
            }
        }
    }
}
