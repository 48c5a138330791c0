/*
 * Checks the block dictionary in both directions against the shipped data: the lookup from a block
 * id to its number and back, what comes back for ids and numbers it does not hold, and how the
 * metapacks' descriptions reach each block's info. The last test builds its own dictionaries over
 * the same id table to check that a later metapack replaces an earlier one's description, and what
 * a block with no description at all looks like.
 */
using System.Linq;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;
using Xunit;

namespace Unmined.Tests.Core
{
    public class BlockInfoDictionaryTests
    {
        private readonly BlockInfoDictionary _blocks = ShippedData.Blocks;

        [Fact]
        public void NumbersAndIdsMapBothWays()
        {
            int number;
            byte? data;
            // The torch id is expected to map to number 50 with no data value attached.
            Assert.True(_blocks.GetBlockNumber("minecraft:torch", out number, out data));
            Assert.Equal(50, number);
            Assert.Null(data);
            // The reverse lookup is expected to ignore the data value, so number 50 with data 7
            // still gives the torch id.
            Assert.Equal("minecraft:torch", _blocks.GetBlockInfo(50, 7).BlockId);
        }

        [Fact]
        public void UnknownIdsAndNumbersAreNotFound()
        {
            int number;
            byte? data;
            // An id absent from the table gives false, and both a number below 256 and one above
            // it give null, whether the data is null or 0.
            Assert.False(_blocks.GetBlockNumber("minecraft:copper_ore", out number, out data));
            Assert.Null(_blocks.GetBlockInfo(253, null));
            Assert.Null(_blocks.GetBlockInfo(300, 0));
            Assert.Equal(254, _blocks.GetAllBlockInfo().Count);
            Assert.All(_blocks.GetAllBlockInfo(), info => Assert.Null(info.BlockData));
        }

        [Fact]
        public void ShippedMetapackDescribesBlocks()
        {
            int number;
            byte? data;
            // The return value is not checked here because the first test already covers it, so
            // number holds 50 afterwards.
            _blocks.GetBlockNumber("minecraft:torch", out number, out data);
            var info = _blocks.GetBlockInfo(number, null);
            Assert.Equal("Torch", info.DisplayName);
            Assert.Equal(BlockType.Block, info.BlockType);
            Assert.True(info.IsNonCovering);
            // Tags are compared as a whole sequence, so the torch must carry exactly this one tag,
            // spelled as written.
            Assert.Equal(new[] { "#terrain.artifical" }, info.Tags);
        }

        [Fact]
        public void LaterMetapacksOverrideAndUndescribedBlocksArePlain()
        {
            var extra = ShippedData.Factory.DeserializeFromJson<IMetapack>(
                "{'Blocks':[{'BlockId':'minecraft:stone','DisplayName':'Rock','Tags':['#rock']}]}");

            // Both dictionaries share the id table: the first takes the vanilla pack and then the
            // extra one, the second takes the extra pack alone.
            var blocks = new BlockInfoDictionary(ShippedData.BlockIdTable, new[] { ShippedData.Vanilla, extra });
            var undescribed = new BlockInfoDictionary(ShippedData.BlockIdTable, new[] { extra });

            // The extra pack describes only stone and is listed last, so stone's number 1 is
            // expected to take the new name and only the new tag.
            Assert.Equal("Rock", blocks.GetBlockInfo(1, null).DisplayName);
            Assert.Equal("#rock", blocks.GetBlockInfo(1, null).Tags.Single());
            // Block 0 is described by neither pack in the second dictionary, so its info is
            // expected to fall back to a plain block with no name and an empty tag list rather
            // than a null one.
            var air = undescribed.GetBlockInfo(0, null);
            Assert.Equal(BlockType.Block, air.BlockType);
            Assert.Null(air.DisplayName);
            Assert.Empty(air.Tags);
        }
    }
}
