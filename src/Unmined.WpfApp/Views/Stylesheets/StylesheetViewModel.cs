/*
 * Edits one terrain stylesheet through four child screens for colors, gradients, items and curves.
 * The display name follows StyleSheet. On initialization, each child is taken from IoC, given the
 * same stylesheet and tied to this screen's lifecycle with ConductWith, so it activates,
 * deactivates and closes with this screen. StyleSheet and ColorResolver must be set before the
 * screen initializes, and only the gradients child receives the resolver. If there is no
 * stylesheet at that point, the children are not created and their properties stay null.
 */
using System;
using BizKit.Data;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Screens.Stylesheets;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetViewModel : Screen
    {
        private StylesheetColorsViewModel _colors;
        private StylesheetCurvesViewModel _curves;
        private StylesheetGradientsViewModel _gradients;
        private StylesheetItemsViewModel _items;
        private ITerrainStylesheet _styleSheet;

        /// <summary>
        /// This color lookup is passed to the gradients child at initialization; changing it
        /// afterwards does not reach that child.
        /// </summary>
        public IColorResolver ColorResolver { get; set; }

        public StylesheetColorsViewModel Colors
        {
            get { return _colors; }
            set
            {
                if (Equals(value, _colors)) return;
                _colors = value;
                NotifyOfPropertyChange(() => Colors);
            }
        }

        public StylesheetCurvesViewModel Curves
        {
            get { return _curves; }
            set
            {
                if (Equals(value, _curves)) return;
                _curves = value;
                NotifyOfPropertyChange(() => Curves);
            }
        }

        public StylesheetGradientsViewModel Gradients
        {
            get { return _gradients; }
            set
            {
                if (Equals(value, _gradients)) return;
                _gradients = value;
                NotifyOfPropertyChange(() => Gradients);
            }
        }

        public StylesheetItemsViewModel Items
        {
            get { return _items; }
            set
            {
                if (Equals(value, _items)) return;
                _items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public ITerrainStylesheet StyleSheet
        {
            get { return _styleSheet; }
            set
            {
                if (Equals(value, _styleSheet)) return;
                _styleSheet = value;
                NotifyOfPropertyChange(() => StyleSheet);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "StyleSheet")
            {
                // A null stylesheet gives an empty title rather than null.
                DisplayName = StyleSheet == null ? String.Empty : StyleSheet.DisplayName;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Initialization runs once, so a stylesheet assigned afterwards does not create the
            // children.
            if (StyleSheet == null)
                return;

            // Each child is configured before ConductWith, so it already holds the stylesheet when
            // the parent activates it.
            Colors = IoC.Get<StylesheetColorsViewModel>();
            Colors.Stylesheet = StyleSheet;
            Colors.ConductWith(this);

            Gradients = IoC.Get<StylesheetGradientsViewModel>();
            Gradients.ColorResolver = ColorResolver;
            Gradients.Stylesheet = StyleSheet;
            Gradients.ConductWith(this);

            Items = IoC.Get<StylesheetItemsViewModel>();
            Items.Stylesheet = StyleSheet;
            Items.ConductWith(this);

            Curves = IoC.Get<StylesheetCurvesViewModel>();
            Curves.Stylesheet = StyleSheet;
            Curves.ConductWith(this);
        }
    }
}
