/*
 * Presents a stylesheet's gradients as a list of StylesheetGradientViewModel editors, rebuilt
 * whenever a different Stylesheet is assigned. The rebuild happens in the NotifyOfPropertyChange
 * override, so it follows the Stylesheet setter's notification. Each editor receives the current
 * ColorResolver and its gradient, and is tied to this screen's lifecycle. ColorResolver has to be
 * set before Stylesheet, since editors copy the resolver only when they are built. Editor and
 * SelectedItem are plain notifying properties for the view to bind.
 */
using System.ComponentModel;
using System.Linq;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetGradientsViewModel : Screen
    {
        private bool _canCopyItems;
        private bool _canCreateItem;
        private bool _canDeleteItems;
        private bool _canPasteItems;
        private Screen _editor;
        private IObservableCollection<StylesheetGradientViewModel> _gradients;
        private StylesheetGradientViewModel _selectedItem;
        private ITerrainStylesheet _stylesheet;

        public bool CanCopyItems
        {
            get { return _canCopyItems; }
            set
            {
                if (value.Equals(_canCopyItems)) return;
                _canCopyItems = value;
                NotifyOfPropertyChange(() => CanCopyItems);
            }
        }

        public bool CanCreateItem
        {
            get { return _canCreateItem; }
            set
            {
                if (value.Equals(_canCreateItem)) return;
                _canCreateItem = value;
                NotifyOfPropertyChange(() => CanCreateItem);
            }
        }

        public bool CanDeleteItems
        {
            get { return _canDeleteItems; }
            set
            {
                if (value.Equals(_canDeleteItems)) return;
                _canDeleteItems = value;
                NotifyOfPropertyChange(() => CanDeleteItems);
            }
        }

        public bool CanPasteItems
        {
            get { return _canPasteItems; }
            set
            {
                if (value.Equals(_canPasteItems)) return;
                _canPasteItems = value;
                NotifyOfPropertyChange(() => CanPasteItems);
            }
        }

        /// <summary>
        /// Copied into each gradient editor at rebuild time, so changing it later leaves existing
        /// editors on the old resolver.
        /// </summary>
        public IColorResolver ColorResolver { get; set; }

        public Screen Editor
        {
            get { return _editor; }
            set
            {
                if (Equals(value, _editor)) return;
                _editor = value;
                NotifyOfPropertyChange(() => Editor);
            }
        }

        /// <summary>
        /// Replaced as a whole on each rebuild rather than cleared, so bindings receive a new
        /// collection instance.
        /// </summary>
        public IObservableCollection<StylesheetGradientViewModel> Gradients
        {
            get { return _gradients; }
            set
            {
                if (Equals(value, _gradients)) return;
                _gradients = value;
                NotifyOfPropertyChange(() => Gradients);
            }
        }

        public StylesheetGradientViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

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

            switch (propertyName)
            {
                case "Stylesheet":
                    // Setting Gradients passes back through this override, where no case matches,
                    // so the rebuild does not recurse.
                    Gradients = new BindableCollection<StylesheetGradientViewModel>();
                    // Editors are created in ascending gradient Id order, whatever order
                    // Stylesheet.Gradients holds them in.
                    Gradients.AddRange(Stylesheet.Gradients.OrderBy(gradient => gradient.Id).Select(gradient =>
                    {
                        var editor = IoC.Get<StylesheetGradientViewModel>();
                        // The resolver is assigned before TerrainGradient so it is already in
                        // place when the editor receives its gradient.
                        editor.ColorResolver = ColorResolver;
                        editor.TerrainGradient = gradient;
                        // ConductWith makes the editor activate and deactivate along with this
                        // screen without adding it to a conductor's items.
                        editor.ConductWith(this);
                        return editor;
                    }));
                    break;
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

        public void PasteItems()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Caption used when this screen is shown by a conductor or its view.
            DisplayName = "Gradients";
        }
    }
}
