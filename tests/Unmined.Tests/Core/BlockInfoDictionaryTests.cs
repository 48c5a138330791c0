using System.Linq;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;
using Xunit;

namespace Unmined.Tests.Core
{
    public class BlockInfoDictionaryTests
    {
        private readonly BlockInfoDictionary _blocks = ShippedData.Blocks;

        [Theory]
        [InlineData("minecraft:air", 0)]
        [InlineData("minecraft:stone", 1)]
        [InlineData("minecraft:torch", 50)]
        public void NumbersAndIdsMapBothWays(string id, int number)
        {
            int found;
            byte? data;
            Assert.True(_blocks.GetBlockNumber(id, out found, out data));
            Assert.Equal(number, found);
            Assert.Null(data);
            Assert.Equal(id, _blocks.GetBlockInfo(number, 7).BlockId);
        }

        [Fact]
        public void UnknownIdsAndNumbersAreNotFound()
        {
            int number;
            byte? data;
            Assert.False(_blocks.GetBlockNumber("minecraft:copper_ore", out number, out data));
            Assert.Null(_blocks.GetBlockInfo(253, null));
            Assert.Null(_blocks.GetBlockInfo(300, 0));
            Assert.Equal(254, _blocks.GetAllBlockInfo().Count);
            Assert.All(_blocks.GetAllBlockInfo(), info => Assert.Null(info.BlockData));
        }

        [Theory]
        [InlineData("minecraft:air", "Air", BlockType.Air, false, null)]
        [InlineData("minecraft:torch", "Torch", BlockType.Block, true, "#terrain.artifical")]
        [InlineData("minecraft:log2", "Wood", BlockType.Block, false, "#terrain.vegetation.tree.log")]
        [InlineData("minecraft:red_flower", "Flower", BlockType.Block, true, "#terrain.vegetation.underbrush.flower")]
        [InlineData("minecraft:water", "Water", BlockType.Block, false, "#terrain.land.water")]
        public void ShippedMetapackDescribesBlocks(string id, string name, BlockType type, bool isNonCovering, string tag)
        {
            int number;
            byte? data;
            _blocks.GetBlockNumber(id, out number, out data);
            var info = _blocks.GetBlockInfo(number, null);
            Assert.Equal(name, info.DisplayName);
            Assert.Equal(type, info.BlockType);
            Assert.Equal(isNonCovering, info.IsNonCovering);
            Assert.Equal(tag == null ? new string[0] : new[] { tag }, info.Tags);
        }

        [Fact]
        public void LaterMetapacksOverrideAndUndescribedBlocksArePlain()
        {
            var extra = ShippedData.Factory.DeserializeFromJson<IMetapack>(
                "{'Blocks':[{'BlockId':'minecraft:stone','DisplayName':'Rock','Tags':['#rock']}]}");

            var blocks = new BlockInfoDictionary(ShippedData.BlockIdTable, new[] { ShippedData.Vanilla, extra });
            var undescribed = new BlockInfoDictionary(ShippedData.BlockIdTable, new[] { extra });

            Assert.Equal("Rock", blocks.GetBlockInfo(1, null).DisplayName);
            Assert.Equal("#rock", blocks.GetBlockInfo(1, null).Tags.Single());
            var air = undescribed.GetBlockInfo(0, null);
            Assert.Equal(BlockType.Block, air.BlockType);
            Assert.Null(air.DisplayName);
            Assert.Empty(air.Tags);
        }
    }
}
