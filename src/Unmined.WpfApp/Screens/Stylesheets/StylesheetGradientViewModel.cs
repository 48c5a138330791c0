/*
 * Edits the step list of one terrain colour gradient and keeps a 256-pixel preview strip of it.
 * Steps holds one row per gradient step plus a trailing blank row bound to NewStep. The first
 * property change on that blank step moves it into the gradient, and a fresh blank step takes its
 * place. Set ColorResolver before TerrainGradient, because it is copied into each row when the
 * rows are built. Factory must be supplied before initialization, which creates the first blank
 * step and draws the first preview.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Common.Graphics;
using Unmined.Core.Stylesheets;
using BizKit.Data.Model;
using Unmined.WpfApp.Screens.Common;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetGradientViewModel : Screen
    {
        private WriteableBitmap _gradientImage;
        /// <summary>
        /// Blank placeholder step shown as the last row; it is not in TerrainGradient.Steps until
        /// one of its properties changes.
        /// </summary>
        private ITerrainColorGradientStep _newStep;
        private IObservableCollection<StylesheetGradientStepViewModel> _steps;
        private ITerrainColorGradient _terrainGradient;

        public IColorResolver ColorResolver { get; set; }

        [System.ComponentModel.Composition.Import]
        public IFactory Factory { get; set; }

        public WriteableBitmap GradientImage
        {
            get { return _gradientImage; }
            set
            {
                if (Equals(value, _gradientImage)) return;
                _gradientImage = value;
                NotifyOfPropertyChange(() => GradientImage);
            }
        }

        public ITerrainColorGradientStep NewStep
        {
            get { return _newStep; }
            private set
            {
                if (Equals(value, _newStep)) return;
                // Only the current placeholder is listened to, so editing a step that has already
                // moved into the gradient does not add it again.
                if (_newStep != null)
                {
                    _newStep.PropertyChanged -= NewStepOnPropertyChanged;
                }
                _newStep = value;
                if (_newStep != null)
                {
                    _newStep.PropertyChanged += NewStepOnPropertyChanged;
                }
                NotifyOfPropertyChange(() => NewStep);
            }
        }

        public IObservableCollection<StylesheetGradientStepViewModel> Steps
        {
            get { return _steps; }
            set
            {
                if (Equals(value, _steps)) return;
                _steps = value;
                NotifyOfPropertyChange(() => Steps);
            }
        }

        public ITerrainColorGradient TerrainGradient
        {
            get { return _terrainGradient; }
            set
            {
                if (Equals(value, _terrainGradient)) return;
                if (_terrainGradient != null)
                {
                    TerrainGradient.PropertyChanged -= TerrainGradientOnPropertyChanged;
                }
                _terrainGradient = value;
                if (_terrainGradient != null)
                {
                    TerrainGradient.PropertyChanged += TerrainGradientOnPropertyChanged;
                }
                NotifyOfPropertyChange(() => TerrainGradient);
                // Rows are rebuilt from the new gradient without the placeholder row; Update
                // appends that row, either here once initialized or later from OnInitialize.
                Steps = TerrainGradient == null
                    ? null
                    : new BindableCollection<StylesheetGradientStepViewModel>(
                        TerrainGradient.Steps.Select(step =>
                        {
                            var model = IoC.Get<StylesheetGradientStepViewModel>();
                            model.ColorResolver = ColorResolver;
                            model.Step = step;
                            return model;
                        }));
                if (IsInitialized)
                {
                    Update();
                }
            }
        }

        public void RemoveStep(StylesheetGradientStepViewModel step)
        {
            // The placeholder is not in the gradient, so its row cannot be removed; any other row
            // and its step leave both lists together, keeping them matched.
            if (step.Step == NewStep)
            {
                return;
            }
            Steps.Remove(step);
            TerrainGradient.Steps.Remove(step.Step);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            NewStep = Factory.Create<ITerrainColorGradientStep>();
            Update();
        }

        private void NewStepOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The edited step is captured before NewStep is replaced, and the replacement also
            // detaches this handler from it. Its row stays in Steps and now stands for a real
            // step, so Update appends a new row for the fresh placeholder.
            var step = NewStep;
            NewStep = Factory.Create<ITerrainColorGradientStep>();
            TerrainGradient.Steps.Add(step);
            Update();
        }

        private void TerrainGradientOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Nothing is drawn before initialization, since OnInitialize draws the preview once.
            if (!IsInitialized)
            {
                return;
            }
            Update();
        }

        private void Update()
        {
            // Colour i of the 256 samples becomes pixel i of a 256 by 1 strip.
            var colors = TerrainRenderOptionsGenerator.GenerateGradient(TerrainGradient, ColorResolver, 256);
            var gradientImage = new WriteableBitmap(256, 1, 96, 96, PixelFormats.Pbgra32, null);
            for (var i = 0; i < 256; i++)
            {
                gradientImage.SetPixel(i, 0, colors[i].ToBgra32());
            }
            GradientImage = gradientImage;
            // The placeholder row is added only when no row already holds NewStep, so repeated
            // updates never duplicate it.
            if (Steps != null && Steps.All(model => model.Step != NewStep))
            {
                var model = IoC.Get<StylesheetGradientStepViewModel>();
                model.ColorResolver = ColorResolver;
                model.Step = NewStep;
                Steps.Add(model);
            }
        }
    }
}
