/*
 * Checks World, Dimension and the NBT helpers against a fresh test world per test, which Dispose
 * deletes. The tests cover level.dat properties, tag lookup by slash-separated path with type
 * checks and defaults, region and chunk presence, bounds and timestamps, and coordinate
 * conversions that floor toward negative infinity.
 */
using System;
using System.IO;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;
using Unmined.Minecraft.World;
using Xunit;

namespace Unmined.Tests.Minecraft
{
    public class WorldTests : IDisposable
    {
        private readonly string _path = TestWorld.Create();

        public void Dispose()
        {
            Directory.Delete(_path, true);
        }

        [Fact]
        public void ReadsWorldProperties()
        {
            var properties = new World(_path).WorldProperties;
            Assert.Equal("TestWorld", properties.LevelName);
            Assert.Equal(12345L, properties.RandomSeed);
            Assert.Equal(new BlockPoint(8, -8), properties.SpawnPosition);
            // The player stands at 20.5, -30.5, which must floor to 20, -31 rather than truncate
            // to -30.
            Assert.Equal(new BlockPoint(20, -31), properties.PlayerPosition);
            Assert.Equal("default", properties.GeneratorName);
            // generatorVersion is written as an int tag but is expected back as the string "1".
            Assert.Equal("1", properties.GeneratorVersion);
            Assert.Equal("", properties.GeneratorOptions);
        }

        [Fact]
        public void FindsAndConvertsTagsByPath()
        {
            var nbt = new World(_path).WorldProperties.Nbt;
            Assert.Equal("TestWorld", TagFinder.FindTag<TagNodeString>(nbt, "Data/LevelName").Data);
            // A tag found under a different type yields null rather than a cast failure.
            Assert.Null(TagFinder.FindTag<TagNodeInt>(nbt, "Data/LevelName"));
            Assert.Null(TagFinder.FindTag<TagNode>(nbt, "Data/Player/Missing"));
            Assert.Equal(-30.5, TagAccessor.GetAsDouble(TagFinder.FindTag<TagNodeList>(nbt, "Data/Player/Pos").Nodes[2]));
            // The default is used only when the path is missing. SpawnZ exists, so -8 is returned.
            Assert.Equal(-8d, TagAccessor.GetAsDoubleDef(nbt, "Data/SpawnZ", 0));
            Assert.Equal(2.5, TagAccessor.GetAsDoubleDef(nbt, "Data/Missing", 2.5));
        }

        [Fact]
        public void FindsRegionsAndChunks()
        {
            var world = new World(_path);
            var overworld = world.GetDimension(".");
            var chunks = new RegionChunkSource(overworld);
            // Regions -1,-1 and 0,0 exist, and FromLtrb bounds exclude the right and bottom edge,
            // so the bounds run from -1 to 1.
            Assert.Equal(RegionRect.FromLtrb(-1, -1, 1, 1), overworld.BoundsRegionRect);
            Assert.Equal(RegionRect.FromLtrb(0, 0, 1, 1), world.GetDimension("DIM-1").BoundsRegionRect);
            Assert.Equal(RegionRect.Empty, new Dimension(Directory.CreateDirectory(Path.Combine(_path, "none")).FullName).BoundsRegionRect);
            // Chunk bounds are the region bounds times 32: regions -1 to 1 become chunks -32 to
            // 32.
            Assert.Equal(ChunkRect.FromLtrb(-32, -32, 32, 32), chunks.BoundsChunkRect);

            Assert.True(overworld.HasRegion(new RegionPoint(-1, -1)));
            Assert.False(overworld.HasRegion(new RegionPoint(0, -1)));
            // A chunk's timestamp is the last write time of its region file.
            Assert.Equal(File.GetLastWriteTimeUtc(Path.Combine(_path, "region", "r.0.0.mca")), chunks.GetChunkTimestamp(new ChunkPoint(1, 0)));
            Assert.Equal(DateTime.MinValue, overworld.GetRegionTimestamp(new RegionPoint(0, -1)));

            Assert.True(chunks.HasChunk(new ChunkPoint(1, 0)));
            // Chunk 2,0 lies in the existing r.0.0 but was never written. Chunk 0,-1 lies in a
            // region file that doesn't exist.
            Assert.False(chunks.HasChunk(new ChunkPoint(2, 0)));
            Assert.False(chunks.HasChunk(new ChunkPoint(0, -1)));
            Assert.Null(chunks.GetChunk(new ChunkPoint(2, 0)));
            Assert.True(chunks.HasChunks(ChunkRect.FromLtrb(-3, -3, 0, 0)));
            // Chunks written exist only at 0,0, 1,0 and -1,-1, and this rect starts at x 2, so it
            // holds none of them.
            Assert.False(chunks.HasChunks(ChunkRect.FromLtrb(2, -3, 40, 40)));
        }

        [Fact]
        public void ConvertsGeometryAcrossNegativeCoordinates()
        {
            // Division floors: -17 / 16 gives -2, where truncation would give -1. Likewise -513 /
            // 512 gives region -2.
            Assert.Equal(new ChunkPoint(-2, 1), new BlockPoint(-17, 16).Chunk);
            Assert.Equal(new RegionPoint(-2, 1), new BlockPoint(-513, 512).Region);
            var rect = BlockRect.FromLtrb(-20, -1, 17, 16);
            // The exclusive right edge 17 leaves block 16 as the last one, in chunk 1, so the
            // chunk rect ends at 2. Top -1 lies in chunk -1, and blocks up to 15 stay in chunk 0.
            Assert.Equal(ChunkRect.FromLtrb(-2, -1, 2, 1), rect.ToChunkRect());
            Assert.Equal(ChunkRect.FromLtrb(-3, -2, 3, 2), rect.ToChunkRect().Inflate(1));
            // With 32-block tiles, -20 floors to tile -1 and the last block, 16, lies in tile 0,
            // so the result is -1 to 1.
            Assert.Equal(IntRect.FromLtrb(-1, -1, 1, 1), rect.ToIntRect(32));
            var tiles = IntRect.FromLtrb(-1, -1, 1, 1);
            // Points enumerate row by row, with x changing fastest.
            Assert.Equal(new[] { new IntPoint(-1, -1), new IntPoint(0, -1), new IntPoint(-1, 0), new IntPoint(0, 0) }, tiles.EnumPoints());
            Assert.True(tiles.Contains(new IntPoint(-1, 0)));
            Assert.False(tiles.Contains(new IntPoint(1, 0)));
            Assert.Equal(new RegionRect(-1, -2, 3, 4), RegionRect.FromLtrb(-1, -2, 2, 2));
        }
    }
}
