using System;
using System.IO;
using System.Linq;
using BizKit.Data.Model;
using Unmined.Core.Instance;
using Unmined.Minecraft.Geometry;
using Xunit;

namespace Unmined.Tests.Core
{
    public class InstanceTests
    {
        /// <summary>An instance over the data files shipped next to the test assembly.</summary>
        public static readonly UnminedInstance Instance = new UnminedInstance(new ModelFactory(),
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(InstanceTests).Assembly.CodeBase).LocalPath), "Data"));

        [Theory]
        [InlineData(".", -1, -1, 15, 10, 15, "minecraft:gold_block")]
        [InlineData("DIM-1", 0, 0, 3, 99, 4, "minecraft:netherrack")]
        public void ProjectDimensionReadsItsWorld(string dimensionId, int chunkX, int chunkZ, int x, int y, int z, string blockId)
        {
            var project = Instance.GetProject(TestWorld.Create());
            var dimension = project.GetDimension(dimensionId);

            Assert.Equal(new[] { ".", "DIM-1" }, project.World.EnumDimensionIds().OrderBy(id => id));
            Assert.Same(dimension, project.GetDimension(dimensionId));
            var number = dimension.ChunkSource.GetChunk(new ChunkPoint(chunkX, chunkZ)).GetBlockNumber(x, y, z);
            Assert.Equal(blockId, dimension.BlockInfoDictionary.GetBlockInfo(number, null).BlockId);
        }
    }
}
