/*
 * Tests the tile layers built over the overworld of a test world without the nether.
 * DbAreaGenerator turns chunks into per-column lists of non-air blocks. SliceTileGenerator cuts
 * such a tile into the visible blocks for a height limit, x-ray flag and filter. SliceStore caches
 * slice tiles with holds, flushing, hashes and update events. The static constructor stores the
 * one DbStore tile that the slice tests read.
 */
using System;
using System.Linq;
using System.Threading;
using Unmined.Core.Instance;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Xunit;

namespace Unmined.Tests.Core
{
    public class TilesTests
    {
        public static readonly RegionChunkSource Chunks = new RegionChunkSource(new World(TestWorld.Create(false)).GetDimension("."));

        private static readonly DbStore Db = new DbStore();

        static TilesTests()
        {
            // The chunk rect at 0,0 with size 2 by 1 covers chunks 0,0 and 1,0, the grass and sand
            // chunks of region r.0.0.
            Db.SetTile(new IntPoint(0, 0), DbAreaGenerator.Generate(new ChunkRect(0, 0, 2, 1), Chunks, CancellationToken.None), DateTime.Now);
        }

        [Fact]
        public void DbTilesListTheNonAirBlocksTopDown()
        {
            var tile = DbAreaGenerator.Generate(new ChunkRect(-1, -1, 2, 2), Chunks, CancellationToken.None);
            var wrapped = new DbChunkWrapperSource(Chunks);
            var torchColumn = new BlockPoint(2, 3);
            // Column 2,3 read from the top gives: the torch at 64, grass at 63, dirt 62 to 60,
            // stone 59 to 25, the cave at 24 to 20 left out as air, then stone and bedrock 19 to
            // 0. Range(25, 35) yields 25..59 and Range(0, 20) yields 0..19.
            var expectedYs = new[] { 64, 63, 62, 61, 60 }.Concat(Enumerable.Range(25, 35).Reverse()).Concat(Enumerable.Range(0, 20).Reverse());

            Assert.Equal(expectedYs, tile.GetBlocks(torchColumn).Select(block => block.Y));
            // 50:5 is the torch with its data, followed by grass 2:0 and dirt 3:0.
            Assert.Equal(new[] { "50:5", "2:0", "3:0" }, tile.GetBlocks(torchColumn).Take(3).Select(block => block.Id + ":" + block.Data));
            Assert.Equal(7, tile.GetBlocks(torchColumn).Last().Id);
            // Column -1,-1 is local 15,15 of chunk -1,-1. There the gold block set at y 10
            // replaced the cobblestone and is the top block.
            Assert.Equal(41, tile.GetBlocks(new BlockPoint(-1, -1)).First().Id);
            // Column 0,-1 falls in chunk 0,-1, which was never written, so its list is empty.
            Assert.Empty(tile.GetBlocks(new BlockPoint(0, -1)));
            // The wrapper source must yield the same column lists as a generated tile, and null
            // for a chunk the world lacks.
            Assert.Equal(tile.GetBlocks(torchColumn), wrapped.GetChunk(new ChunkPoint(0, 0)).GetBlocks(torchColumn));
            Assert.Null(wrapped.GetChunk(new ChunkPoint(0, -1)));
        }

