/*
 * Composes the map sidebar's view models through Composition, gives each one the properties the
 * sidebar sets, activates it and checks what it shows or writes. All tests share one dimension
 * opened from TestWorld.Create(). The WebExport helper wires an export with a renderer built from
 * default renderer settings; Generate then runs in the background, and the tests poll Generating
 * until it turns false. Each export writes to its own fresh temporary folder.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BizKit.Data.Model;
using Caliburn.Micro;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Stylesheets;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.WpfApp.Screens.MapTools;
using Unmined.WpfApp.Screens.MapTools.Export;
using Unmined.WpfApp.TerrainMap;
using Unmined.WpfControls.Map.Model;
using Xunit;

namespace Unmined.Tests.Program
{
    // The map's sidebar screens, composed and given their parts as the sidebar gives them.
    public class MapToolsTests
    {
        private static readonly ProjectDimension Dimension = Composition.Get<UnminedInstance>().GetProject(TestWorld.Create()).GetDimension(".");

        [Fact]
        public void TheNavigationPanelShowsTheWorldAndGoesToItsPlaces()
        {
            // X -1.5 floors to block -2, which gives chunk -1 (floor of -2/16) and region -1
            // (floor of -2/512); Z 600 gives chunk 37 (600/16 = 37.5) and region 1 (600/512 ≈
            // 1.17).
            var map = new Map { ContentLocation = new Point(-1.5, 600) };
            var navigation = Composition.Get<MapNavigationViewModel>();
            navigation.Map = map;
            navigation.ProjectDimension = Dimension;
            Composition.Activate(navigation);

            Assert.Equal(new BlockPoint(-2, 600), navigation.BlockPosition);
            Assert.Equal(new ChunkPoint(-1, 37), navigation.ChunkPosition);
            Assert.Equal(new RegionPoint(-1, 1), navigation.RegionPosition);
            // Seed, generator name and version are read from the world's level data once
            // ProjectDimension is set and the screen is activated.
            Assert.Equal(new[] { "12345", "default", "1" }, new[] { navigation.LevelSeed, navigation.GeneratorName, navigation.GeneratorVersion });
            navigation.GoToSpawnPosition();
            Assert.Equal(new Point(8, -8), map.ContentLocation);
            navigation.GoToPlayerPosition();
            Assert.Equal(new Point(20, -31), map.ContentLocation);
        }

        [Fact]
        public void TheWebExportWritesTheTilesAndThePage()
        {
            // A new GUID per run keeps tiles from earlier runs from being counted by the file
            // asserts below.
            var folder = Path.Combine(Path.GetTempPath(), "unmined-web-" + System.Guid.NewGuid().ToString("N"));
            var export = WebExport(folder);

            export.Generate();
            Composition.WaitFor(() => !export.Generating);

            Assert.True(export.Done);
            var tiles = Directory.GetFiles(Path.Combine(folder, "tiles"), "*.jpg", SearchOption.AllDirectories);
            Assert.Equal(20, tiles.Length);
            // When the export completes, the progress counter must equal its maximum, with both
            // matching the 20 tiles on disk.
            Assert.Equal(new[] { 20, 20 }, new[] { export.RenderProgress, export.RenderProgressMax });
            var options = File.ReadAllLines(Path.Combine(folder, "unmined.options.js"));
            Assert.Contains("var minZoom = -1", options);
            Assert.Contains("var minRegionX = -1", options);
            Assert.Contains("var maxRegionZ = 0", options);
            Assert.True(File.Exists(Path.Combine(folder, "unmined.js")));
            Assert.True(File.Exists(Path.Combine(folder, "index.html")));
        }

        [Fact]
        public void AnAbortedWebExportStopsWithoutThePage()
        {
            var folder = Path.Combine(Path.GetTempPath(), "unmined-web-" + System.Guid.NewGuid().ToString("N"));
            var export = WebExport(folder);
            var gate = new ManualResetEventSlim();
            // One task per processor is queued on the tile scheduler, each blocked on the gate, so
            // Abort is called while these tasks still hold it; Set then releases them and lets the
            // aborted export finish.
            for (var i = 0; i < System.Environment.ProcessorCount; i++)
                Task.Factory.StartNew(gate.Wait, CancellationToken.None, TaskCreationOptions.None, TerrainTileSource.BackgroundTaskScheduler);
            export.Generate();
            export.Abort();
            gate.Set();
            Composition.WaitFor(() => !export.Generating);
            Assert.False(export.Generating);

            // On the second run, the handler aborts at the first progress change, so the test
            // expects exactly one tile and no index.html. The handler stays attached afterwards.
            export.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "RenderProgress") export.Abort();
            };

            export.Generate();
            Composition.WaitFor(() => !export.Generating);

            Assert.False(export.Done);
            Assert.Single(Directory.GetFiles(Path.Combine(folder, "tiles"), "*.jpg", SearchOption.AllDirectories));
            Assert.False(File.Exists(Path.Combine(folder, "index.html")));
        }

        [Fact]
        public void TheImageExportIsSizedAndGivenTheSlices()
        {
            // SaveImage is assigned before SliceStore, and the sidebar is expected to pass its
            // SliceStore down to that child instance.
            var sidebar = Composition.Get<WpfApp.Views.MapTools.MapSidebarViewModel>();
            sidebar.SaveImage = Composition.Get<WpfApp.Views.MapTools.SaveImageViewModel>();
            sidebar.SliceStore = new SliceStore(null);
            Assert.Same(sidebar.SliceStore, sidebar.SaveImage.SliceStore);

            var image = Composition.Get<SaveImageViewModel>();
            image.RegionRect = new RegionRect(0, 0, 50, 50);
            Assert.Equal(2621, image.MemoryRequired);
        }

        private static GoogleMapsViewModel WebExport(string folder)
        {
            // MinZoom and OutputFolder are set after Activate, so any values the screen sets while
            // activating are overridden.
            var factory = Composition.Get<IFactory>();
            var generator = new TerrainRenderOptionsGenerator(Dimension.BlockInfoDictionary, factory, factory.Create<IRendererSettings>());
            var export = Composition.Get<GoogleMapsViewModel>();
            export.ProjectDimension = Dimension;
            export.SlicerSettings = Dimension.SliceOptions;
            export.BlockFilterOptions = factory.Create<IBlockFilterOptions>();
            export.TerrainRenderer = new TerrainRenderer { Options = generator.Generate() };
            Composition.Activate(export);
            export.MinZoom = 1;
            export.OutputFolder = folder;
            return export;
        }
    }
}
