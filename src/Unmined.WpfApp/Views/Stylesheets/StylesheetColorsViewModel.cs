/*
 * Lists a stylesheet's terrain colors, sorted by Id, and creates an editor view model for each
 * color shown. The conductor keeps all items active, so every editor made by
 * ColorViewmodelResolver stays active alongside the others. Stylesheet must be set before
 * initialization, since OnInitialize builds the Colors view from Stylesheet.Colors. The Can-
 * properties follow the Caliburn.Micro convention of guarding the action method of the same name
 * and raise a change notice only when their value changes.
 */
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Caliburn.Micro;
using Unmined.Core.Stylesheets;
using BizKit.Wpf.AppFramework.Converters;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public class StylesheetColorsViewModel : Conductor<Screen>.Collection.AllActive
    {
        bool _canCopyItems;
        bool _canCreateItem;
        bool _canDeleteItems;
        bool _canPasteItems;
        ITerrainColor _selectedItem;
        ITerrainStylesheet _stylesheet;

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
        /// Factory the view uses to map each ITerrainColor to its editor view model; it is created
        /// in OnInitialize.
        /// </summary>
        public IViewmodelResolver ColorViewmodelResolver { get; set; }

        /// <summary>
        /// Default collection view over Stylesheet.Colors, so the sort applied here is shared by
        /// any other control bound to that collection through its default view.
        /// </summary>
        public ICollectionView Colors { get; set; }

        public string SearchText { get; set; }

        public ITerrainColor SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public IEnumerable SelectedItems { get; set; }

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

        public void CopyItems()
        {
        }

        public void CreateItem()
        {
        }

        public void DeleteItems()
        {
            // No selection means nothing to delete; each selected item is cast to ITerrainColor,
            // so the selection must hold only terrain colors.
            if (SelectedItems == null) return;
            foreach (var item in SelectedItems.Cast<ITerrainColor>())
            {
                Stylesheet.Colors.Remove(item);
            }
        }

        public void PasteItems()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Each resolved color gets a new editor from the container, bound to that color and
            // activated in this conductor.
            ColorViewmodelResolver = new ViewmodelResolver<ITerrainColor, StylesheetColorViewModel>(color =>
            {
                var vm = IoC.Get<StylesheetColorViewModel>();
                vm.TerrainColor = color;
                ActivateItem(vm);
                return vm;
            });
            Colors = CollectionViewSource.GetDefaultView(Stylesheet.Colors);
            // The sort key is the property named Id, matched by name at runtime.
            Colors.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));
            DisplayName = "Colors";
        }
    }
}
