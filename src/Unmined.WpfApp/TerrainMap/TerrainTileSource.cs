/*
 * Serves terrain map tiles by rendering slice data on demand. Each GetTile call works out the
 * square of blocks the tile covers and returns null unless the source has all of its chunks.
 * Otherwise it renders into a new pixel array with a fresh renderer that shares the configured
 * options but uses the tile's zoom level. Updates from the data source, and calls to RefreshTiles,
 * raise TilesChanged so that the map reloads its tiles.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Schedulers;
using Unmined.Core.Render.Satellite;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Unmined.WpfControls.Map.Infrastructure;

namespace Unmined.WpfApp.TerrainMap
{
    public class TerrainTileSource : TileSource
    {
        /// <summary>
        /// Uses one thread per processor, background threads and below-normal priority.
        /// </summary>
        public static readonly TaskScheduler BackgroundTaskScheduler =
            new QueuedTaskScheduler(Environment.ProcessorCount, "Background", false, ThreadPriority.BelowNormal);

        private readonly IHaveChunks<ISliceTile> _dataSource;
        private readonly SatelliteRenderer _satelliteRenderer;
        private readonly TerrainRenderer _terrainRenderer;

        public TerrainTileSource(IHaveChunks<ISliceTile> dataSource, IHaveChunks<IChunk> chunkSource, int tileSize,
            TerrainRenderer terrainRenderer, SatelliteRenderer satelliteRenderer)
            : base(tileSize)
        {
            _dataSource = dataSource;
            _terrainRenderer = terrainRenderer;
            _satelliteRenderer = satelliteRenderer;
            _dataSource.Updated += (sender, chunkRect) => OnTilesChanged();
        }

        public void RefreshTiles()
        {
            OnTilesChanged();
        }

        public override int[] GetTile(int zoomLevel, int tileX, int tileY, CancellationToken ct)
        {
            // Zoom 0 covers TileSize blocks per side, and each level up halves that while each
            // level down doubles it. With TileSize 256, zoom 2 covers 64 blocks and zoom -1 covers
            // 512.
            var blocks = zoomLevel >= 0 ? TileSize >> zoomLevel : TileSize << -zoomLevel;
            var blockRect = new BlockRect(tileX * blocks, tileY * blocks, blocks, blocks);
            if (!_dataSource.HasChunks(blockRect.ToChunkRect())) return null;

            // A new renderer per call keeps ZoomLevel per tile, because the map control requests
            // tiles from tasks that can overlap.
            var renderer = new TerrainRenderer { Options = _terrainRenderer.Options, ZoomLevel = zoomLevel };
            var pixels = new int[TileSize * TileSize];
            renderer.Render(_dataSource, _satelliteRenderer, blockRect, pixels, TileSize, 0, 0, 0, ct);
            return pixels;
        }
    }
}
