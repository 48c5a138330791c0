/*
 * Drives a map preview of one world dimension. It builds the map layers, the slicer, the render
 * settings and the block filters, and wires them to a background TerrainUpdater. Configure must
 * supply the dimension before initialization, and InitializeMap then creates everything. After
 * that, property-change handlers pass user actions on to the updater and the tiles. Viewport
 * changes go through a one-shot timer to set the updater's requested block area. Panel and filter
 * changes decide whether the updater holds its store open. Closing detaches every handler and
 * closes the updater.
 */
#region

using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;
using Unmined.WpfApp.Misc;
using Unmined.WpfApp.TerrainMap;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.WpfControls.Map.Model;

#endregion

namespace Unmined.WpfApp.Screens.LevelPreview
{
    public class LevelPreviewViewModel : Conductor<Screen>.Collection.AllActive
    {
        /// <summary>
        /// Delay between a ContentViewport change on the map and the updater being given the new
        /// visible block area.
        /// </summary>
        public static readonly TimeSpan TerrainUpdaterInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Set by Configure and read only by InitializeMap, which requires it and its
        /// ProjectDimension to be non-null.
        /// </summary>
        protected Configuration Config;
        private bool _canZoomIn;

        private bool _canZoomOut;

        private string _dimensionId;

        private string _goToLocationText;

        private GridLayer _gridLayer;

        private bool _isLive;

        private bool _isSidePanelVisible;

        private bool _isSlicerPanelVisible;

        /// <summary>
        /// MaxY saved just before jumping to 61, so the IsYAtSeaLevel setter can restore it; it
        /// stays 0 until something saves a value.
        /// </summary>
        private int _lastYBeforeSeaLevel;

        private IMap _map;

        /// <summary>
        /// One-shot timer: MapOnPropertyChanged starts it, and its callback stops it again before
        /// doing any work.
        /// </summary>
        private DispatcherTimer _terrainUpdaterTimer;

        public IBlockFilterOptions BlockFilterOptions { get; set; }

        public bool CanZoomIn
        {
            get { return _canZoomIn; }
            private set
            {
                if (value.Equals(_canZoomIn)) {
                    return;
                }
                _canZoomIn = value;
                NotifyOfPropertyChange(() => CanZoomIn);
            }
        }

        public bool CanZoomOut
        {
            get { return _canZoomOut; }
            private set
            {
                if (value.Equals(_canZoomOut)) {
                    return;
                }
                _canZoomOut = value;
                NotifyOfPropertyChange(() => CanZoomOut);
            }
        }

        [Import]
        public BizKit.Data.Model.IFactory Factory { get; set; }

        public string GoToLocationText
        {
            get { return _goToLocationText; }
            set
            {
                if (value == _goToLocationText) {
                    return;
                }
                _goToLocationText = value;
                NotifyOfPropertyChange(() => GoToLocationText);
            }
        }

        public GridLayer GridLayer
        {
            get { return _gridLayer; }
            set
            {
                if (Equals(value, _gridLayer)) {
                    return;
                }
                _gridLayer = value;
                NotifyOfPropertyChange(() => GridLayer);
            }
        }

        public bool IsLive
        {
            get { return _isLive; }
            set
            {
                if (value.Equals(_isLive)) {
                    return;
                }
                _isLive = value;
                NotifyOfPropertyChange(() => IsLive);
            }
        }

        public bool IsSidePanelVisible
        {
            get { return _isSidePanelVisible; }
            set
            {
                if (value.Equals(_isSidePanelVisible)) {
                    return;
                }
                _isSidePanelVisible = value;
                NotifyOfPropertyChange(() => IsSidePanelVisible);
            }
        }

        public bool IsSlicerPanelVisible
        {
            get { return _isSlicerPanelVisible; }
            set
            {
                if (value.Equals(_isSlicerPanelVisible)) {
                    return;
                }
                _isSlicerPanelVisible = value;
                NotifyOfPropertyChange(() => IsSlicerPanelVisible);
            }
        }

