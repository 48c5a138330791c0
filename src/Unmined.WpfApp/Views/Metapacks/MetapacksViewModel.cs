/*
 * Shows metapacks from a file-backed store and opens a MetapackViewModel for the selected entry.
 * While an entry is selected, this screen listens to its property changes. When its Entity
 * changes, the SelectedItem notification is raised again, which builds a new detail screen for the
 * new entity. Clearing the selection deactivates the detail screen. ReloadItems asks the store to
 * refresh.
 */
using System.ComponentModel;
using Caliburn.Micro;
using Unmined.Core.Metapacks;
using Unmined.Core.Persist;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class MetapacksViewModel : Conductor<IScreen>
    {
        #region Private Fields

        private bool _canCreateItem;
        private bool _canDeleteItem;
        /// <summary>
        /// Must be set before ReloadItems is called, since ReloadItems calls Refresh on it without
        /// a null check.
        /// </summary>
        private IFilePersistentStore<IMetapack> _metapackStore;
        private IFilePersistentEntity<IMetapack> _selectedItem;

        #endregion

        #region Public Constructors

        public MetapacksViewModel()
        {
            DisplayName = null;
        }

        #endregion

        #region Public Properties

        public bool CanCreateItem
        {
            get { return _canCreateItem; }
            set
            {
                if (value.Equals(_canCreateItem))
                {
                    return;
                }
                _canCreateItem = value;
                NotifyOfPropertyChange(() => CanCreateItem);
            }
        }

        public bool CanDeleteItem
        {
            get { return _canDeleteItem; }
            set
            {
                if (value.Equals(_canDeleteItem))
                {
                    return;
                }
                _canDeleteItem = value;
                NotifyOfPropertyChange(() => CanDeleteItem);
            }
        }

        public IFilePersistentStore<IMetapack> MetapackStore
        {
            get { return _metapackStore; }
            set
            {
                if (Equals(value, _metapackStore))
                {
                    return;
                }
                _metapackStore = value;
                NotifyOfPropertyChange(() => MetapackStore);
            }
        }

        public IFilePersistentEntity<IMetapack> SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem))
                {
                    return;
                }
                // The old entry is detached before _selectedItem is replaced, while the property
                // still returns it. Without this, every entry ever selected would keep calling
                // back into this screen. Entries must implement INotifyPropertyChanged, or the
                // cast throws.
                if (_selectedItem != null)
                {
                    ((INotifyPropertyChanged)SelectedItem).PropertyChanged -= OnSelectedItemPropertyChanged;
                }
                _selectedItem = value;
                if (_selectedItem != null)
                {
                    ((INotifyPropertyChanged)SelectedItem).PropertyChanged += OnSelectedItemPropertyChanged;
                }
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        #endregion

        #region Public Methods

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            // Each SelectedItem notification asks IoC for a MetapackViewModel and activates it in
            // place of the previous one.
            if (propertyName == "SelectedItem")
            {
                if (SelectedItem == null)
                {
                    ActiveItem = null;
                    return;
                }
                var viewModel = IoC.Get<MetapackViewModel>();
                // Metapack is set before activation, because the child's OnInitialize runs on
                // activation and hands the pack to its tabs.
                viewModel.Metapack = SelectedItem.Entity;
                ActiveItem = viewModel;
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
            MetapackStore.Refresh();
        }

        #endregion

        #region Protected Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only a change of Entity matters. Raising the SelectedItem notification again reruns the
        /// override above, so the detail screen is rebuilt for the new entity.
        /// </summary>
        private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "Entity")
            {
                NotifyOfPropertyChange("SelectedItem");
            }
        }

        #endregion
    }
}
