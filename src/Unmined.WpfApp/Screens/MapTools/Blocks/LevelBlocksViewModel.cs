/*
 * Conductor screen that shows the blocks from BlockInfoDictionary in a sorted, filterable list
 * hosted by a child items view model. Initialisation creates that child and activates it. Its
 * resolver builds one item view model per block. Activation then builds the collection view on the
 * UI context and gives it to the child. Changing FilterText re-runs the view's filter. The copy
 * command exports the rows currently visible to the clipboard. BlockInfoDictionary must be set
 * before activation, because the loader reads it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;

using BizKit.Wpf.AppFramework.Converters;
using Unmined.Core.GameRegistry.Blocks;

namespace Unmined.WpfApp.Screens.MapTools.Blocks
{
    public class LevelBlocksViewModel : Caliburn.Micro.Conductor<Screen>
    {
        private string _filterText;
        private Common.ItemsViewModel<BlockInfo> _itemsViewModel;

        public IBlockInfoDictionary BlockInfoDictionary { get; set; }

        public Core.Render.Satellite.IBlockRenderer BlockRenderer { get; set; }

        [Import]
        public BizKit.Data.Model.IFactory Factory { get; set; }

        public string FilterText
        {
            get { return _filterText; }
            set
            {
                if (value == _filterText)
                    return;
                _filterText = value;
                NotifyOfPropertyChange(() => FilterText);
                // The view exists only after activation has loaded it, hence the null check.
                // Refresh re-evaluates the filter with the new text.
                ItemsViewModel.CollectionView?.Refresh();
            }
        }

        public Common.ItemsViewModel<BlockInfo> ItemsViewModel
        {
            get { return _itemsViewModel; }
            set
            {
                if (Equals(value, _itemsViewModel))
                    return;
                _itemsViewModel = value;
                NotifyOfPropertyChange(() => ItemsViewModel);
            }
        }

        /// <summary>
        /// Builds a tab-separated table from the current filtered, sorted view. It has a header
        /// row, then one line per entry whose BlockData is null. For example, number 1 with id X
        /// gives the line "1\tX".
        /// </summary>
        public void CopyNumbersAndIds()
        {
            var text = "Number\tID" + Environment.NewLine;
            text += string.Join(
                Environment.NewLine,
                from info in ItemsViewModel.CollectionView.Cast<BlockInfo>()
                where info.BlockData == null
                select string.Format(
                    "{0}\t{1}",
                    info.BlockNumber,
                    info.BlockId));
            Clipboard.SetText(text);
        }

        protected override async void OnActivate()
        {
            base.OnActivate();

            var itemsViewModel = ItemsViewModel;
            // Passing the current synchronization context makes LoadCollectionView run on the UI
            // thread, where the view must be created. The await only delays assigning the result
            // to the child.
            itemsViewModel.CollectionView = await Task.Factory.StartNew(LoadCollectionView, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            DisplayName = "Block list";
            // OnInitialize runs before the first OnActivate, so the child exists when OnActivate
            // reads it. Each item view model comes from IoC and picks up the dictionary and
            // renderer current when the item is resolved.
            ItemsViewModel = new Common.ItemsViewModel<BlockInfo>()
            {
                ItemViewmodelResolver = new ViewmodelResolver<
                        BlockInfo,
                        LevelBlocksItemViewModel>(
                    item =>
                    {
                        var viewModel = IoC.Get<LevelBlocksItemViewModel>();
                        viewModel.BlockInfoDictionary = BlockInfoDictionary;
                        viewModel.BlockRenderer = BlockRenderer;
                        viewModel.BlockInfo = item;

                        return viewModel;
                    })
            };
            ActivateItem(ItemsViewModel);
        }

        private ICollectionView LoadCollectionView()
        {
            var view = CollectionViewSource.GetDefaultView(BlockInfoDictionary.GetAllBlockInfo());
            // Ascending BlockNumber order applies both to the list and to the text copied by
            // CopyNumbersAndIds.
            view.SortDescriptions.Add(new SortDescription("BlockNumber", ListSortDirection.Ascending));
            view.Filter = o =>
            {
                // An empty or whitespace filter keeps every block.
                if (string.IsNullOrWhiteSpace(FilterText))
                    return true;

                // Both sides are uppercased, so name and id matching ignores case.
                var filterText = FilterText.ToUpperInvariant();
                var blockInfo = (BlockInfo)o;
                int blockNumber;
                var hasNumber = int.TryParse(filterText, out blockNumber);
                // A block is kept if any test matches: its display name contains the text, its id
                // contains it, or the text parses as an integer equal to its number. For example,
                // "12" keeps block 12 and any block whose name or id contains "12".
                if ((blockInfo.DisplayName == null || !blockInfo.DisplayName.ToUpperInvariant().Contains(filterText))
                    && (!blockInfo.BlockId.ToUpperInvariant().Contains(filterText))
                    && ((!hasNumber)
                        || blockInfo.BlockNumber != blockNumber))
                    return false;
                return true;
            };

            return view;
        }
    }
}