        /// <summary>
        /// The rows trace the following cases. With x-ray at height 40, column 0,0 shows only stone
        /// at 19, just under the cave, and column 10,0, which has no cave, shows nothing. Without
        /// x-ray, column 10,0 shows stone at 40. Enabled filters leave grass at 63 under the
        /// filtered tall grass or torch. A disabled filter shows the torch at 64 above the grass.
        /// </summary>
        [Theory]
        [InlineData(40, true, null, false, 0, 0, "1:19")]
        [InlineData(40, true, null, false, 10, 0, "")]
        [InlineData(40, false, null, false, 10, 0, "1:40")]
        [InlineData(255, true, "#terrain.vegetation", true, 4, 4, "2:63")]
        [InlineData(255, true, "Natura:Cloud\nminecraft:torch", true, 2, 3, "2:63")]
        [InlineData(255, true, "minecraft:torch", false, 2, 3, "50:64 2:63")]
        public void SlicesShowTheVisibleBlocks(int maxY, bool xRay, string filterText, bool filterEnabled, int x, int z, string expected)
        {
            var filter = Filter(filterText, filterEnabled);
            var options = SliceTileGeneratorOptionsGenerator.Generate(InstanceTests.Instance.GlobalBlockInfoDictionary, maxY, xRay, filter);
            var tile = SliceTileGenerator.Generate(new ChunkRect(0, 0, 2, 1), Db, options, CancellationToken.None);
            var point = new BlockPoint(x, z);

            Assert.Equal(expected, string.Join(" ", tile.GetBlocks(point).Select(block => block.Id + ":" + block.Y)));
            // GetTopY must agree with the first listed Y, and be -1 when the column list is empty.
            Assert.Equal(tile.GetBlocks(point).Select(block => block.Y).DefaultIfEmpty(-1).First(), tile.GetTopY(point));
        }

        [Fact]
        public void SliceStoreKeepsTilesUntilFlushedOrReleased()
        {
            var store = new SliceStore(null);
            var location = new IntPoint(0, -1);
            var area = location.ToBlockRect(store.TileSize);
            var chunk = new ChunkPoint(3, -2);
            var timestamp = new DateTime(2020, 1, 2);
            var hash = new byte[] { 1, 2 };
            var updates = 0;
            // Each event for exactly the tile's chunk rect adds 1 and any other event adds 100.
            // The final total of 3 therefore means three events, all for that rect.
            store.Updated += (sender, rect) => updates += rect.Equals(area.ToChunkRect()) ? 1 : 100;
            // A tile counts as needing a slice when its stored timestamp or hash differs from the
            // ones this test sets.
            Func<byte[], bool> needsSlice = h => store.GetTileTimestamp(location) != timestamp || !store.GetTileHash(location).SequenceEqual(h);
            Action set = () => store.SetTile(location, SliceTileGenerator.Generate(new ChunkRect(0, 0, 1, 1), Db, new SliceTileGeneratorOptions(), CancellationToken.None), timestamp, hash);

            Assert.True(needsSlice(hash));
            // The area is held twice, so the first release further down still keeps the tile.
            store.HoldArea(area);
            store.HoldArea(area);
            set();
            Assert.False(needsSlice(hash));
            Assert.True(needsSlice(new byte[] { 3 }));
            // Chunk 3,-2 lies inside the tile's area, so it reports the tile's timestamp.
            Assert.Equal(timestamp, store.GetChunkTimestamp(chunk));
            Assert.NotNull(store.GetChunk(chunk));
            // Flush drops the tile even though the area is still held twice.
            store.Flush();
            Assert.True(needsSlice(hash));
            Assert.Null(store.GetChunk(chunk));
            set();
            store.ReleaseArea(area);
            // One hold is still in place after the first release, so the tile survives.
            Assert.False(needsSlice(hash));
            store.ReleaseArea(area);
            Assert.True(needsSlice(hash));
            // After the last release the chunk's timestamp falls back to DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, store.GetChunkTimestamp(chunk));
            Assert.Equal(3, updates);
        }

        /// <summary>
        /// Returns null when there is no filter text, so the slice runs unfiltered. Otherwise it
        /// returns options with one item holding the text. The item's own IsEnabled is set to
        /// false, and only the options' IsEnabled follows the argument.
        /// </summary>
        private static IBlockFilterOptions Filter(string filterText, bool enabled)
        {
            if (filterText == null)
                return null;
            var factory = InstanceTests.Instance.Factory;
            var item = factory.Create<IBlockFilterItem>();
            item.FilterText = filterText;
            item.IsEnabled = false;
            var filter = factory.Create<IBlockFilterOptions>();
            filter.Items.Add(item);
            filter.IsEnabled = enabled;
            return filter;
        }
    }
}
