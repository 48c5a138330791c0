// A plain stand-in for the terrain renderer: one colour per block, relief shading and night mode, no textures.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Unmined.Core.Render.Satellite;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Render.Terrain
{
    /// <summary>
    /// Colours each sampled block by the top block of its slice tile, shaded by its height against
    /// its north and west neighbours and darkened at night. It writes that colour into a
    /// scale-by-scale square of pixels.
    /// </summary>
    public class TerrainRenderer
    {
        public TerrainRenderOptions Options { get; set; }

        // n >= 0: a block is 2^n pixels; n < 0: a pixel is 2^-n blocks (sampled).
        public int ZoomLevel { get; set; }

        // pixels: premultiplied ARGB, row stride pixelsWidth.
        public void Render(IHaveChunks<ISliceTile> source, SatelliteRenderer satelliteRenderer, BlockRect blockRect, int[] pixels, int pixelsWidth, int destX, int destY, int minY, CancellationToken ct)
        {
            // Zoom 2 gives 4x4 pixels per block with step 1; zoom -2 gives scale 1 and samples
            // every 4th block, so 1024 blocks fill 256 pixels.
            var scale = ZoomLevel >= 0 ? 1 << ZoomLevel : 1;
            var step = ZoomLevel < 0 ? 1 << -ZoomLevel : 1;
            // Tiles are cached for this call only, null results included, so each chunk is fetched
            // at most once per call.
            var tiles = new Dictionary<ChunkPoint, ISliceTile>();
            // Width and height are divided by step with the remainder dropped.
            for (var row = 0; row < blockRect.Height / step; row++)
            {
                ct.ThrowIfCancellationRequested();
                for (var column = 0; column < blockRect.Width / step; column++)
                {
                    var color = GetColor(source, tiles, new BlockPoint(blockRect.X + column * step, blockRect.Z + row * step), minY);
                    for (var y = 0; y < scale; y++)
                    {
                        var start = (destY + row * scale + y) * pixelsWidth + destX + column * scale;
                        for (var x = 0; x < scale; x++)
                            pixels[start + x] = color;
                    }
                }
            }
        }

        private int GetColor(IHaveChunks<ISliceTile> source, Dictionary<ChunkPoint, ISliceTile> tiles, BlockPoint point, int minY)
        {
            var tile = GetTile(source, tiles, point);
            var y = tile?.GetTopY(point) ?? -1;
            // A missing tile, an empty column or a top below minY gives 0, a fully transparent
            // pixel.
            if (y < 0 || y < minY)
                return 0;
            var block = tile.GetBlocks(point).First();
            var north = GetTopY(source, tiles, new BlockPoint(point.X, point.Z - 1), y);
            var west = GetTopY(source, tiles, new BlockPoint(point.X - 1, point.Z), y);
            // Worked example: y 64 with north 66 and west 64 gives 1 + (-2) * 0.08 = 0.84, so a
            // block lower than its neighbours darkens. The factor is clamped to 0.5..1.5.
            var shade = Math.Max(0.5, Math.Min(1.5, 1 + (2 * y - north - west) * 0.08));
            if (Options.NightMode)
                shade *= 0.5;
            return Shade(Options.SurfaceBlocks[block.Id * 16 + block.Data], shade);
        }

        private static int GetTopY(IHaveChunks<ISliceTile> source, Dictionary<ChunkPoint, ISliceTile> tiles, BlockPoint point, int defaultY)
        {
            var y = GetTile(source, tiles, point)?.GetTopY(point) ?? -1;
            // A missing neighbour takes the caller's own height, which leaves its share of the
            // shading neutral.
            return y < 0 ? defaultY : y;
        }

        private static ISliceTile GetTile(IHaveChunks<ISliceTile> source, Dictionary<ChunkPoint, ISliceTile> tiles, BlockPoint point)
        {
            ISliceTile tile;
            if (!tiles.TryGetValue(point.Chunk, out tile))
                tiles[point.Chunk] = tile = source.GetChunk(point.Chunk);
            return tile;
        }

        private static int Shade(int argb, double factor)
        {
            var alpha = (argb >> 24) & 255;
            // Each channel is scaled by factor times alpha / 255, which also premultiplies it, and
            // capped at 255; alpha is kept.
            var f = factor * alpha / 255;
            Func<int, int> channel = shift => Math.Min(255, (int)(((argb >> shift) & 255) * f)) << shift;
            return alpha << 24 | channel(16) | channel(8) | channel(0);
        }
    }
}
