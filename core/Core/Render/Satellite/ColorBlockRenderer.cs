// A plain stand-in for the block icon renderer: a square of the block's colour, no textures.

using Unmined.Core.Render.Terrain;

namespace Unmined.Core.Render.Satellite
{
    public class ColorBlockRenderer : IBlockRenderer
    {
        private readonly TerrainRenderOptions _options;

        public ColorBlockRenderer(TerrainRenderOptions options)
        {
            _options = options;
        }

        public void Render(int[] pixels, int pixelsWidth, int x, int y, int size, int blockNumber, byte blockData)
        {
            var color = _options.SurfaceBlocks[blockNumber * 16 + blockData];
            for (var row = y; row < y + size; row++)
                for (var column = x; column < x + size; column++)
                    pixels[row * pixelsWidth + column] = color;
        }
    }
}
