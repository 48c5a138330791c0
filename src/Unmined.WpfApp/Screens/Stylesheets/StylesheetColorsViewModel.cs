/*
 * Lists the colors of a terrain stylesheet through a sorted collection view and creates one
 * StylesheetColorViewModel per color on demand. As an all-active conductor it activates each
 * editor it creates, which runs that editor's OnInitialize and gives it its color picker.
 * Stylesheet must be assigned before initialization, because OnInitialize builds the Colors view
 * from Stylesheet.Colors. The Can* flags raise change notifications only when their value actually
 * changes, so bound command states refresh without redundant events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Caliburn.Micro;
using System.Linq;
using System.Windows.Data;
using BizKit.Wpf.AppFramework.Converters;
using Unmined.Core.Stylesheets;
using Unmined.WpfApp.Screens.ColorPicker;

namespace Unmined.WpfApp.Screens.Stylesheets
{
    public class StylesheetColorsViewModel : Conductor<Screen>.Collection.AllActive
    {
        private bool _canCopyItems;
        private bool _canCreateItem;
        private bool _canDeleteItems;
        private bool _canPasteItems;
        private ITerrainColor _selectedItem;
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
        /// Built in OnInitialize; it turns an ITerrainColor into the editor the view shows for that
        /// color.
        /// </summary>
        public IViewmodelResolver ColorViewmodelResolver { get; set; }
        /// <summary>
        /// Default view over Stylesheet.Colors, so removals from that collection show up here
        /// without rebuilding the view.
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
            // With no selection collection nothing is removed. Otherwise every selected entry must
            // be an ITerrainColor, or the cast throws.
            if (SelectedItems == null) return;
            foreach (var terrainColor in SelectedItems.Cast<ITerrainColor>()) Stylesheet.Colors.Remove(terrainColor);
        }

        public void PasteItems()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // TerrainColor is assigned before ActivateItem, so the editor's initialization, run
            // through activation, can sync its new picker with that color.
            ColorViewmodelResolver = new ViewmodelResolver<ITerrainColor, StylesheetColorViewModel>(color =>
            {
                var colorViewModel = IoC.Get<StylesheetColorViewModel>();
                colorViewModel.TerrainColor = color;
                ActivateItem(colorViewModel);
                return colorViewModel;
            });

            // GetDefaultView returns the view WPF shares for this collection, so the Id sort
            // applies to every default-view binding of Stylesheet.Colors.
            Colors = CollectionViewSource.GetDefaultView(Stylesheet.Colors);
            Colors.SortDescriptions.Add(new SortDescription("Id", ListSortDirection.Ascending));

            // Caption used when this screen is shown by a conductor or its view.
            DisplayName = "Colors";
        }
    }
}