        /// <summary>
        /// True only once a dimension is loaded and the slicer's MaxY is exactly 61.
        /// </summary>
        public bool IsYAtSeaLevel
        {
            get { return ProjectDimension != null && SlicerSettings.MaxY == 61; }
            // The assigned value is ignored and each set toggles. With MaxY 120, a set saves 120
            // and moves to 61, and the next set restores 120. If MaxY reached 61 by slicing, the
            // restored value is whatever was last saved.
            set
            {
                if (ProjectDimension == null) {
                    return;
                }

                if (SlicerSettings.MaxY == 61) {
                    SlicerSettings.MaxY = _lastYBeforeSeaLevel;
                } else {
                    _lastYBeforeSeaLevel = SlicerSettings.MaxY;
                    SlicerSettings.MaxY = 61;
                }
            }
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old map to the new one, so only the
        /// current map drives the timer and the zoom flags.
        /// </summary>
        public IMap Map
        {
            get { return _map; }
            set
            {
                if (Equals(value, _map)) {
                    return;
                }
                if (_map != null) {
                    _map.PropertyChanged -= MapOnPropertyChanged;
                }
                _map = value;
                if (_map != null) {
                    _map.PropertyChanged += MapOnPropertyChanged;
                }
                NotifyOfPropertyChange(() => Map);
            }
        }

        public MapViewModel MapViewModel { get; private set; }

        public Project Project { get; private set; }

        public ProjectDimension ProjectDimension { get; set; }

        public IRendererSettings RenderSettings { get; private set; }

        public MapTools.MapSidebarViewModel Sidebar { get; private set; }

        public SliceStore SliceStore { get; private set; }

        public ISlicerSettings SlicerSettings { get; private set; }

        public TerrainLayer TerrainLayer { get; private set; }

        public TerrainRenderer TerrainRenderer { get; private set; }

        public TerrainUpdater TerrainUpdater { get; private set; }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        /// <summary>
        /// The two panel-visibility properties feed UpdateHoldDb, so every notification for them
        /// recomputes HoldDb after the base notifies bindings.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "IsSlicerPanelVisible" || propertyName == "IsSidePanelVisible") {
                UpdateHoldDb();
            }
        }

        public void Configure(Configuration configuration)
        {
            Config = configuration;
        }

        /// <summary>
        /// Saves the current MaxY only when it is not already 61, so repeated calls keep the
        /// earlier height for restoring.
        /// </summary>
        public void GoSeaLevel()
        {
            if (SlicerSettings.MaxY != 61) {
                _lastYBeforeSeaLevel = SlicerSettings.MaxY;
            }
            SlicerSettings.MaxY = 61;
        }

        /// <summary>
        /// Parses an optional unit letter and two integers, converts them to a block position and
        /// centres the map there. Any text that does not parse is ignored without a message.
        /// </summary>
        public void GoToLocation()
        {
            if (GoToLocationText == null) {
                return;
            }
            var intext = GoToLocationText.Trim();
            if (intext.Length == 0) {
                return;
            }
            const string unitDefault = "b";
            var unit = unitDefault;
            // The prefix is case-sensitive: "r" is region, "c" is chunk, "b" or nothing is block.
            // An uppercase letter stays in the text and makes the first number fail to parse.
            if (intext.StartsWith("r") || intext.StartsWith("c") || intext.StartsWith("b")) {
                unit = intext.Substring(0, 1);
                intext = intext.Substring(1);
            }
            // "." is a separator too, so "1.5" reads as the two numbers 1 and 5. "-" is not a
            // separator, which keeps negative numbers intact.
            var textParts = intext.Split(new[] {' ', '\t', ',', ';', '/', '.'});
            var textCoords = textParts.Select(s1 => s1.Trim()).Where(s1 => !string.IsNullOrWhiteSpace(s1)).ToArray();
            // Empty pieces from consecutive separators are dropped first. For example, "c 10, -3"
            // becomes ["10", "-3"].
            if (textCoords.Length != 2) {
                return;
            }
            int coord1;
            int coord2;
            if (!Int32.TryParse(textCoords[0], out coord1) || !Int32.TryParse(textCoords[1], out coord2)) {
                return;
            }

            BlockPoint location;
            // Region and chunk input go to the centre of their block rect, while block input is
            // used as given. For example, "c 10, -3" goes to the centre of chunk (10, -3).
            switch (unit) {
                case "r":
                    var regionLocation = new RegionPoint(coord1, coord2);
                    var blockRect = regionLocation.ToBlockRect();
                    location = blockRect.Center;
                    break;
                case "c":
                    var chunkLocation = new ChunkPoint(coord1, coord2);
                    location = chunkLocation.ToBlockRect().Center;
                    break;
                default:
                    location = new BlockPoint(coord1, coord2);
                    break;
            }
            // The map's content plane is X by Z, so the block's Z becomes the point's Y.
            Map.ContentLocation = new Point(location.X, location.Z);
        }

