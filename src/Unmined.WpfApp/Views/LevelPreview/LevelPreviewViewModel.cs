/*
 * Hosts the map preview for one dimension of a world and keeps it in step with its settings.
 * Assigning Project rebuilds everything inside the NotifyOfPropertyChange override. That rebuild
 * picks the dimension, builds a terrain renderer from the enabled global stylesheets, assembles
 * the map's layers around the player or spawn point, and replaces the TerrainUpdater. Map viewport
 * changes feed the updater the block area to load, slice option changes redraw tiles, and
 * activation starts and stops the updater. OnInitialize reads ProjectDimension without a null
 * check, so a Project with a usable dimension must be set before the screen is first initialized.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Core.Render.Satellite;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Stylesheets;
using Unmined.Minecraft;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;
using Unmined.WpfApp.Misc;
using Unmined.WpfApp.TerrainMap;
using Unmined.WpfApp.Views.MapTools;
using Unmined.WpfControls.Map;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.WpfControls.Map.Model;
using Conductor = Caliburn.Micro.Conductor<Caliburn.Micro.Screen>;

namespace Unmined.WpfApp.Views.LevelPreview
{
    public class LevelPreviewViewModel : Conductor
    {
        private bool _canZoomIn;
        private bool _canZoomOut;
        private string _dimensionId;
        private GridLayer _gridLayer;
        private bool _isLive;
        private bool _isSidePanelVisible = false;
        /// <summary>
        /// Holds the height saved before jumping to 61, which is restored when IsYAtSeaLevel is
        /// toggled back; it is 0 until first saved.
        /// </summary>
        private int _lastYBeforeSeaLevel;
        private IMap _map;
        private MapViewModel _mapView;
        private bool _nightMode;
        private Project _project;
        private ProjectDimension _projectDimension;
        private MapSidebarViewModel _sidebar;
        private bool _transparentUnderground;

        public bool CanZoomIn
        {
            get { return _canZoomIn; }
            set
            {
                if (value.Equals(_canZoomIn)) return;
                _canZoomIn = value;
                NotifyOfPropertyChange(() => CanZoomIn);
            }
        }

        public bool CanZoomOut
        {
            get { return _canZoomOut; }
            set
            {
                if (value.Equals(_canZoomOut)) return;
                _canZoomOut = value;
                NotifyOfPropertyChange(() => CanZoomOut);
            }
        }

        public string DimensionId
        {
            get { return _dimensionId; }
            set
            {
                if (value == _dimensionId) return;
                _dimensionId = value;
                NotifyOfPropertyChange(() => DimensionId);
            }
        }

        [Import]
        public IFactory Factory { get; set; }

        public GridLayer GridLayer
        {
            get { return _gridLayer; }
            set
            {
                if (Equals(value, _gridLayer)) return;
                _gridLayer = value;
                NotifyOfPropertyChange(() => GridLayer);
            }
        }

        public bool IsLive
        {
            get { return _isLive; }
            set
            {
                if (value.Equals(_isLive)) return;
                _isLive = value;
                NotifyOfPropertyChange(() => IsLive);
            }
        }

        public bool IsSidePanelVisible
        {
            get { return _isSidePanelVisible; }
            set
            {
                if (value.Equals(_isSidePanelVisible)) return;
                _isSidePanelVisible = value;
                NotifyOfPropertyChange(() => IsSidePanelVisible);
            }
        }

        /// <summary>
        /// Works as a toggle: the assigned value is ignored, and each set flips MaxY between 61 and
        /// the saved height, so 100 becomes 61 and then 100 again. Change notification comes from
        /// the slice options handler.
        /// </summary>
        public bool IsYAtSeaLevel
        {
            get
            {
                return ProjectDimension != null && ProjectDimension.SliceOptions.MaxY == 61;
            }
            set
            {
                if (ProjectDimension == null) return;

                if (ProjectDimension.SliceOptions.MaxY == 61)
                {
                    ProjectDimension.SliceOptions.MaxY = _lastYBeforeSeaLevel;
                }
                else
                {
                    _lastYBeforeSeaLevel = ProjectDimension.SliceOptions.MaxY;
                    ProjectDimension.SliceOptions.MaxY = 61;
                }
            }
        }

        public IMap Map
        {
            get { return _map; }
            // Moves the PropertyChanged subscription from the old map to the new one, so only the
            // current map drives the updater and the zoom flags, and hands the map to MapView.
            set
            {
                if (Equals(value, _map)) return;
                if (_map != null)
                    ((INotifyPropertyChanged) _map).PropertyChanged -= MapOnPropertyChanged;
                _map = value;
                if (_map != null)
                    ((INotifyPropertyChanged) _map).PropertyChanged += MapOnPropertyChanged;
                NotifyOfPropertyChange(() => Map);
                if (MapView != null)
                    MapView.Map = Map;
            }
        }

        public MapViewModel MapView
        {
            get { return _mapView; }
            set
            {
                if (Equals(value, _mapView)) return;
                _mapView = value;
                NotifyOfPropertyChange(() => MapView);
            }
        }

        public bool NightMode
        {
            get { return _nightMode; }
            set
            {
                if (value.Equals(_nightMode)) return;
                _nightMode = value;
                NotifyOfPropertyChange(() => NightMode);
            }
        }

        public Project Project
        {
            get { return _project; }
            set
            {
                if (Equals(value, _project)) return;
                _project = value;
                NotifyOfPropertyChange(() => Project);
            }
        }

        public ProjectDimension ProjectDimension
        {
            get { return _projectDimension; }
            // Moves the slice options subscription along with the dimension, so tile redraws
            // follow only the current one.
            set
            {
                if (Equals(value, _projectDimension)) return;
                if (_projectDimension != null)
                    ((INotifyPropertyChanged) _projectDimension.SliceOptions).PropertyChanged -=
                        OnSliceOptionsPropertyChanged;
                _projectDimension = value;
                if (_projectDimension != null)
                    ((INotifyPropertyChanged) _projectDimension.SliceOptions).PropertyChanged +=
                        OnSliceOptionsPropertyChanged;
                NotifyOfPropertyChange(() => ProjectDimension);
            }
        }

        public MapSidebarViewModel Sidebar
        {
            get { return _sidebar; }
            set
            {
                if (Equals(value, _sidebar)) return;
                _sidebar = value;
                NotifyOfPropertyChange(() => Sidebar);
            }
        }

        public TerrainLayer TerrainLayer { get; set; }

        public TerrainRenderer TerrainRenderer { get; set; }

        public TerrainUpdater TerrainUpdater { get; private set; }

        public bool TransparentUnderground
        {
            get { return _transparentUnderground; }
            set
            {
                if (value.Equals(_transparentUnderground)) return;
                _transparentUnderground = value;
                NotifyOfPropertyChange(() => TransparentUnderground);
            }
        }

        [Import]
        public UnminedInstance UnminedInstance { get; set; }

        /// <summary>
        /// Project's setter reaches this override through Caliburn's expression overload, so
        /// assigning Project runs the whole rebuild below.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "Project")
            {
                // A set DimensionId is used only if the world lists it; otherwise the first listed
                // dimension is taken. With no project or no match, the map is torn down and the
                // updater stopped.
                string d = Project != null
                               ? (!string.IsNullOrWhiteSpace(DimensionId)
                                      ? Project.World.EnumDimensionIds().FirstOrDefault(s => s == DimensionId)
                                      : Project.World.EnumDimensionIds().FirstOrDefault())
                               : null;
                if (string.IsNullOrWhiteSpace(d))
                {
                    Map = null;
                    if (MapView != null) MapView.Map = null;
                    ProjectDimension = null;
                    TerrainLayer = null;
                    if (TerrainUpdater != null) TerrainUpdater.Stop();
                    TerrainUpdater = null;
                    return;
                }

                ProjectDimension pd = Project.GetDimension(d);

                // Despite its name, factory is the renderer, and its options come from the
                // stylesheets enabled in the global store.
                var factory = new TerrainRenderer();
                var stylesheetOptionsGenerator = new TerrainRenderOptionsGenerator(pd.BlockInfoDictionary, Factory, Factory.Create<IRendererSettings>());
                stylesheetOptionsGenerator.WithStyleSheets(UnminedInstance.GlobalStylesheetStore.Items.Where(entity => entity.IsEnabled).Select(i => i.Entity));
                factory.Options = stylesheetOptionsGenerator.Generate();

                TerrainRenderer = factory;

                // Night and underground settings made before a project was loaded are carried into
                // the new renderer here.
                TerrainRenderer.Options.NightMode = NightMode;
                TerrainRenderer.Options.DarkUnderground = !TransparentUnderground;

                SatelliteRenderer satelliteRenderer = null;

                var map = new Map();

                // Centres on the player's position when the world records one, otherwise on the
                // spawn point, defaulting to 0. Pos is x, y, z, so nodes 0 and 2 are used: Pos
                // (12.7, 64, -3.2) centres at (12, -3), because the int cast cuts toward zero.
                double spawnX = TagAccessor.GetAsDoubleDef(Project.World.WorldProperties.Nbt, "Data/SpawnX", 0);
                double spawnZ = TagAccessor.GetAsDoubleDef(Project.World.WorldProperties.Nbt, "Data/SpawnZ", 0);

                var position = TagFinder.FindTag<TagNodeList>(Project.World.WorldProperties.Nbt, "Data/Player/Pos");
                if (position != null)
                {
                    spawnX = TagAccessor.GetAsDouble(position.Nodes[0]);
                    spawnZ = TagAccessor.GetAsDouble(position.Nodes[2]);
                }

                map.ContentLocation = new Point((int) spawnX, (int) spawnZ);

                // Layers are added with the background first, then terrain, grid and navigation.
                map.Layers.Add(new BackgroundLayer(256));

                var terrainLayer = new TerrainLayer(
                    factory,
                    satelliteRenderer,
                    pd.Dimension,
                    pd.ChunkSource,
                    pd.SliceStore);
                map.Layers.Add(terrainLayer);
                TerrainLayer = terrainLayer;

                // The grid layer starts hidden and stays reachable through GridLayer.
                GridLayer = new GridLayer
                {
                    Visible = false
                };
                map.Layers.Add(GridLayer);

                map.Layers.Add(new NavigationLayer());

                map.MaxZoomLevel = 6;

                Map = map;

                // MapView and Sidebar exist only after OnInitialize, which wires them itself;
                // these branches cover a Project set after initialization.
                if (MapView != null)
                {
                    MapView.BlockInfoDictionary = pd.BlockInfoDictionary;
                    MapView.Map = Map;
                }
                
                ProjectDimension = pd;

                if (Sidebar != null)
                {
                    Sidebar.ProjectDimension = pd;
                    Sidebar.SliceStore = ProjectDimension.SliceStore;
                    Sidebar.DbStore = ProjectDimension.DbStore;
                    Sidebar.Regions = ProjectDimension.Dimension;
                    Sidebar.TerrainRenderer = TerrainRenderer;
                }

                // The old updater is stopped before it is replaced. The new one starts now only if
                // the screen is active; otherwise OnActivate starts it.
                if (TerrainUpdater != null) TerrainUpdater.Stop();
                TerrainUpdater = new TerrainUpdater(
                    ProjectDimension.Dimension, 
                    ProjectDimension.ChunkSource, 
                    ProjectDimension.DbStore, 
                    ProjectDimension.SliceStore,
                    ProjectDimension.SliceOptions, 
                    Factory.Create<IBlockFilterOptions>(),
                    ProjectDimension.BlockInfoDictionary);
                if (IsActive)
                    TerrainUpdater.Start();

                // Set once here because the zoom handler runs only when ZoomLevel changes; with
                // MaxZoomLevel 6, CanZoomIn stays true below level 6.
                CanZoomOut = Map.ZoomLevel > Map.MinZoomLevel;
                CanZoomIn = Map.ZoomLevel < Map.MaxZoomLevel;
            }

            // Before initialization these two settings are only stored; afterwards they are pushed
            // into the renderer and the existing tiles are redrawn.
            if (IsInitialized)
            {
                if (propertyName == "NightMode"
                    || propertyName == "TransparentUnderground")
                {
                    TerrainRenderer.Options.NightMode = NightMode;
                    TerrainRenderer.Options.DarkUnderground = !TransparentUnderground;
                    (((TileLayer) TerrainLayer).TileSource as TerrainTileSource).RefreshTiles();
                }
            }
        }

        /// <summary>
        /// Saves the current height only when it is not already 61, so a repeated call keeps the
        /// earlier height for IsYAtSeaLevel to restore.
        /// </summary>
        public void GoSeaLevel()
        {
            if (ProjectDimension.SliceOptions.MaxY != 61) _lastYBeforeSeaLevel = ProjectDimension.SliceOptions.MaxY;
            ProjectDimension.SliceOptions.MaxY = 61;
        }

        /// <summary>
        /// Requires TerrainLayer to be a TileLayer whose source is a TerrainTileSource.
        /// </summary>
        public void RefreshTiles()
        {
            (((TileLayer) TerrainLayer).TileSource as TerrainTileSource).RefreshTiles();
        }

        /// <summary>
        /// Moves the top of the slice by one block, and the slice options handler then redraws the
        /// tiles.
        /// </summary>
        public void SliceDown()
        {
            ProjectDimension.SliceOptions.MaxY -= 1;
        }

        public void SliceUp()
        {
            ProjectDimension.SliceOptions.MaxY += 1;
        }

        /// <summary>
        /// CanZoomIn and CanZoomOut are updated by the map's ZoomLevel notification, not here.
        /// </summary>
        public void ZoomIn()
        {
            Map.ZoomLevel += 1;
        }

        public void ZoomOut()
        {
            Map.ZoomLevel -= 1;
        }

        /// <summary>
        /// The updater runs only while the screen is active.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();
            if (TerrainUpdater != null)
                TerrainUpdater.Start();
        }

        /// <summary>
        /// Stops the updater on every deactivation, not only on close, before the base deactivation
        /// runs.
        /// </summary>
        protected override void OnDeactivate(bool close)
        {
            if (TerrainUpdater != null)
                TerrainUpdater.Stop();
            // On close, clearing Project tears down the map and stops the updater through the
            // override above.
            if (close)
            {
                Project = null;
                ProjectDimension = null;
            }
            base.OnDeactivate(close);
        }

        /// <summary>
        /// Sidebar.ConductWith(this) ties the sidebar's activation and closing to this screen, and
        /// MapView becomes the active item shown.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            MapView = Caliburn.Micro.IoC.Get<MapViewModel>();
            MapView.Map = Map;
            MapView.BlockInfoDictionary = ProjectDimension.BlockInfoDictionary;
            Sidebar = Caliburn.Micro.IoC.Get<MapSidebarViewModel>();
            Sidebar.ProjectDimension = ProjectDimension;
            Sidebar.TerrainRenderer = TerrainRenderer;
            Sidebar.SliceStore = ProjectDimension.SliceStore;
            Sidebar.DbStore = ProjectDimension.DbStore;
            Sidebar.Regions = ProjectDimension.Dimension;
            Sidebar.ConductWith(this);
            ActiveItem = MapView;
        }

        private void MapOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The updater is asked for the blocks under the viewport. A new ContentViewport built
            // from the current location and size, with 0 as its middle argument, gives a
            // ContentRect that ToBlockRect rounds out to whole blocks. An empty viewport requests
            // BlockRect.Empty.
            if (args.PropertyName == "ContentViewport")
            {
                IMap map = Map;
                TerrainUpdater terrainUpdater = TerrainUpdater;
                if (map == null || terrainUpdater == null)
                    return;
                terrainUpdater.RequestedBlockRect = !map.ContentViewport.ViewportRect.IsEmpty
                                                   ? new ContentViewport(map.ContentViewport.ContentLocation, 0,
                                                                         map.ContentViewport.ViewportRect.Size).
                                                         ContentRect.ToBlockRect()
                                                   : Minecraft.Geometry.BlockRect.Empty;
            }
            if (args.PropertyName == "ZoomLevel")
            {
                CanZoomOut = Map.ZoomLevel > Map.MinZoomLevel;
                CanZoomIn = Map.ZoomLevel < Map.MaxZoomLevel;
            }
        }

        /// <summary>
        /// Any slice option change, such as MaxY, re-evaluates IsYAtSeaLevel and redraws the tiles.
        /// </summary>
        private void OnSliceOptionsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            NotifyOfPropertyChange(() => IsYAtSeaLevel);

            RefreshTiles();
        }
    }
}
