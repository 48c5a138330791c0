/*
 * Exposes, as bindable properties for a WPF view, details of the block under the map's focus
 * location and of the last clicked block. Setting Map subscribes to its PropertyChanged. A
 * ClickContentLocation change immediately resolves the clicked block's info, its top Y and a
 * teleport text. A FocusContentLocation change only starts a timer, and the timer's tick stops it
 * and reads the focused block, so several changes before one tick lead to one lookup. All block
 * lookups use the first TerrainLayer in Map.Layers and the chunk its data source returns.
 * BlockInfoDictionary and BlockRenderer add names and icons when they are set. The copy methods
 * put the block id, the block number or a /tp command on the clipboard.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Render.Satellite;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;
using Unmined.WpfApp.Misc;

namespace Unmined.WpfApp.TerrainMap
{
    public class MapViewModel : Screen
    {
        #region Fields

        private readonly DispatcherTimer _focusContentLocationTimer;
        private int _focusContentRegionX;
        private int _focusContentRegionZ;
        private double _focusContentX;
        private double _focusContentZ;
        private DbBlock _focusedBlock;
        private string _focusedBlockName;
        private string _focusedBlockTextId;
        private int _focusedBlockY;
        private IMap _map;
        private BlockInfo _clickBlockInfo;
        private string _clickLocationTpText;
        private int _clickBlockY;
        private BlockPoint _clickLocation;
        private ImageSource _focusedBlockImage;

        #endregion Fields

        #region Constructors

        public MapViewModel()
        {
            // Ticks arrive on the dispatcher of the thread that constructs the view model, at
            // Input priority, every 20 ms while the timer is started.
            _focusContentLocationTimer = new DispatcherTimer(
                TimeSpan.FromMilliseconds(20),
                DispatcherPriority.Input,
                (sender, args) =>
                {
                    OnFocusContentLocationChanged();
                },
                Dispatcher.CurrentDispatcher);
        }

        #endregion Constructors

        #region Properties

        public IBlockInfoDictionary BlockInfoDictionary { get; set; }
        public IBlockRenderer BlockRenderer { get; set; }
        /// <summary>
        /// Renders the block into a new 32×32 premultiplied BGRA bitmap at 96 dpi, with a null data
        /// value rendered as 0; without a BlockRenderer there is no image.
        /// </summary>
        private ImageSource GetBlockImage(int blockNumber, byte? blockData)
        {
            if (BlockRenderer == null)
            {
                return null;
            }

            var image = new WriteableBitmap(32, 32, 96, 96, PixelFormats.Pbgra32, null);
            BlockRenderer.Render(image, 0, 0, 32, blockNumber, blockData ?? 0);
            return image;
        }

        /// <summary>
        /// Set in OnFocusContentLocationChanged by converting the focus location to a block point
        /// and taking its region, not from the raw coordinates.
        /// </summary>
        public int FocusContentRegionX
        {
            get { return _focusContentRegionX; }
            set
            {
                if (value == _focusContentRegionX) return;
                _focusContentRegionX = value;
                NotifyOfPropertyChange(() => FocusContentRegionX);
            }
        }

        public int FocusContentRegionZ
        {
            get { return _focusContentRegionZ; }
            set
            {
                if (value == _focusContentRegionZ) return;
                _focusContentRegionZ = value;
                NotifyOfPropertyChange(() => FocusContentRegionZ);
            }
        }

        public double FocusContentX
        {
            get { return _focusContentX; }
            set
            {
                if (value == _focusContentX) return;
                _focusContentX = value;
                NotifyOfPropertyChange(() => FocusContentX);
            }
        }

        public double FocusContentZ
        {
            get { return _focusContentZ; }
            set
            {
                if (value == _focusContentZ) return;
                _focusContentZ = value;
                NotifyOfPropertyChange(() => FocusContentZ);
            }
        }

        public DbBlock FocusedBlock
        {
            get { return _focusedBlock; }
            set
            {
                if (value.Equals(_focusedBlock)) return;
                _focusedBlock = value;
                NotifyOfPropertyChange(() => FocusedBlock);
            }
        }

        public string FocusedBlockName
        {
            get { return _focusedBlockName; }
            set
            {
                if (value == _focusedBlockName) return;
                _focusedBlockName = value;
                NotifyOfPropertyChange(() => FocusedBlockName);
            }
        }

        public string FocusedBlockTextId
        {
            get { return _focusedBlockTextId; }
            set
            {
                if (value == _focusedBlockTextId) return;
                _focusedBlockTextId = value;
                NotifyOfPropertyChange(() => FocusedBlockTextId);
            }
        }

        public int FocusedBlockY
        {
            get { return _focusedBlockY; }
            set
            {
                if (value == _focusedBlockY) return;
                _focusedBlockY = value;
                NotifyOfPropertyChange(() => FocusedBlockY);
            }
        }

        /// <summary>
        /// Detaches the handler from the previous map before switching, so only the current map's
        /// click and focus changes update this view model.
        /// </summary>
        public IMap Map
        {
            get { return _map; }
            set
            {
                if (Equals(value, _map)) return;
                if (Map != null) Map.PropertyChanged -= MapOnPropertyChanged;
                _map = value;
                if (Map != null) Map.PropertyChanged += MapOnPropertyChanged;
                NotifyOfPropertyChange(() => Map);
            }
        }

        /// <summary>
        /// Looks the block up again at the map's current click location instead of reading
        /// ClickBlockInfo; it needs Map to be set and copies nothing when the lookup yields null.
        /// </summary>
        public void CopyBlockId()
        {
            var blockInfo = GetBlockInfo(Map.ClickContentLocation.ToBlockPoint());
            if (blockInfo == null) return;
            Clipboard.SetText(blockInfo.BlockId);
        }

        /// <summary>
        /// Uses the first TerrainLayer in Map.Layers and the first block its chunk returns for the
        /// location; it yields null when there is no dictionary, no map or terrain layer, or no
        /// chunk.
        /// </summary>
        public BlockInfo GetBlockInfo(BlockPoint blockLocation)
        {
            if (BlockInfoDictionary == null) return null;
            var terrainLayer = Map == null ? null : Map.Layers.FirstOrDefault(layer => layer is TerrainLayer) as TerrainLayer;
            if (terrainLayer == null) return null;

            var chunk = terrainLayer.DataSource.GetChunk(blockLocation.Chunk);
            if (chunk == null) return null;
            var dbBlock = chunk.GetBlocks(blockLocation).FirstOrDefault();
            return BlockInfoDictionary.GetBlockInfo(dbBlock.Id, dbBlock.Data);
        }


        /// <summary>
        /// Returns -1 when there is no map, terrain layer or chunk; otherwise it returns the
        /// chunk's top Y for that column, which the click handler turns into a teleport height.
        /// </summary>
        public int GetBlockY(BlockPoint blockLocation)
        {
            var terrainLayer = Map == null ? null : Map.Layers.FirstOrDefault(layer => layer is TerrainLayer) as TerrainLayer;
            if (terrainLayer == null) return -1;

            var chunk = terrainLayer.DataSource.GetChunk(blockLocation.Chunk);
            if (chunk == null) return -1;
            return chunk.GetTopY(blockLocation);
        }

        /// <summary>
        /// Reads the info cached by the last click; the invariant culture keeps the number free of
        /// locale formatting.
        /// </summary>
        public void CopyBlockNumber()
        {
            var blockInfo = ClickBlockInfo;
            if (blockInfo == null) return;
            Clipboard.SetText(blockInfo.BlockNumber.ToString(CultureInfo.InvariantCulture));
        }

        public ImageSource FocusedBlockImage
        {
            get { return _focusedBlockImage; }
            set
            {
                if (Equals(value, _focusedBlockImage)) return;
                _focusedBlockImage = value;
                NotifyOfPropertyChange(() => FocusedBlockImage);
            }
        }

        public BlockInfo ClickBlockInfo
        {
            get { return _clickBlockInfo; }
            set
            {
                if (Equals(value, _clickBlockInfo)) return;
                _clickBlockInfo = value;
                NotifyOfPropertyChange(() => ClickBlockInfo);
            }
        }

        public string ClickLocationTpText
        {
            get { return _clickLocationTpText; }
            set
            {
                if (value == _clickLocationTpText) return;
                _clickLocationTpText = value;
                NotifyOfPropertyChange(() => ClickLocationTpText);
            }
        }

        /// <summary>
        /// Before any click, ClickLocationTpText is null and the copied text is just "/tp ".
        /// </summary>
        public void CopyLocationAsTpXyz()
        {
            Clipboard.SetText("/tp " + ClickLocationTpText);
        }

        /// <summary>
        /// Click changes are resolved at once; focus changes only start the timer, so the
        /// focused-block lookup is deferred to its next tick.
        /// </summary>
        private void MapOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ClickContentLocation")
            {
                var blockLocation = Map.ClickContentLocation.ToBlockPoint();
                ClickLocation = blockLocation;

                var blockInfo = GetBlockInfo(blockLocation);
                ClickBlockInfo = blockInfo;

                var nonAirY = GetBlockY(blockLocation);
                ClickBlockY = nonAirY;

                // Example: a click at block X=10, Z=-3 whose top Y is 64 gives "10.5 65 -2.5",
                // where the +0.5 centres the position on the block; a -1 from GetBlockY falls back
                // to 255 and becomes 256.
                var tpY = nonAirY;
                if (tpY < 0) tpY = 255; // Error
                tpY += 1; // Make sure you are put on top of the block.
                ClickLocationTpText = string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", blockLocation.X + 0.5, tpY, blockLocation.Z + 0.5);
            }

            if (args.PropertyName == "FocusContentLocation")
            {
                // Starting the timer again before it ticks still leads to a single call of
                // OnFocusContentLocationChanged, because each tick stops it.
                _focusContentLocationTimer.Start();
            }


        }


        public BlockPoint ClickLocation
        {
            get { return _clickLocation; }
            set
            {
                if (value.Equals(_clickLocation)) return;
                _clickLocation = value;
                NotifyOfPropertyChange(() => ClickLocation);
            }
        }

        public int ClickBlockY
        {
            get { return _clickBlockY; }
            set
            {
                if (value == _clickBlockY) return;
                _clickBlockY = value;
                NotifyOfPropertyChange(() => ClickBlockY);
            }
        }



        /// <summary>
        /// Runs on a timer tick rather than directly from the property change, and stops the timer
        /// first so each start produces one run.
        /// </summary>
        private void OnFocusContentLocationChanged()
        {
            _focusContentLocationTimer.Stop();

            if (Map == null) return;
            FocusContentX = Map.FocusContentLocation.X;
            // The map's second 2D axis is treated as world Z.
            FocusContentZ = Map.FocusContentLocation.Y;
            FocusContentRegionX = Map.FocusContentLocation.ToBlockPoint().Region.X;
            FocusContentRegionZ = Map.FocusContentLocation.ToBlockPoint().Region.Z;
           
            var terrainLayer = Map == null ? null : Map.Layers.FirstOrDefault(layer => layer is TerrainLayer) as TerrainLayer;
            // Placeholder text and default block values overwrite the focus details, so nothing
            // from an earlier location stays shown when there is no terrain layer or chunk.
            if (terrainLayer == null)
            {
                FocusedBlockName = "(no terrain layer)";
                FocusedBlockTextId = "";
                FocusedBlockImage = null;
                FocusedBlock = new DbBlock();
                FocusedBlockY = 0;
                return;
            }

            var blockLocation = Map.FocusContentLocation.ToBlockPoint();
            var chunk = terrainLayer.DataSource.GetChunk(blockLocation.Chunk);
            if (chunk == null)
            {
                FocusedBlockName = "(no chunk)";
                FocusedBlockTextId = "";
                FocusedBlockImage = null;
                FocusedBlock = new DbBlock();
                FocusedBlockY = 0;
                return;
            }

            // The first block returned for the location is shown, and its Y is the chunk's top Y
            // for the column.
            FocusedBlock = chunk.GetBlocks(blockLocation).FirstOrDefault();
            FocusedBlockY = chunk.GetTopY(blockLocation);
            // The block and its Y are already set at this point; only the name, id and image
            // depend on the dictionary and fall back to "(?)" when no info is available.
            if (BlockInfoDictionary == null)
            {
                FocusedBlockName = "(?)";
                FocusedBlockTextId = "(?)";
                FocusedBlockImage = null;
            }
            else
            {
                var focusedBlockInfo = BlockInfoDictionary.GetBlockInfo(FocusedBlock.Id, FocusedBlock.Data);
                if (focusedBlockInfo == null)
                {                    
                    FocusedBlockName = "(?)";
                    FocusedBlockImage = null;
                    FocusedBlockTextId = "(?)";
                }
                else
                {
                    FocusedBlockName = focusedBlockInfo.DisplayName;
                    FocusedBlockTextId = focusedBlockInfo.BlockId;
                    // The image is rendered only for blocks that have dictionary info, and it
                    // stays null when BlockRenderer is not set.
                    FocusedBlockImage = GetBlockImage(FocusedBlock.Id, FocusedBlock.Data);
                }
            }
        }

        #endregion Properties
    }
}
