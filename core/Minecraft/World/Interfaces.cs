using System;
using Unmined.Minecraft.Geometry;

namespace Unmined.Minecraft.World
{
    // An item may cover more than one chunk: it is addressed with world block coordinates.
    public interface IHaveChunks<out T>
    {
        event EventHandler<ChunkRect> Updated;

        ChunkRect BoundsChunkRect { get; }

        T GetChunk(ChunkPoint chunkLocation);

        DateTime GetChunkTimestamp(ChunkPoint chunkLocation);

        bool HasChunk(ChunkPoint chunkLocation);

        bool HasChunks(ChunkRect chunkRect);
    }

    public interface IHaveRegions<out T>
    {
        RegionRect BoundsRegionRect { get; }

        T GetRegion(RegionPoint regionLocation);

        DateTime GetRegionTimestamp(RegionPoint regionLocation);

        bool HasRegion(RegionPoint regionLocation);
    }

    public interface ICache
    {
        void HoldArea(BlockRect blockRect);

        void ReleaseArea(BlockRect blockRect);
    }

    public interface IChunk
    {
        ChunkPoint Location { get; }

        // One above the highest Y that may hold a block (the top of the highest section), 0 when empty.
        int HeightLimit { get; }

        // Local coordinates (x, z: 0-15; y: 0-255); 0 (air) where nothing is stored.
        int GetBlockNumber(int x, int y, int z);

        byte GetBlockData(int x, int y, int z);
    }
}
