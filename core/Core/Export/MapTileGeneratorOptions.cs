/*
 * Settings read by MapTileGenerator: the block area, zoom range, output folder, renderer options
 * and slice source. The generator casts SliceSource to ICache, so it must implement that too.
 */
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Export
{
    public class MapTileGeneratorOptions
    {
        public BlockRect BlockRect { get; set; }

        public int DefaultZoom { get; set; }

        public int MinZoom { get; set; }

        public int MaxZoom { get; set; }

        public string OutputPath { get; set; }

        public IHaveChunks<ISliceTile> SliceSource { get; set; }

        public TerrainRenderOptions RendererOptions { get; set; }
    }
}
