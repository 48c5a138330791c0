/*
 * Shows one metapack block: its descriptive data, its numeric block id and a 32 × 32 icon. The id
 * is looked up through BlockIdResolver each time BlockId is read. The icon is rendered only when
 * BlockInfo is assigned, so BlockIdResolver and UnminedInstance must be in place before then.
 * Otherwise the icon stays null.
 */
using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;
using Unmined.Core.Instance;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class BlockInfoViewModel : Screen
    {
        private ImageSource _blockImage;
        private IMetapackBlock _blockInfo;

        public BlockInfoViewModel() {
            // Gives the designer a sample block. The resolver is still null at this point, so
            // GetBlockImage returns null before it reaches the imported instance.
            if (Execute.InDesignMode) {
                this.BlockInfo = new DesignTimeBlockInfo {
                    BlockType = BlockType.Block,
                    DisplayName = "Test block",
                    IsNonCovering = false,
                    BlockId = "unmined.testblock",
                    Tags = new[] {"#one", "#terrain.two"},
                    RenderClass = "Simple"
                };
            }
        }

        /// <summary>
        /// Computed on every read, and no change event is raised for it. Setting BlockIdResolver
        /// later does not refresh a view that has already read the value.
        /// </summary>
        public string BlockId {
            get {
                if (Execute.InDesignMode) {
                    return "42";
                }
                if (BlockIdResolver == null) {
                    return null;
                }
                int id;
                byte? data;
                if (!BlockIdResolver.GetBlockNumber(this.BlockInfo.BlockId, out id, out data)) {
                    return null;
                }
                return id.ToString();
            }
        }

        public IBlockInfoDictionary BlockIdResolver { get; set; }

        public ImageSource BlockImage {
            get { return _blockImage; }
            private set {
                if (Equals(value, _blockImage)) {
                    return;
                }
                _blockImage = value;
                NotifyOfPropertyChange(() => BlockImage);
            }
        }

        public IMetapackBlock BlockInfo {
            get { return _blockInfo; }
            set {
                if (Equals(value, _blockInfo)) {
                    return;
                }
                _blockInfo = value;
                NotifyOfPropertyChange(() => BlockInfo);
                // The icon is rebuilt only here. Clearing BlockInfo clears the image too.
                BlockImage = BlockInfo == null ? null : GetBlockImage();
            }
        }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        /// <summary>
        /// Returns null when there is no resolver, no global block renderer or no number for the
        /// block id. Otherwise it renders the block into a new 32 × 32 bitmap, using data value 0
        /// when the resolver gives none.
        /// </summary>
        private ImageSource GetBlockImage() {
            if (BlockIdResolver == null)
            {
                return null;
            }
            if (UnminedInstance.GlobalBlockRenderer == null) {
                return null;
            }
            int id;
            byte? data;
            if (!BlockIdResolver.GetBlockNumber(this.BlockInfo.BlockId, out id, out data)) {
                return null;
            }
            var outputImage = new WriteableBitmap(32, 32, 96, 96, PixelFormats.Pbgra32, null);
            UnminedInstance.GlobalBlockRenderer.Render(outputImage, 0, 0, 32,
                id, data ?? 0);
            return outputImage;
        }
    }
}
