/*
 * Supplies slice tiles chunk by chunk and regenerates them from a database tile source when the
 * stored copy is out of date. GetChunk compares the source's timestamp for the requested chunk
 * with the one in SliceStore. On a match it returns the stored tile. Otherwise it holds the
 * covering area in the source, generates the whole slice tile, releases the area, and stores the
 * result under that timestamp. Bounds, timestamp and presence queries pass straight to DbSource,
 * while HoldArea and ReleaseArea go to SliceStore. DbSource must also implement ICache, because
 * GetChunk casts it.
 */
using System;
using System.Threading;
using Unmined.Core.Tiles.Db;
using Unmined.Core.Tiles.Slice;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.WpfApp.TerrainMap
{
    public class AutoUpdatedSliceSource : IHaveChunks<ISliceTile>, ICache
    {
        #region Constructors

        public AutoUpdatedSliceSource(SliceStore sliceStore, IHaveChunks<IDbTile> dbSource, SliceTileGeneratorOptions sliceOptions)
        {
            SliceStore = sliceStore;
            DbSource = dbSource;
            SliceTileGeneratorOptions = sliceOptions;
        }

        #endregion Constructors

        #region Properties

        public event EventHandler<ChunkRect> Updated;

        public ChunkRect BoundsChunkRect
        {
            get { return DbSource.BoundsChunkRect; }
        }

        public IHaveChunks<IDbTile> DbSource { get; private set; }
        public SliceTileGeneratorOptions SliceTileGeneratorOptions { get; private set; }
        public SliceStore SliceStore { get; private set; }

        #endregion Properties

        #region Methods

        public ISliceTile GetChunk(ChunkPoint chunkLocation)
        {
            // First get from cache, then compare timestamps with (maybe) old dbs, then regenerate if necessary.

            var chunkBlockRect = chunkLocation.ToBlockRect();
            // Rounds the requested chunk out to the slice tile that contains it: block rect to
            // tile coordinates, then back to a block rect and a chunk rect, so tileChunkRect spans
            // the whole tile.
            var sliceTileRect = chunkBlockRect.ToIntRect(SliceStore.TileSize);
            var tileChunkRect = sliceTileRect.ToBlockRect(SliceStore.TileSize).ToChunkRect();
            // If the source reports no chunks for the tile's area, there is nothing to generate
            // and null is returned.
            if (!DbSource.HasChunks(tileChunkRect)) return null;

            var chunkTimestamp = DbSource.GetChunkTimestamp(chunkLocation);

            // Only the requested chunk's timestamp is compared, even though the stored tile covers
            // the whole tile area.
            if (SliceStore.GetChunkTimestamp(chunkLocation) == chunkTimestamp)
            {
                return SliceStore.GetChunk(chunkLocation);
            }

            SliceTile toReturn;
            ((ICache)DbSource).HoldArea(tileChunkRect.ToBlockRect());
            // Releasing in finally keeps HoldArea and ReleaseArea paired even when generation
            // throws.
            try
            {
                toReturn = SliceTileGenerator.Generate(tileChunkRect, DbSource, SliceTileGeneratorOptions, CancellationToken.None);
            }
            finally
            {
                ((ICache)DbSource).ReleaseArea(tileChunkRect.ToBlockRect());
            }

            // The tile is keyed by its top-left tile coordinate, stamped with the requested
            // chunk's timestamp and given an empty byte array; the generated tile is returned
            // directly rather than read back.
            SliceStore.SetTile(tileChunkRect.ToBlockRect().ToIntRect(SliceStore.TileSize).TopLeft, toReturn, chunkTimestamp, new byte[0]);
            return toReturn;
        }

        public DateTime GetChunkTimestamp(ChunkPoint chunkLocation)
        {
            return DbSource.GetChunkTimestamp(chunkLocation);
        }

        public bool HasChunk(ChunkPoint chunkLocation)
        {
            return DbSource.HasChunk(chunkLocation);
        }

        public bool HasChunks(ChunkRect chunkRect)
        {
            return DbSource.HasChunks(chunkRect);
        }

        public void HoldArea(BlockRect blockRect)
        {
            SliceStore.HoldArea(blockRect);
        }

        public void ReleaseArea(BlockRect blockRect)
        {
            SliceStore.ReleaseArea(blockRect);
        }

        #endregion Methods
    }
}
