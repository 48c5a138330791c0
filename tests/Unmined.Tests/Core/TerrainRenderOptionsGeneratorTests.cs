/*
 * Checks the colour tables that TerrainRenderOptionsGenerator builds from a block dictionary,
 * stylesheets and renderer settings. The constructor generates one set of tables from the shipped
 * data with DarkUnderground on. Each entry is indexed by block number times 16 plus the 4-bit
 * block data. The tests cover which stylesheet item wins for a block, the transparent and grey
 * defaults, and tag specificity in a one-block metapack.
 */
using Unmined.Common.Graphics;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Instance;
using Unmined.Core.Metapacks;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Stylesheets;
using Xunit;

namespace Unmined.Tests.Core
{
    public class TerrainRenderOptionsGeneratorTests
    {
        private readonly TerrainRenderOptions _options;

        public TerrainRenderOptionsGeneratorTests()
        {
            var settings = ShippedData.Factory.Create<IRendererSettings>();
            settings.DarkUnderground = true;
            var generator = new TerrainRenderOptionsGenerator(ShippedData.Blocks, ShippedData.Factory, settings);
            generator.WithStyleSheets(new[] { ShippedData.DefaultStylesheet });
            _options = generator.Generate();
        }

        [Theory]
        [InlineData(5, 3, "#a67b3f")]   // id beats the tag #terrain.artifical
        [InlineData(161, 1, "#2b6020")] // #terrain.vegetation.tree.leaves beats #terrain.vegetation
        [InlineData(6, 0, "#4c8131")]   // #terrain.vegetation.underbrush falls back to #terrain.vegetation
        public void PicksTheColourOfTheBlock(int number, int data, string expected)
        {
            RgbColor color;
            ColorParser.TryParse(expected, out color);
            // The index packs number and data. For example, block 161 with data 1 reads entry 161
            // * 16 + 1 = 2577.
            Assert.Equal(color.ToBgra32(), _options.SurfaceBlocks[number * 16 + data]);
            // With DarkUnderground on, the underground entry is expected to have each channel
            // halved by integer division, so a red of 0xa6 (166) becomes 83.
            Assert.Equal(new RgbColor(color.Red / 2, color.Green / 2, color.Blue / 2).ToBgra32(), _options.UndergroundBlocks[number * 16 + data]);
        }

        [Fact]
        public void AirAndUnknownBlocksAreTransparentUnstyledOnesGrey()
        {
            // Zero is the transparent entry. It is expected for air at index 0 and for the block
            // numbers without a known block below.
            Assert.Equal(0, _options.SurfaceBlocks[0 * 16 + 0]);
            Assert.Equal(0, _options.SurfaceBlocks[217 * 16 + 3]);
            Assert.Equal(0, _options.SurfaceBlocks[253 * 16]);
            Assert.Equal(unchecked((int)0xFF808080), _options.SurfaceBlocks[19 * 16]); // no item: grey
        }

        [Fact]
        public void TheMostSpecificTagOfABlockWins()
        {
            var factory = ShippedData.Factory;
            // The block carries both #a and #a.b.c. The stylesheet lists an item for #a.b before
            // one for #a, so the expected #222222 shows that the item matching more of the block's
            // deepest tag wins, whatever the item order.
            var metapack = factory.DeserializeFromJson<IMetapack>("{'Blocks':[{'BlockId':'minecraft:stone','Tags':['#a','#a.b.c']}]}");
            var stylesheet = factory.DeserializeFromJson<ITerrainStylesheet>(
                "{'Items':[{'AppliesTo':['#a.b'],'BaseColorId':'#222222'},{'AppliesTo':['#a'],'BaseColorId':'#111111'}]}");
            var generator = new TerrainRenderOptionsGenerator(
                new BlockInfoDictionary(ShippedData.BlockIdTable, new[] { metapack }), factory, factory.Create<IRendererSettings>());
            generator.WithStyleSheets(new[] { stylesheet });

            // Index 16 is block number 1 with data 0, where this test's id table places
            // minecraft:stone.
            Assert.Equal(unchecked((int)0xFF222222), generator.Generate().SurfaceBlocks[1 * 16]);
        }
    }
}
