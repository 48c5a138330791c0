using System;

namespace Unmined.Minecraft.Geometry
{
    /// <summary>
    /// A column of blocks on the map (X, Z).
    /// </summary>
    public struct BlockPoint : IEquatable<BlockPoint>
    {
        public BlockPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public ChunkPoint Chunk => new ChunkPoint(Grid.FloorDiv(X, Grid.ChunkSize), Grid.FloorDiv(Z, Grid.ChunkSize));
        public RegionPoint Region => Chunk.Region;

        public bool Equals(BlockPoint other) => X == other.X && Z == other.Z;
        public override bool Equals(object obj) => obj is BlockPoint && Equals((BlockPoint)obj);
        public override int GetHashCode() => X * 397 ^ Z;
        public override string ToString() => X + ", " + Z;
    }

    /// <summary>
    /// A chunk: 16 × 16 blocks.
    /// </summary>
    public struct ChunkPoint : IEquatable<ChunkPoint>
    {
        public ChunkPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public RegionPoint Region => new RegionPoint(Grid.FloorDiv(X, Grid.RegionChunks), Grid.FloorDiv(Z, Grid.RegionChunks));

        public BlockRect ToBlockRect() => new BlockRect(X * Grid.ChunkSize, Z * Grid.ChunkSize, Grid.ChunkSize, Grid.ChunkSize);

        public bool Equals(ChunkPoint other) => X == other.X && Z == other.Z;
        public override bool Equals(object obj) => obj is ChunkPoint && Equals((ChunkPoint)obj);
        public override int GetHashCode() => X * 397 ^ Z;
        public override string ToString() => X + ", " + Z;
    }

    /// <summary>
    /// A region: 32 × 32 chunks, one region file.
    /// </summary>
    public struct RegionPoint : IEquatable<RegionPoint>
    {
        public RegionPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public ChunkRect ToChunkRect() => new ChunkRect(X * Grid.RegionChunks, Z * Grid.RegionChunks, Grid.RegionChunks, Grid.RegionChunks);
        public BlockRect ToBlockRect() => ToChunkRect().ToBlockRect();

        public bool Equals(RegionPoint other) => X == other.X && Z == other.Z;
        public override bool Equals(object obj) => obj is RegionPoint && Equals((RegionPoint)obj);
        public override int GetHashCode() => X * 397 ^ Z;
        public override string ToString() => X + ", " + Z;
    }

    /// <summary>
    /// A tile of a tile grid: its size in blocks is given where it is converted.
    /// </summary>
    public struct IntPoint : IEquatable<IntPoint>
    {
        public IntPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public double Length => Math.Sqrt((double)X * X + (double)Z * Z);

        public BlockRect ToBlockRect(int tileSize) => new BlockRect(X * tileSize, Z * tileSize, tileSize, tileSize);

        public static IntPoint operator -(IntPoint a, IntPoint b) => new IntPoint(a.X - b.X, a.Z - b.Z);

        public bool Equals(IntPoint other) => X == other.X && Z == other.Z;
        public override bool Equals(object obj) => obj is IntPoint && Equals((IntPoint)obj);
        public override int GetHashCode() => X * 397 ^ Z;
        public override string ToString() => X + ", " + Z;
    }

    internal static class Grid
    {
        public const int ChunkSize = 16;
        public const int RegionChunks = 32;

        public static int FloorDiv(int value, int divisor) => (int)Math.Floor((double)value / divisor);

        public static int CeilDiv(int value, int divisor) => (int)Math.Ceiling((double)value / divisor);
    }
}
