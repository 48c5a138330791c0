/*
 * Holds three integer colour components as bindable properties on a Caliburn.Micro Screen; each
 * setter stores the value and raises a property-changed notification so bound views refresh. No
 * range is enforced, so any int, negative included, is accepted as-is.
 */
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.ColorPicker
{
    public class ColorPickerViewModel : Screen
    {
        #region (public) Auto properties

        #region Hue

        private int _hue;

        public int Hue
        {
            get
            {
                return _hue;
            }
            set
            {
                // The equality guard returns early when the value is unchanged, so reassigning the
                // same number raises no event and causes no redundant view update.
                if (value.Equals(_hue)) return;
                _hue = value;
                NotifyOfPropertyChange(() => Hue);
            }
        }

        #endregion

        #region Lightness

        private int _lightness;

        public int Lightness
        {
            get
            {
                return _lightness;
            }
            set
            {
                if (value.Equals(_lightness)) return;
                _lightness = value;
                NotifyOfPropertyChange(() => Lightness);
            }
        }

        #endregion

        #region Saturation

        private int _saturation;

        public int Saturation
        {
            get
            {
                return _saturation;
            }
            set
            {
                if (value.Equals(_saturation)) return;
                _saturation = value;
                NotifyOfPropertyChange(() => Saturation);
            }
        }

        #endregion

        #endregion
    }
}
