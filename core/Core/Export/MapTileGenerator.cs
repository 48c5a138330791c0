/*
 * Renders a block area into 256-pixel JPEG tiles for each zoom from MinZoom to MaxZoom. For each
 * tile it clips the tile's block span to the requested rectangle and holds the needed chunks in
 * the source's cache while TerrainRenderer fills one shared buffer. It then writes the buffer to
 * disk and raises Progress with a running count that ends at ProgressMax, the tile total over all
 * zooms.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Unmined.Core.Render.Terrain;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Export
{
    public class MapTileGenerator
    {
        public const int TileSize = 256;

        private readonly MapTileGeneratorOptions _options;

        public MapTileGenerator(MapTileGeneratorOptions options)
        {
            _options = options;
            ProgressMax = Enumerable.Range(options.MinZoom, options.MaxZoom - options.MinZoom + 1).Sum(zoom =>
            {
                var tileRect = GetTileRect(zoom);
                return tileRect.Width * tileRect.Height;
            });
        }

        public event EventHandler<int> Progress;

        public int ProgressMax { get; }

        public void RenderTiles(CancellationToken ct)
        {
            var done = 0;
            var pixels = new int[TileSize * TileSize];
            for (var zoom = _options.MinZoom; zoom <= _options.MaxZoom; zoom++)
            {
                var renderer = new TerrainRenderer { Options = _options.RendererOptions, ZoomLevel = zoom };
                var tileBlocks = GetTileBlocks(zoom);
                foreach (var tile in GetTileRect(zoom).EnumPoints())
                {
                    ct.ThrowIfCancellationRequested();
                    // The buffer is cleared per tile because the renderer writes only the clipped
                    // area; without this, a border tile would keep the previous tile's pixels.
                    Array.Clear(pixels, 0, pixels.Length);
                    var tileRect = tile.ToBlockRect(tileBlocks);
                    var blockRect = BlockRect.FromLtrb(
                        Math.Max(tileRect.Left, _options.BlockRect.Left), Math.Max(tileRect.Top, _options.BlockRect.Top),
                        Math.Min(tileRect.Right, _options.BlockRect.Right), Math.Min(tileRect.Bottom, _options.BlockRect.Bottom));
                    // The held area is the clipped rectangle's chunk span widened by one chunk.
                    // This also covers the north and west neighbours the renderer reads for
                    // shading at the tile edge. The cast fails if SliceSource is not an ICache.
                    var held = blockRect.ToChunkRect().Inflate(1).ToBlockRect();
                    ((ICache)_options.SliceSource).HoldArea(held);
                    try
                    {
                        // The destination offset is in pixels. At zoom 1 (128 blocks per tile),
                        // with tile left 0 and area left 32, it is 32 * 256 / 128 = 64.
                        renderer.Render(_options.SliceSource, null, blockRect, pixels, TileSize,
                            (blockRect.Left - tileRect.Left) * TileSize / tileBlocks, (blockRect.Top - tileRect.Top) * TileSize / tileBlocks, 0, ct);
                    }
                    finally
                    {
                        ((ICache)_options.SliceSource).ReleaseArea(held);
                    }
                    // Invariant formatting keeps negative numbers plain, so zoom -1 tile (3, -2)
                    // goes to tiles/zoom.-1/3/tile.3.-2.jpg.
                    Save(pixels, Path.Combine(_options.OutputPath, string.Format(CultureInfo.InvariantCulture, "tiles/zoom.{0}/{1}/tile.{1}.{2}.jpg", zoom, tile.X, tile.Z)));
                    Progress?.Invoke(this, ++done);
                }
            }
        }

        private static int GetTileBlocks(int zoom)
        {
            // Zoom 0 gives 256 blocks per tile, zoom 2 gives 64 and zoom -1 gives 512, matching
            // TerrainRenderer's block-to-pixel scale.
            return zoom >= 0 ? TileSize >> zoom : TileSize << -zoom;
        }

        private IntRect GetTileRect(int zoom)
        {
            return _options.BlockRect.ToIntRect(GetTileBlocks(zoom));
        }

        private static void Save(int[] pixels, string fileName)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            using (var bitmap = new Bitmap(TileSize, TileSize, PixelFormat.Format32bppArgb))
            {
                var data = bitmap.LockBits(new Rectangle(0, 0, TileSize, TileSize), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                // A 256-pixel 32-bit row is exactly 1024 bytes, so the flat int array copies
                // straight in; the JPEG file keeps no alpha.
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
                bitmap.UnlockBits(data);
                bitmap.Save(fileName, ImageFormat.Jpeg);
            }
        }
    }
}
