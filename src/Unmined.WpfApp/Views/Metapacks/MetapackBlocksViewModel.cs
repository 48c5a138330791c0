/*
 * Lists the blocks of a metapack, filtered by SearchText, and shows the selected block in a
 * BlockViewModel detail screen. Until OnInitialize runs, property changes are only announced.
 * After it runs, changes to Metapack or SearchText rebuild Blocks, and changes to SelectedItem
 * fill and activate, or clear and deactivate, the detail screen. OnInitialize supplies a default
 * BlockIdResolver from the imported instance and builds the list for the first time. Item view
 * models are built through a factory and attached to this conductor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using BizKit.Data.Tools;
using Caliburn.Micro;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Instance;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class MetapackBlocksViewModel : Conductor<Caliburn.Micro.Screen>
    {
        #region Private Fields

        /// <summary>
        /// Created on the first non-null selection and reused after that. It stays in place when
        /// the selection is cleared.
        /// </summary>
        private BlockViewModel _blockViewModel;
        private IList<BlockInfoViewModel> _blocks;
        private bool _canCopyItems;
        private bool _canCreateItem;
        private bool _canDeleteItems;
        private bool _canPasteItems;
        private IMetapack _metapack;
        private string _searchText;
        private BlockInfoViewModel _selectedItem;

        #endregion

        #region Public Constructors

        public MetapackBlocksViewModel()
        {
            DisplayName = "Blocks";
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Supplies the numeric ids used for sort order and is handed to the detail screen. If it
        /// is still null at OnInitialize, it is set to the instance's global dictionary.
        /// </summary>
        public IBlockInfoDictionary BlockIdResolver { get; set; }

        public BlockViewModel BlockViewModel
        {
            get { return _blockViewModel; }
            set
            {
                if (Equals(value, _blockViewModel))
                {
                    return;
                }
                _blockViewModel = value;
                NotifyOfPropertyChange(() => BlockViewModel);
            }
        }

        public IList<BlockInfoViewModel> Blocks
        {
            get { return _blocks; }
            private set
            {
                if (Equals(value, _blocks))
                {
                    return;
                }
                _blocks = value;
                NotifyOfPropertyChange(() => Blocks);
            }
        }

        public bool CanCopyItems
        {
            get { return _canCopyItems; }
            set
            {
                if (value.Equals(_canCopyItems))
                {
                    return;
                }
                _canCopyItems = value;
                NotifyOfPropertyChange(() => CanCopyItems);
            }
        }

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

        public bool CanDeleteItems
        {
            get { return _canDeleteItems; }
            set
            {
                if (value.Equals(_canDeleteItems))
                {
                    return;
                }
                _canDeleteItems = value;
                NotifyOfPropertyChange(() => CanDeleteItems);
            }
        }

        public bool CanPasteItems
        {
            get { return _canPasteItems; }
            set
            {
                if (value.Equals(_canPasteItems))
                {
                    return;
                }
                _canPasteItems = value;
                NotifyOfPropertyChange(() => CanPasteItems);
            }
        }

        public IMetapack Metapack
        {
            get { return _metapack; }
            set
            {
                if (Equals(value, _metapack))
                {
                    return;
                }
                _metapack = value;
                NotifyOfPropertyChange(() => Metapack);
            }
        }

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (value == _searchText)
                {
                    return;
                }
                _searchText = value;
                NotifyOfPropertyChange(() => SearchText);
            }
        }

        public BlockInfoViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem))
                {
                    return;
                }
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        /// <summary>
        /// Filled by MEF composition. OnInitialize and the item factory read it, so it must be set
        /// before this screen is activated.
        /// </summary>
        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs for every notification, including those raised by the setters above. The base call
        /// comes first so that bindings update before any side effects.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            // Changes made before initialization take no effect here. OnInitialize builds the list
            // once the resolver is known.
            if (!IsInitialized)
            {
                return;
            }

            if (propertyName == "Metapack" ||
                propertyName == "SearchText")
            {
                // Blocks is cleared first so the view always sees a change. With a null Metapack,
                // UpdateBlocks leaves it null.
                Blocks = null;
                UpdateBlocks();
            }
            if (propertyName == "SelectedItem")
            {
                if (SelectedItem == null)
                {
                    if (BlockViewModel != null)
                    {
                        // The detail screen keeps its instance but loses its block and stops being
                        // the active item.
                        BlockViewModel.BlockInfo = null;
                        ActiveItem = null;
                    }
                }
                else
                {
                    if (BlockViewModel == null)
                    {
                        BlockViewModel = IoC.Get<BlockViewModel>();
                        // The resolver is copied only when the detail screen is created. A later
                        // change to BlockIdResolver does not reach an existing detail screen.
                        BlockViewModel.BlockIdResolver = BlockIdResolver;
                    }
                    BlockViewModel.BlockInfo = SelectedItem.BlockInfo;
                    ActiveItem = BlockViewModel;
                }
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
        }

        public void PasteItems()
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// The base call runs first, then the resolver default is set, and then the list is built.
        /// UpdateBlocks needs the resolver to compute sort keys.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            if (BlockIdResolver == null)
            {
                BlockIdResolver = UnminedInstance.GlobalBlockInfoDictionary;
            }
            UpdateBlocks();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing when Metapack is null.
        /// </summary>
        private void UpdateBlocks()
        {
            if (Metapack != null)
            {
                // A blank or whitespace search keeps every block. Otherwise the search must appear
                // in BlockId as a substring, ignoring case.
                var blockList = Metapack.Blocks
                    .Where(info => string.IsNullOrWhiteSpace(SearchText) ||
                                   info.BlockId.IndexOf(SearchText, StringComparison.InvariantCultureIgnoreCase) >= 0)
                    .OrderBy(info =>
                    {
                        int id;
                        byte? data;
                        BlockIdResolver.GetBlockNumber(info.BlockId, out id, out data);
                        // The sort key is the numeric id padded to five digits, followed by the
                        // BlockId. Numeric order is kept as text and ties break by name: id 7 with
                        // "b" gives "00007b", which sorts before "00012a". Ids longer than five
                        // digits are not padded.
                        return id.ToString("D5") + info.BlockId;
                    }).ToList();
                // The factory builds each item view model for a block. It takes its resolver from
                // the global dictionary, and ConductWith ties its activation and deactivation to
                // this conductor.
                Blocks = new VirtualizingCollection<BlockInfoViewModel, IMetapackBlock>(blockList, info =>
                {
                    var viewModel = IoC.Get<BlockInfoViewModel>();
                    viewModel.BlockIdResolver = UnminedInstance.GlobalBlockInfoDictionary;
                    viewModel.BlockInfo = info;
                    viewModel.ConductWith(this);
                    return viewModel;
                });
            }
        }

        #endregion
    }
}
