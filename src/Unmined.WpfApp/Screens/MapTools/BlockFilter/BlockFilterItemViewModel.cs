/*
 * Wraps one block filter entry for display and in-place editing, alongside the options object that
 * owns the entry's collection. Each property setter raises change notification only when the new
 * value differs, so bound views refresh without redundant events.
 */
using Caliburn.Micro;
using Unmined.Core.Instance;

namespace Unmined.WpfApp.Screens.MapTools.BlockFilter
{
    public class BlockFilterItemViewModel : Screen
    {
        private IBlockFilterItem _blockFilterItem;
        private bool _isEditing;
        private IBlockFilterOptions _blockFilterOptions;

        public IBlockFilterOptions BlockFilterOptions
        {
            get { return _blockFilterOptions; }
            set
            {
                if (Equals(value, _blockFilterOptions)) return;
                _blockFilterOptions = value;
                NotifyOfPropertyChange(() => BlockFilterOptions);
            }
        }

        /// <summary>
        /// Leaves edit mode only and does nothing else to the item or the options.
        /// </summary>
        public void Accept()
        {
            IsEditing = false;
        }

        /// <summary>
        /// The item is switched back on before it leaves the owning options' Items collection. Both
        /// BlockFilterItem and BlockFilterOptions must already be set, or this throws a
        /// NullReferenceException.
        /// </summary>
        public void Remove()
        {
            BlockFilterItem.IsEnabled = true;
            BlockFilterOptions.Items.Remove(BlockFilterItem);
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (value.Equals(_isEditing)) return;
                _isEditing = value;
                NotifyOfPropertyChange(() => IsEditing);
            }
        }

        public IBlockFilterItem BlockFilterItem
        {
            get { return _blockFilterItem; }
            set
            {
                if (Equals(value, _blockFilterItem)) return;
                _blockFilterItem = value;
                NotifyOfPropertyChange(() => BlockFilterItem);
            }
        }
    }
}
