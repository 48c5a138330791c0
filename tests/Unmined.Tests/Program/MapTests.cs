/*
 * Runs the map's terrain pipeline over a world from TestWorld.Create() and checks the slice
 * heights it produces. Each test starts a TerrainUpdater that fills a SliceStore with slices of
 * the shared dimension. The test then polls with Composition.WaitFor until a column's top Y
 * reaches the expected height, and asserts on it. The filter and slicer settings objects stay live
 * after the updater starts, so changing them mid-test is expected to re-slice. An updater that is
 * started must be stopped; most tests do this in a finally block.
 */
using System.IO;
using System.Linq;
using System.Threading;
using BizKit.Data.Model;
using Unmined.Core.Instance;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Stylesheets;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.WpfApp.Screens.MapTools.BlockFilter;
using Unmined.WpfApp.TerrainMap;
using Xunit;

namespace Unmined.Tests.Program
{
    // The map's pipeline (terrain updater, stores, terrain tiles), joined as the level preview joins it.
    public class MapTests
    {
        private static readonly IFactory Factory = Composition.Get<IFactory>();
        /// <summary>
        /// The project and its "." dimension are opened once and shared by every test in the class,
        /// so all updaters read the same chunk source and DB store.
        /// </summary>
        private static readonly ProjectDimension Dimension = Composition.Get<UnminedInstance>().GetProject(TestWorld.Create()).GetDimension(".");

        [Fact]
        public void TheUpdaterSlicesTheRequestedAreaAndSlicesAgainWhenTheCutMoves()
        {
            var slicer = Slicer();
            var slices = new SliceStore(null);
            var updater = Start(slicer, Factory.Create<IBlockFilterOptions>(), slices);
            try
            {
                // The first wait covers loading and slicing chunk (0,0); until that chunk is in
                // the store, TopY returns -2 and the condition stays false.
                Composition.WaitFor(() => TopY(slices, 0, 0) == 63);
                Assert.Equal(63, TopY(slices, 0, 0));
                // A non-default timestamp in the DB store shows the updater also wrote the tile
                // there, not only into the in-memory SliceStore.
                Assert.NotEqual(default(System.DateTime), Dimension.DbStore.GetTileTimestamp(new IntPoint(0, 0)));

                // unchanged settings give another updater the stored tile's hash
                var again = new SliceStore(null);
                // A fresh SliceStore with equal slicer and filter settings must end up with the
                // same tile hash as the first store, which the assert below checks.
                var second = Start(slicer, Factory.Create<IBlockFilterOptions>(), again);
                Composition.WaitFor(() => TopY(again, 0, 0) == 63);
                var hash = again.GetTileHash(new IntPoint(0, 0));
                // The second updater is stopped before the assert, so a failed comparison does not
                // leave it running.
                second.Stop();
                Assert.Equal(slices.GetTileHash(new IntPoint(0, 0)), hash);

                // The slicer settings object is shared with the running updater, so lowering MaxY
                // here is expected to trigger a re-slice; the test then waits for the top at (0,0)
                // to become 19.
                slicer.MaxY = 40;
                Composition.WaitFor(() => TopY(slices, 0, 0) == 19);
                Assert.Equal(19, TopY(slices, 0, 0));
            }
            finally
            {
                // Stopping in finally keeps a failed assertion from leaving a background updater
                // working on the shared dimension.
                updater.Stop();
            }
        }

        [Fact]
        public void BlockFiltersAddedEditedAndRemovedChangeTheSlices()
        {
            var filter = Factory.Create<IBlockFilterOptions>();
            var slices = new SliceStore(null);
            var updater = Start(Slicer(), filter, slices);
            try
            {
                Composition.WaitFor(() => TopY(slices, 4, 4) == 64);
                filter.IsEnabled = true;
                var item = Factory.Create<IBlockFilterItem>();
                item.FilterText = "#terrain.vegetation";
                // Adding an item to the enabled filter is expected to lower the top at block (4,4)
                // from 64 to 63.
                filter.Items.Add(item);
                Composition.WaitFor(() => TopY(slices, 4, 4) == 63);
                Assert.Equal(63, TopY(slices, 4, 4));

                item.FilterText = "minecraft:torch";
                // Editing only the item's text is expected to re-slice: (4,4) goes back to 64
                // while (2,3) reads 63.
                Composition.WaitFor(() => TopY(slices, 4, 4) == 64 && TopY(slices, 2, 3) == 63);
                Assert.Equal(new[] { 64, 63 }, new[] { TopY(slices, 4, 4), TopY(slices, 2, 3) });

                item.IsEnabled = true;
                // Toggling IsEnabled on the item is expected to change (2,3) from 63 to 64.
                Composition.WaitFor(() => TopY(slices, 2, 3) == 64);
                Assert.Equal(64, TopY(slices, 2, 3));

                var itemViewModel = Composition.Get<BlockFilterItemViewModel>();
                itemViewModel.BlockFilterOptions = filter;
                itemViewModel.BlockFilterItem = item;
                // Removal goes through the item view model, which needs both the options and the
                // item set before Remove is called.
                itemViewModel.Remove();
                Assert.Empty(filter.Items);
            }
            finally
            {
                updater.Stop();
            }
        }

