using System.ComponentModel.Composition;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Core.BlockInfo;
using Unmined.Core.Instance;

namespace Unmined.WpfApp.Views.Metapacks
{
    public sealed class BlockInfoViewModel : Screen
    {
        private ImageSource _blockImage;
        private IBlockInfo _blockInfo;

        public BlockInfoViewModel() {
            if (Execute.InDesignMode) {
                this.BlockInfo = new DesignTimeBlockInfo {
                    BlockType = BlockType.Solid,
                    DisplayName = "Test block",
                    IsNonCovering = false,
                    TextId = "unmined.testblock",
                    Tags = new[] {"#one", "#terrain.two"},
                    RenderClass = "Simple"
                };
            }
        }

        public string BlockId {
            get {
                if (Execute.InDesignMode) {
                    return "42";
                }
                if (BlockIdResolver == null) {
                    return null;
                }
                var resolved = BlockIdResolver.Resolve(this.BlockInfo.TextId);
                if (!resolved.Found) {
                    return null;
                }
                return resolved.BlockId.ToString();
            }
        }

        public IBlockIdResolver BlockIdResolver { get; set; }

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

        public IBlockInfo BlockInfo {
            get { return _blockInfo; }
            set {
                if (Equals(value, _blockInfo)) {
                    return;
                }
                _blockInfo = value;
                NotifyOfPropertyChange(() => BlockInfo);
                BlockImage = BlockInfo == null ? null : GetBlockImage();
            }
        }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        private ImageSource GetBlockImage() {
            if (BlockIdResolver == null)
            {
                return null;
            }
            if (UnminedInstance.BlockRenderer == null) {
                return null;
            }
            var resolved = BlockIdResolver.Resolve(this.BlockInfo.TextId);
            if (!resolved.Found) {
                return null;
            }
            var outputImage = new WriteableBitmap(32, 32, 96, 96, PixelFormats.Pbgra32, null);
            UnminedInstance.BlockRenderer.Render(outputImage, 0, 0, 32,
                resolved.BlockId, 0);
            return outputImage;
        }
    }
}
