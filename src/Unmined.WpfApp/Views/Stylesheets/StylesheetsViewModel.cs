/*
 * Lists terrain stylesheets from a file store and shows the selected one as the single active
 * child screen. Each selection change, and each change to the selected entry's Entity, builds a
 * fresh StylesheetViewModel and makes it active. Clearing the selection clears the active screen.
 * Colors for that screen are looked up across every stylesheet currently in the store.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Caliburn.Micro;
using Unmined.Core.Persist;
using Unmined.Core.Stylesheets;

namespace Unmined.WpfApp.Views.Stylesheets
{
    public sealed class StylesheetsViewModel : Conductor<Screen>
    {
        private bool _canCreateItem;
        private bool _canDeleteItem;
        private IFilePersistentEntity<ITerrainStylesheet> _selectedItem;
        private IFilePersistentStore<ITerrainStylesheet> _stylesheetStore;

        public StylesheetsViewModel()
        {
            DisplayName = null;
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

        public bool CanDeleteItem
        {
            get { return _canDeleteItem; }
            set
            {
                if (value.Equals(_canDeleteItem)) return;
                _canDeleteItem = value;
                NotifyOfPropertyChange(() => CanDeleteItem);
            }
        }

        public IFilePersistentEntity<ITerrainStylesheet> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem)) return;
                // The old entry is unhooked before it is replaced, so its later changes no longer
                // rebuild the screen. The entry must implement INotifyPropertyChanged, or the cast
                // throws.
                if (_selectedItem != null) ((INotifyPropertyChanged) SelectedItem).PropertyChanged -= OnSelectedItemPropertyChanged;
                _selectedItem = value;
                if (_selectedItem != null) ((INotifyPropertyChanged) SelectedItem).PropertyChanged += OnSelectedItemPropertyChanged;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public IFilePersistentStore<ITerrainStylesheet> StylesheetStore
        {
            get { return _stylesheetStore; }
            set
            {
                if (Equals(value, _stylesheetStore)) return;
                _stylesheetStore = value;
                NotifyOfPropertyChange(() => StylesheetStore);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "SelectedItem")
            {
                if (SelectedItem == null)
                {
                    ActiveItem = null;
                }
                else
                {
                    var viewModel = IoC.Get<StylesheetViewModel>();

                    // The lambda queries the store on every lookup, so it sees the store's current
                    // items. The first color with a matching id in any stylesheet wins, and an
                    // unknown id yields the default value.
                    viewModel.ColorResolver = new ColorResolver(s => StylesheetStore.Items.SelectMany(entity => entity.Entity.Colors).FirstOrDefault(color => color.Id == s));

                    viewModel.StyleSheet = SelectedItem.Entity;
                    // Assigning ActiveItem lets the conductor swap out the previous stylesheet
                    // screen.
                    ActiveItem = viewModel;
                }
            }
        }

        public void CreateItem()
        {
        }

        public void DeleteItem()
        {
        }

        public void ReloadItems()
        {
            // Only the store is refreshed; the detail screen is rebuilt only if the selected entry
            // then reports an Entity change.
            StylesheetStore.Refresh();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Re-raising SelectedItem reuses the rebuild path in NotifyOfPropertyChange with the
            // same entry.
            if (args.PropertyName == "Entity")
            {
                NotifyOfPropertyChange("SelectedItem");
            }
        }
    }
}