        public void GoToLocationTextPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return) {
                GoToLocation();
                e.Handled = true;
            }
        }

        /// <summary>
        /// The cast holds because TerrainLayer always constructs its base with a TerrainTileSource.
        /// </summary>
        public void RefreshTiles()
        {
            ((TerrainTileSource)TerrainLayer.TileSource).RefreshTiles();
        }

        /// <summary>
        /// Changing MaxY fires SlicerSettingsOnPropertyChanged, which refreshes the tiles and
        /// re-notifies IsYAtSeaLevel.
        /// </summary>
        public void SliceDown()
        {
            SlicerSettings.MaxY -= 1;
        }

        public void SliceUp()
        {
            SlicerSettings.MaxY += 1;
        }

        public void ZoomIn()
        {
            Map.ZoomLevel += 1;
        }

        public void ZoomOut()
        {
            Map.ZoomLevel -= 1;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            if (TerrainUpdater != null) {
                TerrainUpdater.Start();
            }
        }

        /// <summary>
        /// The timer and the updater are stopped on every deactivation. Only when closing are the
        /// handlers detached, the children removed and the updater closed.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            _terrainUpdaterTimer.Stop();
            var terrainUpdater = TerrainUpdater;
            if (terrainUpdater != null) {
                terrainUpdater.Stop();
            }

            if (close) {
                 // detach events
                SlicerSettings.PropertyChanged -= SlicerSettingsOnPropertyChanged;
                RenderSettings.PropertyChanged -= RenderSettingsOnPropertyChanged;
                BlockFilterOptions.PropertyChanged -= BlockFilterOptionsOnPropertyChanged;
                Sidebar.PropertyChanged -= SidebarOnPropertyChanged;
                Sidebar.Map = null;

                Project = null;
                ProjectDimension = null;
                Config = null;
                Items.Remove(MapViewModel);
                Items.Remove(Sidebar);
                MapViewModel = null;
                Sidebar = null;
                // The updater is closed last, after its timer and handlers are gone, so nothing
                // can reach it afterward.
                if (terrainUpdater != null) {
                    terrainUpdater.Close();
                }
            }
            base.OnDeactivate(close);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            InitializeMap();
        }

        /// <summary>
        /// Each filter item starts enabled. Its display name uses "/" to show nesting, and its
        /// filter text is passed on unchanged.
        /// </summary>
        private void AddFilterItem(string displayName, string filterText)
        {
            var item = Factory.Create<IBlockFilterItem>();
            item.FilterText = filterText;
            item.IsEnabled = true;
            item.DisplayName = displayName;
            BlockFilterOptions.Items.Add(item);
        }

        private void BlockFilterOptionsOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsEnabled") {
                UpdateHoldDb();
            }
        }

        /// <summary>
        /// Construction order matters here. SliceStore is shared by the updater, the layer and the
        /// sidebar, so it must exist first. TerrainRenderer must exist before UpdateRenderOptions
        /// sets its Options.
        /// </summary>
        private void InitializeMap()
        {
            Contract.Requires(Config != null);
            Contract.Requires(Config.ProjectDimension != null);
            // The callback turns the current viewport into a block rect, or BlockRect.Empty when
            // the viewport has no size, and hands it to the updater.
            _terrainUpdaterTimer = new DispatcherTimer(TerrainUpdaterInterval, DispatcherPriority.Background, (sender, args) =>
            {
                // Stopping first makes each Start give exactly one update.
                _terrainUpdaterTimer.Stop();
                var map = Map;
                var terrainUpdater = TerrainUpdater;
                if (map == null || terrainUpdater == null) {
                    return;
                }
                // This is the same rect construction TerrainLayer.UpdateSources uses for its hold
                // area, so the updater's requested area matches the area the layer holds.
                terrainUpdater.RequestedBlockRect = map.ContentViewport.ViewportRect.IsEmpty
                    ? BlockRect.Empty
                    : new ContentViewport(map.ContentViewport.ContentLocation, 0, map.ContentViewport.ViewportRect.Size).ContentRect.ToBlockRect();
            }, Dispatcher.CurrentDispatcher);

            ProjectDimension = Config.ProjectDimension;
            Project = ProjectDimension.Project;
            SliceStore = new SliceStore(null);

            SlicerSettings = UnminedInstance.Factory.Create<ISlicerSettings>();
            // A dimension id of "DIM-1" starts slicing at MaxY 100, and any other at 255.
            SlicerSettings.MaxY = ProjectDimension.DimensionId == "DIM-1" ? 100 : 255;
            SlicerSettings.UseUndergroundXRay = true;
            SlicerSettings.PropertyChanged += SlicerSettingsOnPropertyChanged;

            const bool blockIdFilterIsEnabled = true;
            BlockFilterOptions = Factory.Create<IBlockFilterOptions>();
            BlockFilterOptions.IsEnabled = blockIdFilterIsEnabled;
            AddFilterItem("Vegetation", "#terrain.vegetation");
            AddFilterItem("Vegetation/Underbrush", "#terrain.vegetation.underbrush");
            AddFilterItem("Vegetation/Underbrush/Flower", "#terrain.vegetation.underbrush.flower");
            AddFilterItem("Snow", "#terrain.land.snow");
            AddFilterItem("Ice", "#terrain.land.ice");
            AddFilterItem("Water", "#terrain.land.water");
            AddFilterItem("Lava", "#terrain.land.lava");
            AddFilterItem("Artifical", "#terrain.artifical");
            AddFilterItem("Torch", "minecraft:torch");
            AddFilterItem("Clouds", "Natura:Cloud\n");
            BlockFilterOptions.PropertyChanged += BlockFilterOptionsOnPropertyChanged;

            // The updater reads the same slicer settings and block filter objects as the sidebar,
            // so edits there reach it directly.
            TerrainUpdater = new TerrainUpdater(
                ProjectDimension.Dimension,
                ProjectDimension.ChunkSource,
                ProjectDimension.DbStore,
                SliceStore,
                SlicerSettings,
                BlockFilterOptions,
                ProjectDimension.BlockInfoDictionary);

            TerrainRenderer = new TerrainRenderer();

            // Render settings
            RenderSettings = UnminedInstance.Factory.Create<IRendererSettings>();
            RenderSettings.PropertyChanged += RenderSettingsOnPropertyChanged;
            // TerrainLayer does not exist yet, and the IsActive check in UpdateRenderOptions keeps
            // this first call from reaching RefreshTiles.
            UpdateRenderOptions();

            // Layers are added in drawing order: background, terrain, a grid that starts hidden,
            // then navigation.
            var map = new Map();
            map.Layers.Add(new BackgroundLayer(256));

            TerrainLayer = new TerrainLayer(
                TerrainRenderer,
                null,
                ProjectDimension.Dimension,
                ProjectDimension.ChunkSource,
                SliceStore);
            map.Layers.Add(TerrainLayer);

            GridLayer = new GridLayer {Visible = false};
            map.Layers.Add(GridLayer);
            map.Layers.Add(new NavigationLayer());
            map.MaxZoomLevel = 6;
            Map = map;

            // MapViewModel and Sidebar come from the IoC container and are given the same map and
            // dimension objects as the layers.
            MapViewModel = IoC.Get<MapViewModel>();
            MapViewModel.Map = Map;
            MapViewModel.BlockInfoDictionary = ProjectDimension.BlockInfoDictionary;
            MapViewModel.BlockRenderer = UnminedInstance.GlobalBlockRenderer;

            Sidebar = IoC.Get<MapTools.MapSidebarViewModel>();
            Sidebar.ProjectDimension = ProjectDimension;
            Sidebar.TerrainRenderer = TerrainRenderer;
            Sidebar.SliceStore = SliceStore;
            Sidebar.SlicerSettings = SlicerSettings;
            Sidebar.RenderSettings = RenderSettings;
            Sidebar.BlockFilterOptions = BlockFilterOptions;
            Sidebar.Map = Map;
            Sidebar.PropertyChanged += SidebarOnPropertyChanged;

            Items.Add(Sidebar);

            UpdateCanZoom();
            // Runs after Map is assigned, so the subscribed handler already sees any property
            // changes this causes.
            SetupMapLocation(Map);

            Items.Add(MapViewModel);
        }

        /// <summary>
        /// Viewport moves are batched through the timer, and zoom changes refresh CanZoomIn and
        /// CanZoomOut.
        /// </summary>
        private void MapOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "ContentViewport") {
                _terrainUpdaterTimer.Start();
            }

            if (args.PropertyName == "ZoomLevel") {
                UpdateCanZoom();
            }
        }

        private void RenderSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateRenderOptions();
        }

        /// <summary>
        /// The world's spawn point is the default, or 0,0 if it is absent. A player position found
        /// in the world properties overrides it.
        /// </summary>
        private void SetupMapLocation(IMap map)
        {
            // start at first player or spawn
            var locationX = TagAccessor.GetAsDoubleDef(Project.World.WorldProperties.Nbt, "Data/SpawnX", 0d);
            var locationY = TagAccessor.GetAsDoubleDef(Project.World.WorldProperties.Nbt, "Data/SpawnZ", 0d);
            var posList = TagFinder.FindTag<TagNodeList>(Project.World.WorldProperties.Nbt, "Data/Player/Pos");
            // Elements 0 and 2 of the position list are taken as X and Z, matching the X/Z point
            // that ContentLocation expects.
            if (posList != null) {
                locationX = TagAccessor.GetAsDouble(posList.Nodes[0]);
                locationY = TagAccessor.GetAsDouble(posList.Nodes[2]);
            }
            // The casts truncate toward zero, so -3.7 becomes -3.
            map.ContentLocation = new Point((int)locationX, (int)locationY);
        }

        private void SidebarOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == "ActiveItem") {
                UpdateHoldDb();
            }
        }

        /// <summary>
        /// Any slicer property change, not only MaxY, redraws all tiles.
        /// </summary>
        private void SlicerSettingsOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            NotifyOfPropertyChange(() => IsYAtSeaLevel);
            RefreshTiles();
        }

        /// <summary>
        /// Zooming in is allowed only below the MaxZoomLevel of 6 set in InitializeMap. Zooming out
        /// is allowed only above the map's MinZoomLevel.
        /// </summary>
        private void UpdateCanZoom()
        {
            CanZoomOut = Map.ZoomLevel > Map.MinZoomLevel;
            CanZoomIn = Map.ZoomLevel < Map.MaxZoomLevel;
        }

        /// <summary>
        /// HoldDb is true when the slicer panel is visible, or when the side panel is visible and
        /// its block filter is active. It is recomputed on panel visibility, filter IsEnabled and
        /// sidebar ActiveItem changes.
        /// </summary>
        private void UpdateHoldDb()
        {
            if (TerrainUpdater == null) {
                return;
            }
            TerrainUpdater.HoldDb = IsSlicerPanelVisible
                                    ||
                                    (Sidebar != null && IsSidePanelVisible && Sidebar.BlockFilter.IsActive);
        }

        /// <summary>
        /// Rebuilds the renderer options from the dimension's block info, the current render
        /// settings and every global stylesheet. It does nothing until a dimension is loaded.
        /// </summary>
        private void UpdateRenderOptions()
        {
            if (ProjectDimension == null) {
                return;
            }
            var optionsGenerator = new Core.Stylesheets.TerrainRenderOptionsGenerator(
                ProjectDimension.BlockInfoDictionary,
                UnminedInstance.Factory,
                RenderSettings);
            optionsGenerator.WithStyleSheets(UnminedInstance.GlobalStylesheetStore.Items.Select(entity => entity.Entity));

            var options = optionsGenerator.Generate();

            TerrainRenderer.Options = options;

            // Existing tiles are redrawn only while the screen is active.
            if (IsActive) {
                RefreshTiles();
            }
        }

        /// <summary>
        /// Carries the dimension to preview from Configure into InitializeMap.
        /// </summary>
        public class Configuration
        {
            public ProjectDimension ProjectDimension;
        }
    }
}
