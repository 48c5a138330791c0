/*
 * Lists a stylesheet's items under the title "Styles" and supplies colour, gradient and curve
 * resolvers built over the current stylesheet.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Screens.Common;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetItemsViewModel : ItemsViewModel<ITerrainStylesheetItem>
    {
        ITerrainStylesheet _stylesheet;

        public IColorResolver ColorResolver { get; set; }

        public ICurveResolver CurveResolver { get; set; }

        public IGradientResolver GradientResolver { get; set; }

        public ITerrainStylesheet Stylesheet
        {
            get { return _stylesheet; }
            set
            {
                if (Equals(value, _stylesheet)) return;
                _stylesheet = value;
                NotifyOfPropertyChange(() => Stylesheet);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "Stylesheet")
            {
                // Each resolver reads Stylesheet when it is called and returns the first entry
                // whose Id matches, or null if none does. Assigning a different Stylesheet
                // replaces all three resolvers, including any that were assigned directly.
                ColorResolver = new ColorResolver(s => Stylesheet.Colors.FirstOrDefault(color => color.Id == s));
                GradientResolver = new GradientResolver(s => Stylesheet.Gradients.FirstOrDefault(gradient => gradient.Id == s));
                CurveResolver = new CurveResolver(s => Stylesheet.Curves.FirstOrDefault(curve => curve.Id == s));
            }
        }

        public void CopyItems()
        {
        }

        public void CreateItem()
        {
        }

        public void DeleteItems()
        {
        }

        public void MoveItemsDown()
        {
        }

        public void MoveItemsUp()
        {
        }

        public void PasteItems()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            DisplayName = "Styles";
        }
    }
}
