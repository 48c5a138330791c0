/*
 * Conducts a collection of Screen children that stay active together, and exposes bindable state
 * for item operations: four capability flags, one selected item and an untyped selection set. The
 * flags and SelectedItem raise change notifications only when the new value differs.
 * ItemViewmodelResolver and SelectedItems are plain auto-properties that raise nothing, so a view
 * bound to them won't refresh when they are reassigned.
 */
using System.Collections;
using BizKit.Wpf.AppFramework.Converters;
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.Common
{
    public class ItemsViewModel<T> : Conductor<Screen>.Collection.AllActive
    {
        #region (public) Properties

        #region (public) Auto properties

        #region CanCopyItems

        /// <summary>
        /// Like the other Can flags, this starts false until a caller sets it true.
        /// </summary>
        private bool _canCopyItems;

        public bool CanCopyItems
        {
            get
            {
                return _canCopyItems;
            }
            set
            {
                if (value.Equals(_canCopyItems)) return;
                _canCopyItems = value;
                NotifyOfPropertyChange(() => CanCopyItems);
            }
        }

        #endregion

        #region CanCreateItem

        private bool _canCreateItem;

        public bool CanCreateItem
        {
            get
            {
                return _canCreateItem;
            }
            set
            {
                if (value.Equals(_canCreateItem)) return;
                _canCreateItem = value;
                NotifyOfPropertyChange(() => CanCreateItem);
            }
        }

        #endregion

        #region CanDeleteItems

        private bool _canDeleteItems;

        public bool CanDeleteItems
        {
            get
            {
                return _canDeleteItems;
            }
            set
            {
                if (value.Equals(_canDeleteItems)) return;
                _canDeleteItems = value;
                NotifyOfPropertyChange(() => CanDeleteItems);
            }
        }

        #endregion

        #region CanPasteItems

        private bool _canPasteItems;

        public bool CanPasteItems
        {
            get
            {
                return _canPasteItems;
            }
            set
            {
                if (value.Equals(_canPasteItems)) return;
                _canPasteItems = value;
                NotifyOfPropertyChange(() => CanPasteItems);
            }
        }

        #endregion

        #region ItemViewmodelResolver

        public IViewmodelResolver ItemViewmodelResolver { get; set; }

        #endregion

        #region SelectedItem

        private T _selectedItem;

        public T SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Static object.Equals tolerates a null on either side without throwing; for a
                // value-type T both sides are boxed before comparing.
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        #endregion

        #region SelectedItems

        /// <summary>
        /// Typed as non-generic IEnumerable, so its elements aren't known to be T and callers must
        /// cast them.
        /// </summary>
        public IEnumerable SelectedItems { get; set; }

        #endregion

        #endregion

        #endregion
    }
}
