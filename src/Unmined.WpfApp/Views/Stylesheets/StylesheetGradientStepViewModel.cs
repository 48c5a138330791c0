/*
 * Mirrors one gradient step for editing: StepPosition is the step's position truncated to an
 * integer and StepColor is a display string for its color. Step change events rerun Update, and a
 * change of StepPosition is written back to the step through the overridden
 * NotifyOfPropertyChange. ColorResolver should be assigned before Step, since the Step setter
 * resolves the color at once.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetGradientStepViewModel : ViewAware
    {
        ITerrainColorGradientStep _step;
        string _stepColor;
        int _stepPosition;

        public IColorResolver ColorResolver { get; set; }

        public ITerrainColorGradientStep Step
        {
            get { return _step; }
            set
            {
                if (Equals(value, _step)) return;

                if (_step != null)
                    _step.PropertyChanged -= StepOnPropertyChanged;

                _step = value;

                if (_step != null)
                    _step.PropertyChanged += StepOnPropertyChanged;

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
            // Writes back only when the integer differs: a step at 42.7 shows 42 and that refresh
            // leaves 42.7 intact, while the user entering 50 sets Position to 50.0.
            if(propertyName == "StepPosition" && (int) Step.Position != StepPosition)
            {
                Step.Position = (double)this.StepPosition;
            }
        }

        void StepOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Update();
        }

        void Update()
        {
            StepPosition = (int) Step.Position;

            var color = default(Unmined.Common.Graphics.RgbColor);
            // A blank ColorId shows white, an id that does not resolve shows magenta (255, 0,
            // 255), and otherwise the resolved color is shown.
            StepColor = string.IsNullOrWhiteSpace(Step.ColorId)
                ? "#ffffff" 
                : TerrainRenderOptionsGenerator.LookupColor(Step.ColorId, ColorResolver, out color)
                    ? color.ToString()
                    : new Unmined.Common.Graphics.RgbColor(255, 0, 255).ToString();
        }
    }
}
