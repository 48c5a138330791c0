/*
 * Builds the map sidebar's tool screens and keeps one of them active at a time. On initialization
 * it resolves each screen from the IoC container and gives it the shared dimension, renderer,
 * slicer settings, filter options, map or render settings. The navigation screen is activated, and
 * the rest are added to Items without being activated. It also watches ActiveItem changes and
 * switches the renderer's highlight mode on only while the block finder screen is active. Map,
 * ProjectDimension, TerrainRenderer, SlicerSettings, BlockFilterOptions and RenderSettings must be
 * assigned before initialization.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Slice;
using Unmined.WpfApp.Screens.MapTools.Blocks;
using Unmined.WpfApp.Screens.MapTools.BlockFilter;
using Unmined.WpfApp.Screens.MapTools.BlockFinder;
using Unmined.WpfApp.Screens.MapTools.Export;
using Unmined.WpfControls.Map.Infrastructure;

namespace Unmined.WpfApp.Screens.MapTools
{
    public class MapSidebarViewModel : Conductor<IScreen>.Collection.OneActive
    {
        private ProjectDimension _projectDimension;
        private SliceStore _sliceStore;
        private TerrainRenderer _terrainRenderer;
        private ISlicerSettings _slicerSettings;
        public BlockFilterViewModel BlockFilter { get; set; }
        public GoogleMapsViewModel GoogleMaps { get; set; }
        public ProjectDimension ProjectDimension
        {
            get { return _projectDimension; }
            set
            {
                if (Equals(value, _projectDimension)) return;
                _projectDimension = value;
                NotifyOfPropertyChange(() => ProjectDimension);
            }
        }

        public SaveImageViewModel SaveImage { get; set; }
        public SliceStore SliceStore
        {
            get { return _sliceStore; }
            set
            {
                if (Equals(value, _sliceStore)) return;
                _sliceStore = value;
                NotifyOfPropertyChange(() => SliceStore);
            }
        }

        public TerrainRenderer TerrainRenderer
        {
            get { return _terrainRenderer; }
            set
            {
                if (Equals(value, _terrainRenderer)) return;
                _terrainRenderer = value;
                NotifyOfPropertyChange(() => TerrainRenderer);
            }
        }

        /// <summary>
        /// Every property notification passes through this override, and only the "ActiveItem" name
        /// causes extra work. ActivateItem in OnInitialize raises this notification, so
        /// RenderSettings must already be set at that point.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "ActiveItem")
                RenderSettings.HighlightMode = ActiveItem == BlockFinder;
        }

        public IRendererSettings RenderSettings { get; set; }

        public ISlicerSettings SlicerSettings
        {
            get { return _slicerSettings; }
            set
            {
                if (Equals(value, _slicerSettings)) return;
                _slicerSettings = value;
                NotifyOfPropertyChange(() => SlicerSettings);
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The navigation screen receives the map and dimension here, before it is activated
            // below.
            NavigationViewModel = IoC.Get<MapNavigationViewModel>();
            NavigationViewModel.Map = Map;
            NavigationViewModel.ProjectDimension = ProjectDimension;

            // Export screens receive their dependencies before they are added to Items.
            // GoogleMapsViewModel reads ProjectDimension in its own OnInitialize.
            SaveImage = IoC.Get<SaveImageViewModel>();
            SaveImage.ProjectDimension = ProjectDimension;
            SaveImage.TerrainRenderer = TerrainRenderer;
            SaveImage.DbStore = ProjectDimension.DbStore;
            SaveImage.Regions = ProjectDimension.Dimension;
            SaveImage.SlicerSettings = SlicerSettings;
            SaveImage.BlockFilterOptions = BlockFilterOptions;

            GoogleMaps = IoC.Get<GoogleMapsViewModel>();
            GoogleMaps.SlicerSettings = SlicerSettings;
            GoogleMaps.TerrainRenderer = TerrainRenderer;
            GoogleMaps.ProjectDimension = ProjectDimension;
            GoogleMaps.BlockFilterOptions = BlockFilterOptions;

            BlockFilter = IoC.Get<BlockFilterViewModel>();
            BlockFilter.BlockFilterOptions = BlockFilterOptions;

            // The block list gets the dimension's block dictionary and the project instance's
            // global block renderer.
            BlocksViewModel = IoC.Get<LevelBlocksViewModel>();
            BlocksViewModel.BlockInfoDictionary = ProjectDimension.BlockInfoDictionary;
            BlocksViewModel.BlockRenderer = ProjectDimension.Project.UnminedInstance.GlobalBlockRenderer;

            SettingsViewModel = IoC.Get<MapSettingsViewModel>();
            SettingsViewModel.RenderSettings = RenderSettings;

            // Navigation is activated first, so it is the active screen when the sidebar opens.
            // The screens added after it are only listed and become active when the user selects
            // them.
            ActivateItem(NavigationViewModel);

            // BlockFinder is not created or added here, so it must be assigned and added elsewhere
            // before highlight mode can turn on.
            Items.Add(BlockFilter);
            Items.Add(SaveImage);
            Items.Add(GoogleMaps);
            Items.Add(BlocksViewModel);
            Items.Add(SettingsViewModel);
        }

        public LevelBlocksViewModel BlocksViewModel { get; set; }
        public MapSettingsViewModel SettingsViewModel { get; set; }

        public IMap Map { get; set; }
        public MapNavigationViewModel NavigationViewModel { get; set; }
        public IBlockFilterOptions BlockFilterOptions { get; set; }

        [Import] public IFactory Factory { get; set; }
        public BlockFinderViewModel BlockFinder { get; set; }
    }
}
