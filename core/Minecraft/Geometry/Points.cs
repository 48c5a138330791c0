/*
 * Defines immutable horizontal (X, Z) coordinates for blocks, chunks, regions and generic tiles,
 * plus Grid helpers to convert between them. A chunk spans 16 blocks and a region spans 32 chunks.
 * Converting to finer units multiplies. Converting to coarser units floor-divides, so negative
 * coordinates fall into the correct cell. Equality compares components, and hashing mixes X and Z
 * with the factor 397.
 */
using System;

namespace Unmined.Minecraft.Geometry
{
    public struct BlockPoint : IEquatable<BlockPoint>
    {
        public BlockPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public ChunkPoint Chunk
        {
            // Floor division maps block -1 to chunk -1 and block -17 to chunk -2, where plain
            // integer division would give 0 and -1.
            get { return new ChunkPoint(Grid.FloorDiv(X, Grid.ChunkSize), Grid.FloorDiv(Z, Grid.ChunkSize)); }
        }

        public RegionPoint Region
        {
            // Goes through the chunk, so block -1 lands in chunk -1 and then in region -1.
            get { return Chunk.Region; }
        }

        public bool Equals(BlockPoint other)
        {
            return X == other.X && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is BlockPoint && Equals((BlockPoint)obj);
        }

        public override int GetHashCode()
        {
            // The multiplication wraps silently on overflow in the default unchecked context.
            return X * 397 ^ Z;
        }

        public override string ToString()
        {
            return X + ", " + Z;
        }
    }

    public struct ChunkPoint : IEquatable<ChunkPoint>
    {
        public ChunkPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public RegionPoint Region
        {
            // Chunk 31 maps to region 0, chunk 32 to region 1 and chunk -1 to region -1.
            get { return new RegionPoint(Grid.FloorDiv(X, Grid.RegionChunks), Grid.FloorDiv(Z, Grid.RegionChunks)); }
        }

        public BlockRect ToBlockRect()
        {
            // Example: chunk (2,-1) covers blocks (32,-16) with size 16×16.
            return new BlockRect(X * Grid.ChunkSize, Z * Grid.ChunkSize, Grid.ChunkSize, Grid.ChunkSize);
        }

        public bool Equals(ChunkPoint other)
        {
            return X == other.X && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is ChunkPoint && Equals((ChunkPoint)obj);
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Z;
        }

        public override string ToString()
        {
            return X + ", " + Z;
        }
    }

    public struct RegionPoint : IEquatable<RegionPoint>
    {
        public RegionPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public ChunkRect ToChunkRect()
        {
            // Example: region (-1,0) covers chunks (-32,0) with size 32×32.
            return new ChunkRect(X * Grid.RegionChunks, Z * Grid.RegionChunks, Grid.RegionChunks, Grid.RegionChunks);
        }

        public BlockRect ToBlockRect()
        {
            // A region therefore spans 512 blocks on a side.
            return ToChunkRect().ToBlockRect();
        }

        public bool Equals(RegionPoint other)
        {
            return X == other.X && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is RegionPoint && Equals((RegionPoint)obj);
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Z;
        }

        public override string ToString()
        {
            return X + ", " + Z;
        }
    }

    public struct IntPoint : IEquatable<IntPoint>
    {
        public IntPoint(int x, int z)
        {
            X = x;
            Z = z;
        }

        public int X { get; }
        public int Z { get; }

        public double Length
        {
            // Components are widened to double before squaring, so large values cannot overflow
            // int.
            get { return Math.Sqrt((double)X * X + (double)Z * Z); }
        }

        public BlockRect ToBlockRect(int tileSize)
        {
            // Example: tile (1,-1) with size 256 covers blocks (256,-256) with size 256×256.
            return new BlockRect(X * tileSize, Z * tileSize, tileSize, tileSize);
        }

        public static IntPoint operator -(IntPoint a, IntPoint b)
        {
            return new IntPoint(a.X - b.X, a.Z - b.Z);
        }

        public bool Equals(IntPoint other)
        {
            return X == other.X && Z == other.Z;
        }

        public override bool Equals(object obj)
        {
            return obj is IntPoint && Equals((IntPoint)obj);
        }

        public override int GetHashCode()
        {
            return X * 397 ^ Z;
        }

        public override string ToString()
        {
            return X + ", " + Z;
        }
    }

    internal static class Grid
    {
        public const int ChunkSize = 16;
        public const int RegionChunks = 32;

        public static int FloorDiv(int value, int divisor)
        {
            // Rounds toward negative infinity, so -1 / 16 gives -0.0625 and then -1.
            return (int)Math.Floor((double)value / divisor);
        }

        public static int CeilDiv(int value, int divisor)
        {
            // Rounds toward positive infinity, so 17 / 16 gives 2 and -1 / 16 gives 0.
            return (int)Math.Ceiling((double)value / divisor);
        }
    }
}
