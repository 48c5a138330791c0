/*
 * Presents a Dimension as a chunk source by mapping each chunk point to its region and passing the
 * call on. Every chunk in a region shares that region's timestamp, and the Updated event is never
 * raised.
 */
using System;
using System.Linq;
using Unmined.Minecraft.Geometry;

namespace Unmined.Minecraft.World
{
    public class RegionChunkSource : IHaveChunks<IChunk>, ICache
    {
        /// <summary>
        /// Counts the chunks decoded by Region.GetChunk across all instances; it is updated with
        /// Interlocked.
        /// </summary>
        public static long ChunksRead;

        private readonly Dimension _dimension;

        public RegionChunkSource(Dimension dimension)
        {
            _dimension = dimension;
        }

        public event EventHandler<ChunkRect> Updated
        {
            // Handlers are dropped here, so subscribing has no effect.
            add { }
            remove { }
        }

        public ChunkRect BoundsChunkRect
        {
            get { return _dimension.BoundsRegionRect.ToChunkRect(); }
        }

        public IChunk GetChunk(ChunkPoint chunkLocation)
        {
            return _dimension.GetRegion(chunkLocation.Region)?.GetChunk(chunkLocation);
        }

        public DateTime GetChunkTimestamp(ChunkPoint chunkLocation)
        {
            return _dimension.GetRegionTimestamp(chunkLocation.Region);
        }

        public bool HasChunk(ChunkPoint chunkLocation)
        {
            // Comparing with true turns a missing region into false.
            return _dimension.GetRegion(chunkLocation.Region)?.HasChunk(chunkLocation) == true;
        }

        public bool HasChunks(ChunkRect chunkRect)
        {
            // Grouping by region loads each region at most once, and Any stops at the first chunk
            // found.
            return chunkRect.EnumPoints()
                .GroupBy(chunk => chunk.Region)
                .Any(chunks =>
                {
                    var region = _dimension.GetRegion(chunks.Key);
                    return region != null && chunks.Any(region.HasChunk);
                });
        }

        public void HoldArea(BlockRect blockRect)
        {
            _dimension.HoldArea(blockRect);
        }

        public void ReleaseArea(BlockRect blockRect)
        {
            _dimension.ReleaseArea(blockRect);
        }
    }
}
