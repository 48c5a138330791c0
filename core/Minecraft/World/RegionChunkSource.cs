using System;
using System.Linq;
using Unmined.Minecraft.Geometry;

namespace Unmined.Minecraft.World
{
    /// <summary>
    /// The chunks of a dimension's region files.
    /// </summary>
    public class RegionChunkSource : IHaveChunks<IChunk>, ICache
    {
        /// <summary>The number of chunks decoded so far (all sources).</summary>
        public static long ChunksRead;

        private readonly Dimension _dimension;

        public RegionChunkSource(Dimension dimension)
        {
            _dimension = dimension;
        }

        /// <summary>Never raised: region files are not watched.</summary>
        public event EventHandler<ChunkRect> Updated
        {
            add { }
            remove { }
        }

        public ChunkRect BoundsChunkRect => _dimension.BoundsRegionRect.ToChunkRect();

        public IChunk GetChunk(ChunkPoint chunkLocation) => _dimension.GetRegion(chunkLocation.Region)?.GetChunk(chunkLocation);

        public DateTime GetChunkTimestamp(ChunkPoint chunkLocation) => _dimension.GetRegionTimestamp(chunkLocation.Region);

        public bool HasChunk(ChunkPoint chunkLocation) => _dimension.GetRegion(chunkLocation.Region)?.HasChunk(chunkLocation) == true;

        public bool HasChunks(ChunkRect chunkRect) => chunkRect.EnumPoints()
            .GroupBy(chunk => chunk.Region)
            .Any(chunks =>
            {
                var region = _dimension.GetRegion(chunks.Key);
                return region != null && chunks.Any(region.HasChunk);
            });

        public void HoldArea(BlockRect blockRect) => _dimension.HoldArea(blockRect);

        public void ReleaseArea(BlockRect blockRect) => _dimension.ReleaseArea(blockRect);
    }
}
