/*
 * Adapts one ITerrainColorGradientStep for display, exposing its position as a whole number and
 * its color as a string resolved through ColorResolver. Changes on the step re-run Update. An
 * edited StepPosition is written back to the step from the NotifyOfPropertyChange override.
 * ColorResolver is read inside Update, which the Step setter calls, so the resolver needs to be
 * assigned before Step.
 */
using System.ComponentModel;
using System.Windows.Controls;
using Caliburn.Micro;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetGradientStepViewModel : ViewAware
    {
        private ITerrainColorGradientStep _step;
        private string _stepColor;
        private int _stepPosition;

        public IColorResolver ColorResolver { get; set; }

        public ITerrainColorGradientStep Step
        {
            get { return _step; }
            set
            {
                if (Equals(value, _step)) return;
                if (_step != null) ((INotifyPropertyChanged) _step).PropertyChanged -= StepOnPropertyChanged;
                _step = value;
                if (_step != null) ((INotifyPropertyChanged) _step).PropertyChanged += StepOnPropertyChanged;
                NotifyOfPropertyChange(() => Step);

                Update();
            }
        }

        public string StepColor
        {
            get { return _stepColor; }
            set
            {
                if (value == _stepColor) return;
                _stepColor = value;
                NotifyOfPropertyChange(() => StepColor);
            }
        }

        public int StepPosition
        {
            get { return _stepPosition; }
            set
            {
                if (value == _stepPosition) return;
                _stepPosition = value;
                NotifyOfPropertyChange(() => StepPosition);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            switch (propertyName)
            {
                case "StepPosition":
                    // The cast truncates, so a step at 12.7 shows as 12, and this check keeps that
                    // unedited value from overwriting 12.7. When a new position is written, the
                    // step raises its event and Update copies the position back. The StepPosition
                    // setter then sees an unchanged value, which ends the round trip.
                    if ((int) Step.Position != StepPosition)
                        Step.Position = StepPosition;
                    break;
            }
        }

        private void StepOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        private void Update()
        {
            StepPosition = (int) Step.Position;

            RgbColor color;

            // A blank ColorId yields white, a color found by the lookup yields its RGB string, and
            // an unknown id yields magenta.
            StepColor = string.IsNullOrWhiteSpace(Step.ColorId)
                ? "#ffffff"
                : TerrainRenderOptionsGenerator.LookupColor(Step.ColorId, ColorResolver, out color)
                    ? color.ToString()
                    : new RgbColor(255, 0, 255).ToString(); // Magenta is conspicuous
        }
    }
}
