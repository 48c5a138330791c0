/*
 * Shows one block from the level's block list as a rendered 32×32 icon drawn over a checkerboard
 * background. Setting BlockInfo renders the icon straight away, so BlockInfoDictionary and
 * BlockRenderer must be assigned before BlockInfo. If either is missing, the image stays null.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Render.Satellite;
using Unmined.WpfControls.Map.Model;

namespace Unmined.WpfApp.Screens.MapTools.Blocks
{
    public class LevelBlocksItemViewModel : Screen
    {
        private ImageSource _blockImage;
        private BlockInfo _blockInfo;

        public LevelBlocksItemViewModel()
        {
            // Sample data so the view has something to show in the designer.
            if (Execute.InDesignMode)
            {
                BlockInfo = new BlockInfo { BlockNumber = 42, BlockId = "minecraft:block", DisplayName = "Minecraft block" };
            }

            BackgroundImage = CheckerBitmaps.GetBitmap(24, 4);
        }

        private ImageSource _backgroundImage;

        public ImageSource BackgroundImage
        {
            get { return _backgroundImage; }
            set
            {
                if (Equals(value, _backgroundImage)) return;
                _backgroundImage = value;
                NotifyOfPropertyChange(() => BackgroundImage);
            }
        }

        public ImageSource BlockImage
        {
            get { return _blockImage; }
            set
            {
                if (Equals(value, _blockImage)) return;
                _blockImage = value;
                NotifyOfPropertyChange(() => BlockImage);
            }
        }

        public BlockInfo BlockInfo
        {
            get { return _blockInfo; }
            set
            {
                if (Equals(value, _blockInfo)) return;
                _blockInfo = value;
                NotifyOfPropertyChange(() => BlockInfo);
                // Setting BlockInfo to null clears the icon. Assigning the renderer or dictionary
                // later does not redraw an existing image.
                BlockImage = BlockInfo == null ? null : GetBlockImage();
            }
        }

        public IBlockInfoDictionary BlockInfoDictionary { get; set; }
        public IBlockRenderer BlockRenderer { get; set; }

        private ImageSource GetBlockImage()
        {
            if (BlockInfoDictionary == null) return null;
            if (BlockRenderer == null) return null;

            int blockNumber;
            byte? blockData;

            // Turns the block id into a block number plus an optional data value. An id that is
            // not found yields no image.
            if (!BlockInfoDictionary.GetBlockNumber(BlockInfo.BlockId, out blockNumber, out blockData)) return null;

            // At 96 DPI one pixel equals one device-independent unit, so the icon shows at 32×32
            // in the view. Pbgra32 is premultiplied BGRA.
            var bitmap = new WriteableBitmap(32, 32, 96, 96, PixelFormats.Pbgra32, null);

            // Draws the block at the origin at size 32, filling the whole bitmap. A missing data
            // value falls back to 0.
            BlockRenderer.Render(bitmap, 0, 0, 32, blockNumber, blockData ?? 0);
            return bitmap;
        }
    }
}
