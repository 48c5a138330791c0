/*
 * Builds the block filter screen by wrapping the items of BlockFilterOptions in a collection view
 * sorted by DisplayName and activating a generic items view model over it as its only child. Item
 * view models come from IoC and receive both the options and their item. Creating an item adds it
 * to the options list, selects it and switches its view model into edit mode. BlockFilterOptions
 * must be set before initialization because it is read there; Factory is only read when an item is
 * created.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Data;
using Caliburn.Micro;
using BizKit.Data.Model;
using BizKit.Wpf.AppFramework.Converters;
using Unmined.Core.Instance;
using Unmined.WpfApp.Screens.Common;

namespace Unmined.WpfApp.Screens.MapTools.BlockFilter
{
    public class BlockFilterViewModel : Conductor<Screen>
    {
        #region Properties

        public ItemsViewModel<IBlockFilterItem> ItemsViewModel { get; set; }

        #endregion Properties

        #region Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
            DisplayName = "Block filter";

            ItemsViewModel = new ItemsViewModel<IBlockFilterItem>
            {
                CollectionView = CollectionViewSource.GetDefaultView(BlockFilterOptions.Items),
                ItemViewmodelResolver = new ViewmodelResolver<IBlockFilterItem, BlockFilterItemViewModel>(item =>
                {
                    var viewmodel = IoC.Get<BlockFilterItemViewModel>();
                    viewmodel.BlockFilterOptions = BlockFilterOptions;
                    viewmodel.BlockFilterItem = item;
                    return viewmodel;
                }),
                CreateItemAction = () =>
                {
                    var item = Factory.Create<IBlockFilterItem>();
                    BlockFilterOptions.Items.Add(item);

                    item.DisplayName = "(New filter)";
                    // The new item is made current first, then the view model resolved for it is
                    // put into edit mode; the cast relies on the resolver producing
                    // BlockFilterItemViewModel, as the lambda above does.
                    ItemsViewModel.CollectionView.MoveCurrentTo(item);
                    ((BlockFilterItemViewModel)ItemsViewModel.ItemViewmodelResolver.Resolve(item)).IsEditing = true;
                },
            };
            // The sort applies to the view only, so BlockFilterOptions.Items itself keeps its
            // insertion order.
            ItemsViewModel.CollectionView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            ItemsViewModel.CanCreateItem = true;
            ActivateItem(ItemsViewModel);
        }

        #endregion Methods

        #region Properties

        [Import]
        public IFactory Factory { get; set; }

        public IBlockFilterOptions BlockFilterOptions { get; set; }

        #endregion Properties
    }
}
