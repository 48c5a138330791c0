/*
 * Presents a chunk source as a source of DB tiles. GetChunk builds a one-chunk tile with
 * DbAreaGenerator, returning null when the chunk is absent. The event, bounds, timestamp and
 * presence queries forward to the wrapped source, and so do cache holds when that source is a
 * cache.
 */
using System;
using System.Threading;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Tiles.Db
{
    public class DbChunkWrapperSource : IHaveChunks<IDbTile>, ICache
    {
        private readonly IHaveChunks<IChunk> _chunkSource;

        public DbChunkWrapperSource(IHaveChunks<IChunk> chunkSource)
        {
            _chunkSource = chunkSource;
        }

        /// <summary>
        /// Subscriptions go straight to the wrapped source's event.
        /// </summary>
        public event EventHandler<ChunkRect> Updated
        {
            add { _chunkSource.Updated += value; }
            remove { _chunkSource.Updated -= value; }
        }

        public ChunkRect BoundsChunkRect
        {
            get { return _chunkSource.BoundsChunkRect; }
        }

        public IDbTile GetChunk(ChunkPoint chunkLocation)
        {
            if (!_chunkSource.HasChunk(chunkLocation))
                return null;
            // Nothing is cached here, so repeated calls regenerate the tile, and
            // CancellationToken.None means generation cannot be cancelled.
            return DbAreaGenerator.Generate(new ChunkRect(chunkLocation.X, chunkLocation.Z, 1, 1), _chunkSource, CancellationToken.None);
        }

        public DateTime GetChunkTimestamp(ChunkPoint chunkLocation)
        {
            return _chunkSource.GetChunkTimestamp(chunkLocation);
        }

        public bool HasChunk(ChunkPoint chunkLocation)
        {
            return _chunkSource.HasChunk(chunkLocation);
        }

        public bool HasChunks(ChunkRect chunkRect)
        {
            return _chunkSource.HasChunks(chunkRect);
        }

        /// <summary>
        /// When the wrapped source is not an ICache, holding and releasing do nothing.
        /// </summary>
        public void HoldArea(BlockRect blockRect)
        {
            (_chunkSource as ICache)?.HoldArea(blockRect);
        }

        public void ReleaseArea(BlockRect blockRect)
        {
            (_chunkSource as ICache)?.ReleaseArea(blockRect);
        }
    }
}
