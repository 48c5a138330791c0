/*
 * A Caliburn.Micro conductor that keeps all its child screens active and exposes bindable list
 * state for items of type TItem: a collection view, single and multiple selection, an item view
 * model resolver and four capability flags. Every setter returns without notifying when the new
 * value equals the current one, so views get change events only on real changes. By Caliburn.Micro
 * convention each Can… property acts as the guard of the action method with the matching name, so
 * setting a flag enables or disables that action in the view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using BizKit.Wpf.AppFramework.Converters;
using Caliburn.Micro;
using IEnumerable = System.Collections.IEnumerable;

namespace Unmined.WpfApp.Screens.Common
{
    public class ItemsViewModel<TItem>:Conductor<Screen>.Collection.AllActive
    {

        private bool _canCopyItems;
        private bool _canCreateItem;
        private bool _canDeleteItems;
        private bool _canPasteItems;
        private TItem _selectedItem;
        private ICollectionView _collectionView;
        private IEnumerable _selectedItems;
        private IViewmodelResolver _itemViewmodelResolver;


        public ICollectionView CollectionView
        {
            get => _collectionView;
            set
            {
                // Static object.Equals treats two nulls as equal and calls the virtual Equals
                // otherwise, so assigning the same view instance again raises nothing.
                if (Equals(value, _collectionView)) return;
                _collectionView = value;
                NotifyOfPropertyChange(() => CollectionView);
            }
        }

        public bool CanCopyItems
        {
            get => _canCopyItems;
            set
            {
                if (value.Equals(_canCopyItems)) return;
                _canCopyItems = value;
                NotifyOfPropertyChange(() => CanCopyItems);
            }
        }

        public bool CanCreateItem
        {
            get => _canCreateItem;
            set
            {
                if (value.Equals(_canCreateItem)) return;
                _canCreateItem = value;
                NotifyOfPropertyChange(() => CanCreateItem);
            }
        }

        public bool CanDeleteItems
        {
            get => _canDeleteItems;
            set
            {
                if (value.Equals(_canDeleteItems)) return;
                _canDeleteItems = value;
                NotifyOfPropertyChange(() => CanDeleteItems);
            }
        }

        public bool CanPasteItems
        {
            get => _canPasteItems;
            set
            {
                if (value.Equals(_canPasteItems)) return;
                _canPasteItems = value;
                NotifyOfPropertyChange(() => CanPasteItems);
            }
        }

        public IViewmodelResolver ItemViewmodelResolver
        {
            get => _itemViewmodelResolver;
            set
            {
                if (Equals(value, _itemViewmodelResolver)) return;
                _itemViewmodelResolver = value;
                NotifyOfPropertyChange(() => ItemViewmodelResolver);
            }
        }

        public TItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The static Equals boxes value-type items and handles null on either side, so
                // clearing an already empty selection raises no notification.
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        /// <summary>
        /// Untyped so a view can bind any selection collection; a replacement is detected only
        /// through Equals, so adding to or removing from the same collection instance raises no
        /// notification.
        /// </summary>
        public IEnumerable SelectedItems
        {
            get => _selectedItems;
            set
            {
                if (Equals(value, _selectedItems)) return;
                _selectedItems = value;
                NotifyOfPropertyChange(() => SelectedItems);
            }
        }


        public void CopyItems() { }

        /// <summary>
        /// Does nothing when CreateItemAction has not been set.
        /// </summary>
        public void CreateItem()
        {
            CreateItemAction?.Invoke();
        }

        /// <summary>
        /// Assigned by the owner to supply the real creation logic; CreateItem only forwards to it.
        /// </summary>
        public Action CreateItemAction { get; set; }

        public void DeleteItems() { }

        public void PasteItems() { }
    }
}
