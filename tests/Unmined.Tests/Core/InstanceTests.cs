/*
 * Builds one shared UnminedInstance over the Data folder beside the test assembly. It then checks
 * that a project opened on a fresh test world lists its dimensions, reuses its dimension objects,
 * and decodes nether blocks through that dimension's chunk source and block dictionary.
 */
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
        public static readonly UnminedInstance Instance = new UnminedInstance(new ModelFactory(),
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(InstanceTests).Assembly.CodeBase).LocalPath), "Data"));

        [Fact]
        public void ProjectDimensionReadsItsWorld()
        {
            var project = Instance.GetProject(TestWorld.Create());
            var dimension = project.GetDimension("DIM-1");

            Assert.Equal(new[] { ".", "DIM-1" }, project.World.EnumDimensionIds().OrderBy(id => id));
            // A second lookup must return the very same object, so the project keeps each
            // dimension it has opened.
            Assert.Same(dimension, project.GetDimension("DIM-1"));
            var number = dimension.ChunkSource.GetChunk(new ChunkPoint(0, 0)).GetBlockNumber(3, 99, 4);
            Assert.Equal("minecraft:netherrack", dimension.BlockInfoDictionary.GetBlockInfo(number, null).BlockId);
        }
    }
}
