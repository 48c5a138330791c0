/*
 * Shows the block finder's entries as a list of per-item screens. On initialization it wraps
 * BlockFinderOptions.Items in WPF's default collection view and activates an items screen as the
 * only child of this conductor.
 */
using System.Linq.Expressions;
using System.Windows.Data;
using BizKit.Wpf.AppFramework.Converters;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.WpfApp.Screens.Common;

namespace Unmined.WpfApp.Screens.MapTools.BlockFinder
{
    public class BlockFinderViewModel : Conductor<Screen>
    {
        private ItemsViewModel<IBlockFinderItem> _itemsViewModel;

        public IBlockFinderOptions BlockFinderOptions { get; set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            DisplayName = "Find blocks";

            ItemsViewModel = new ItemsViewModel<IBlockFinderItem>
            {
                CollectionView = CollectionViewSource.GetDefaultView(BlockFinderOptions.Items),
                ItemViewmodelResolver = new ViewmodelResolver<IBlockFinderItem, BlockFinderItemViewModel>
                    (item =>
                    {
                        // Each item gets a new view model from the IoC container, bound to that
                        // item before it is returned.
                        var itemViewModel = IoC.Get<BlockFinderItemViewModel>();
                        itemViewModel.BlockFinderItem = item;
                        return itemViewModel;
                    })
            };

            ActivateItem(ItemsViewModel);
        }

        public ItemsViewModel<IBlockFinderItem> ItemsViewModel
        {
            get { return _itemsViewModel; }
            set
            {
                if (Equals(value, _itemsViewModel)) return;
                _itemsViewModel = value;
                NotifyOfPropertyChange(() => ItemsViewModel);
            }
        }
    }

}