        [Fact]
        public void TilesThatFailToReadLeaveTheUpdaterWorking()
        {
            var world = TestWorld.Create(false);
            // The first 8192 bytes of an Anvil region file are its chunk location and timestamp
            // tables, so the copies hold headers whose offsets point past the end of the file.
            var header = File.ReadAllBytes(Path.Combine(world, "region", "r.0.0.mca")).Take(8192).ToArray();
            for (var x = 1; x <= 16; x++)
                File.WriteAllBytes(Path.Combine(world, "region", "r." + x + ".0.mca"), header);
            var dimension = Composition.Get<UnminedInstance>().GetProject(world).GetDimension(".");
            var slices = new SliceStore(null);
            var updater = new TerrainUpdater(dimension.Dimension, dimension.ChunkSource, dimension.DbStore, slices, Slicer(), Factory.Create<IBlockFilterOptions>(), dimension.BlockInfoDictionary);
            updater.Start();
            // A width of 17 * 512 blocks spans region 0 plus the sixteen truncated regions r.1 to
            // r.16; the test expects region 0 to still be sliced despite the failing reads.
            updater.RequestedBlockRect = new BlockRect(0, 0, 17 * 512, 16);

            Composition.WaitFor(() => TopY(slices, 0, 0) == 63);
            var topY = TopY(slices, 0, 0);
            updater.Stop();
            Assert.Equal(63, topY);
        }

        [Fact]
        public void TerrainTilesAreDrawnFromTheSlicesAtEachZoomLevel()
        {
            var slices = new SliceStore(null);
            var updater = Start(Slicer(), Factory.Create<IBlockFilterOptions>(), slices);
            // Block (16,0) lies in chunk (1,0), the second chunk of Start's 32 by 16 rectangle, so
            // this wait ensures both chunks are sliced before tiles are drawn.
            Composition.WaitFor(() => TopY(slices, 16, 0) == 62);
            var generator = new TerrainRenderOptionsGenerator(Dimension.BlockInfoDictionary, Factory, Factory.Create<IRendererSettings>());
            generator.WithStyleSheets(Composition.Get<UnminedInstance>().GlobalStylesheetStore.Items.Select(entity => entity.Entity));
            var tiles = new TerrainTileSource(slices, Dimension.ChunkSource, 256, new TerrainRenderer { Options = generator.Generate() }, null);
            var changes = 0;
            tiles.TilesChanged += (sender, args) => changes++;

            var zoom0 = tiles.GetTile(0, 0, 0, CancellationToken.None);
            var zoom1 = tiles.GetTile(1, 0, 0, CancellationToken.None);
            Assert.NotEqual(0, zoom0[0]);
            Assert.Equal(0, zoom0[40]);
            Assert.Equal(zoom0[17], zoom1[34]);
            // Tile (5,5) at zoom 0 lies outside the sliced chunks, and the test expects null for
            // it rather than an empty image.
            Assert.Null(tiles.GetTile(0, 5, 5, CancellationToken.None));

            tiles.RefreshTiles();
            slices.Flush();
            updater.Stop();
            // After RefreshTiles, Flush and Stop, the handler is expected to have counted exactly
            // two TilesChanged events.
            Assert.Equal(2, changes);
        }

        /// <summary>
        /// Each call returns a new settings object, so a test that changes MaxY affects only its
        /// own updaters.
        /// </summary>
        private static ISlicerSettings Slicer()
        {
            var slicer = Factory.Create<ISlicerSettings>();
            slicer.MaxY = 255;
            slicer.UseUndergroundXRay = true;
            return slicer;
        }

        /// <summary>
        /// With 16-block chunks, the 32 by 16 rectangle asks for exactly chunks (0,0) and (1,0).
        /// </summary>
        private static TerrainUpdater Start(ISlicerSettings slicer, IBlockFilterOptions filter, SliceStore slices)
        {
            var updater = new TerrainUpdater(Dimension.Dimension, Dimension.ChunkSource, Dimension.DbStore, slices, slicer, filter, Dimension.BlockInfoDictionary);
            updater.Start();
            updater.HoldDb = true;
            updater.RequestedBlockRect = new BlockRect(0, 0, 32, 16);
            return updater;
        }

        /// <summary>
        /// Returns -2 while the chunk is missing from the store, a value that no test waits for, so
        /// polling continues until the chunk arrives.
        /// </summary>
        private static int TopY(SliceStore slices, int x, int z)
        {
            var point = new BlockPoint(x, z);
            var tile = slices.GetChunk(point.Chunk);
            return tile == null ? -2 : tile.GetTopY(point);
        }
    }
}
