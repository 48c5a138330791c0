using System;
using Unmined.Minecraft.Geometry;

namespace Unmined.Minecraft.World
{
    /// <summary>
    /// A source of data laid out by chunks. <see cref="GetChunk"/> returns the item that covers the chunk
    /// (an item may cover more than one chunk: it is addressed with world block coordinates).
    /// </summary>
    public interface IHaveChunks<out T>
    {
        /// <summary>Raised when the data of the given chunks has changed.</summary>
        event EventHandler<ChunkRect> Updated;

        ChunkRect BoundsChunkRect { get; }

        T GetChunk(ChunkPoint chunkLocation);

        DateTime GetChunkTimestamp(ChunkPoint chunkLocation);

        bool HasChunk(ChunkPoint chunkLocation);

        /// <summary>True when any chunk of the rectangle is present.</summary>
        bool HasChunks(ChunkRect chunkRect);
    }

    /// <summary>
    /// A source of regions (region files).
    /// </summary>
    public interface IHaveRegions<out T>
    {
        RegionRect BoundsRegionRect { get; }

        T GetRegion(RegionPoint regionLocation);

        DateTime GetRegionTimestamp(RegionPoint regionLocation);

        bool HasRegion(RegionPoint regionLocation);
    }

    /// <summary>
    /// A cache that keeps the data of held areas in memory until they are released. Holds are counted.
    /// </summary>
    public interface ICache
    {
        void HoldArea(BlockRect blockRect);

        void ReleaseArea(BlockRect blockRect);
    }

    /// <summary>
    /// One chunk of blocks in the numeric-id format: a block number (0-4095) and a 4-bit data value.
    /// </summary>
    public interface IChunk
    {
        ChunkPoint Location { get; }

        /// <summary>One above the highest Y that may hold a block (the top of the highest section), 0 when empty.</summary>
        int HeightLimit { get; }

        /// <summary>The block number at local coordinates (x, z: 0-15; y: 0-255); 0 (air) where nothing is stored.</summary>
        int GetBlockNumber(int x, int y, int z);

        byte GetBlockData(int x, int y, int z);
    }
}
