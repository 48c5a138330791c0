/*
 * Adds a terrain image layer to the map and keeps the visible block area held in its slice data
 * source. Activation, deactivation and ContentViewport changes all go through one method. That
 * method holds the newly visible area before releasing the previous one. When the layer is
 * inactive or the viewport has no size, nothing new is held.
 */
using System.Diagnostics.Contracts;
using Unmined.Core.Render.Satellite;
using Unmined.Core.Render.Terrain;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;
using Unmined.WpfApp.Misc;
using Unmined.WpfControls.Map.Infrastructure;
using Unmined.WpfControls.Map.Model;

namespace Unmined.WpfApp.TerrainMap
{
    public class TerrainLayer : ImageTileLayer
    {
        /// <summary>
        /// The block area currently held in DataSource, or BlockRect.Empty when none is held.
        /// </summary>
        private BlockRect _holdArea;

        public TerrainLayer(
            TerrainRenderer terrainRenderer,
            SatelliteRenderer satelliteRenderer,
            IHaveRegions<IRegion> regionSource,
            IHaveChunks<IChunk> chunkSource,
            IHaveChunks<ISliceTile> dataSource)
            : base(new TerrainTileSource(dataSource, chunkSource, 256, terrainRenderer, satelliteRenderer))
        {
            DataSource = dataSource;
            RegionSource = regionSource;
            // Bounds are the region rect widened to whole chunks, then converted to blocks and to
            // a WPF Rect.
            ContentBounds = regionSource.BoundsRegionRect.ToChunkRect().ToBlockRect().ToRect();
        }

        public IHaveChunks<ISliceTile> DataSource { get; private set; }
        public IHaveRegions<IRegion> RegionSource { get; private set; }

        public override void Activate(IMap map)
        {
            base.Activate(map);
            UpdateSources(map);
        }

        public override void Deactivate(IMap map)
        {
            base.Deactivate(map);
            UpdateSources(map);
        }

        public override void MapPropertyChange(WpfControls.Map.Model.Map map, string propertyName)
        {
            base.MapPropertyChange(map, propertyName);
            if (propertyName == "ContentViewport") {
                UpdateSources(map);
            }
        }

        /// <summary>
        /// The new area is held before the previous one is released, so blocks covered by both are
        /// not released before being held again. When the new area is empty, only the previous one
        /// is released.
        /// </summary>
        private void UpdateSources(IMap map)
        {
            var prevHoldArea = _holdArea;
            _holdArea = IsActive && !map.ContentViewport.ViewportRect.IsEmpty
                ? new ContentViewport(map.ContentViewport.ContentLocation, 0, map.ContentViewport.ViewportRect.Size).ContentRect.ToBlockRect()
                : BlockRect.Empty;

            if (!_holdArea.IsEmpty) {
                ((ICache)DataSource).HoldArea(_holdArea);
            }

            if (!prevHoldArea.IsEmpty) {
                ((ICache)DataSource).ReleaseArea(prevHoldArea);
            }
        }
    }
}
