/*
 * Reads blocks back through RegionChunkSource. xUnit builds the class anew for each test, so every
 * test gets a fresh world folder, and Dispose removes it. The tests cover block ids and data at
 * chosen points, the column height limit, the static decode counter, and regions held in memory
 * after their files are deleted.
 */
using System;
using System.IO;
using System.Linq;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Xunit;

namespace Unmined.Tests.Minecraft
{
    // Runs alone: it counts the chunks decoded by every source.
    [CollectionDefinition("ChunkReadingTests", DisableParallelization = true)]
    [Collection("ChunkReadingTests")]
    public class ChunkReadingTests : IDisposable
    {
        private readonly string _path = TestWorld.Create();
        private readonly RegionChunkSource _chunks;

        public ChunkReadingTests()
        {
            _chunks = new RegionChunkSource(new World(_path).GetDimension("."));
        }

        public void Dispose()
        {
            Directory.Delete(_path, true);
        }

        /// <summary>
        /// The rows cover four points. The first is the torch with data 5. At y 200, above every
        /// written section, the block reads as air. x 16 falls in chunk 1,0, whose y 57 is sand.
        /// -1,10,-1 is the gold block. x &amp; 15 turns -1 into local coordinate 15.
        /// </summary>
        [Theory]
        [InlineData(2, 64, 3, 50, 5)]
        [InlineData(0, 200, 0, 0, 0)]
        [InlineData(16, 57, 0, 12, 0)]
        [InlineData(-1, 10, -1, 41, 0)]
        public void ReadsBlocks(int x, int y, int z, int number, int data)
        {
            var chunk = _chunks.GetChunk(new BlockPoint(x, z).Chunk);
            Assert.Equal(number, chunk.GetBlockNumber(x & 15, y, z & 15));
            Assert.Equal(data, chunk.GetBlockData(x & 15, y, z & 15));
        }

        [Fact]
        public void ReadsCaveColumnUpToHeightLimit()
        {
            var chunk = _chunks.GetChunk(new ChunkPoint(0, 0));
            // Column 3,9 has x < 8, so it holds: bedrock, stone 1 to 19, cave air 20 to 24, stone
            // 25 to 59, dirt, grass at 63, then air up to the limit.
            var expected = new[] { 7 }.Concat(Enumerable.Repeat(1, 19)).Concat(Enumerable.Repeat(0, 5)).Concat(Enumerable.Repeat(1, 35))
                .Concat(Enumerable.Repeat(3, 3)).Concat(new[] { 2 }).Concat(Enumerable.Repeat(0, 16));
            // The limit is 80 because the highest section written for chunk 0,0 is section 4 (y 64
            // to 79), which holds the torch and plants. The sand chunk's water ends at y 62 in
            // section 3, so its limit is 64.
            Assert.Equal(80, chunk.HeightLimit);
            Assert.Equal(expected, Enumerable.Range(0, chunk.HeightLimit).Select(y => chunk.GetBlockNumber(3, y, 9)));
            Assert.Equal(64, _chunks.GetChunk(new ChunkPoint(1, 0)).HeightLimit);
        }

        [Fact]
        public void CountsDecodedChunks()
        {
            var before = RegionChunkSource.ChunksRead;
            _chunks.GetChunk(new ChunkPoint(0, 0));
            _chunks.GetChunk(new ChunkPoint(-1, -1));
            _chunks.GetChunk(new ChunkPoint(2, 0));
            _chunks.HasChunk(new ChunkPoint(1, 0));
            // Only chunks 0,0 and -1,-1 add to the count. Chunk 2,0 does not exist, and HasChunk
            // is expected not to decode.
            Assert.Equal(before + 2, RegionChunkSource.ChunksRead);
        }

        [Fact]
        public void KeepsHeldRegionsUntilReleased()
        {
            // The block rect straddles the origin, so it reaches both region files that are
            // deleted next.
            var area = BlockRect.FromLtrb(-1, -1, 1, 1);
            _chunks.HoldArea(area);
            _chunks.HoldArea(area);
            File.Delete(Path.Combine(_path, "region", "r.0.0.mca"));
            File.Delete(Path.Combine(_path, "region", "r.-1.-1.mca"));
            // One of the two holds remains, so both regions are still served from memory although
            // their files are gone.
            _chunks.ReleaseArea(area);
            Assert.Equal(41, _chunks.GetChunk(new ChunkPoint(-1, -1)).GetBlockNumber(15, 10, 15));
            Assert.True(_chunks.HasChunk(new ChunkPoint(1, 0)));
            // The last release frees the regions, and reads now find no files.
            _chunks.ReleaseArea(area);
            Assert.Null(_chunks.GetChunk(new ChunkPoint(-1, -1)));
            Assert.False(_chunks.HasChunk(new ChunkPoint(1, 0)));
        }
    }
}
