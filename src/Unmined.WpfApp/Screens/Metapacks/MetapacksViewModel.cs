/*
 * Shows the metapack selected from a file-backed store in a child MetapackViewModel. Each
 * selection, and each change to the selected wrapper's Entity property, builds a new
 * MetapackViewModel for the current entity and makes it the active item. Clearing the selection
 * clears the active item. The SelectedItem setter moves the PropertyChanged subscription from the
 * old wrapper to the new one.
 */
using System;
using System.ComponentModel;
using Caliburn.Micro;
using Unmined.Core.Metapacks;
using Unmined.Core.Persist;

namespace Unmined.WpfApp.Screens.Metapacks
{
	public sealed class MetapacksViewModel : Conductor<IScreen>
	{
		private bool _canCreateItem;
		private bool _canDeleteItem;
		private IFilePersistentStore<IMetapack> _metapackStore;
		private IFilePersistentEntity<IMetapack> _selectedItem;


		public MetapacksViewModel()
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

		public IFilePersistentStore<IMetapack> MetapackStore
		{
			get { return _metapackStore; }
			set
			{
				if (Equals(value, _metapackStore)) return;
				_metapackStore = value;
				NotifyOfPropertyChange(() => MetapackStore);
			}
		}

		public IFilePersistentEntity<IMetapack> SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (Equals(value, _selectedItem)) return;
				// Unsubscribing from the outgoing wrapper stops it from driving screen rebuilds
				// after it is deselected.
				if (_selectedItem != null) SelectedItem.PropertyChanged -= OnSelectedItemPropertyChanged;
				_selectedItem = value;
				if (_selectedItem != null) SelectedItem.PropertyChanged += OnSelectedItemPropertyChanged;
				NotifyOfPropertyChange(() => SelectedItem);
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
					// A new child is resolved for every selection rather than reusing the previous
					// one.
					var item = IoC.Get<MetapackViewModel>();
					item.Metapack = SelectedItem.Entity;
					ActiveItem = item;
				}
			}
		}

		public void CreateItem()
		{}

		public void DeleteItem()
		{}

		public void ReloadItems()
		{
			MetapackStore.Refresh();
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
		}

		private void OnSelectedItemPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			// When the wrapped metapack is replaced, re-raising SelectedItem builds a fresh child
			// screen for the new entity.
			if (args.PropertyName == "Entity")
			{
				NotifyOfPropertyChange("SelectedItem");
			}
		}
	}
}
