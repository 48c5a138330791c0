using System;
using System.Collections.Generic;

namespace Unmined.Minecraft.Geometry
{
    /// <summary>
    /// A rectangle of block columns; Right and Bottom are exclusive.
    /// </summary>
    public struct BlockRect : IEquatable<BlockRect>
    {
        public static readonly BlockRect Empty = new BlockRect();

        public BlockRect(int x, int z, int width, int height)
        {
            X = x;
            Z = z;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Z { get; }
        public int Width { get; }
        public int Height { get; }
        public int Left => X;
        public int Top => Z;
        public int Right => X + Width;
        public int Bottom => Z + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;
        public BlockPoint TopLeft => new BlockPoint(X, Z);
        public BlockPoint Center => new BlockPoint(X + Width / 2, Z + Height / 2);

        public static BlockRect FromLtrb(int left, int top, int right, int bottom) => new BlockRect(left, top, right - left, bottom - top);

        public bool Contains(BlockPoint point) => point.X >= Left && point.X < Right && point.Z >= Top && point.Z < Bottom;

        /// <summary>The chunks that cover this rectangle.</summary>
        public ChunkRect ToChunkRect() => IsEmpty ? ChunkRect.Empty : ChunkRect.FromLtrb(
            Grid.FloorDiv(Left, Grid.ChunkSize), Grid.FloorDiv(Top, Grid.ChunkSize),
            Grid.CeilDiv(Right, Grid.ChunkSize), Grid.CeilDiv(Bottom, Grid.ChunkSize));

        /// <summary>The tiles of <paramref name="tileSize"/> blocks that cover this rectangle.</summary>
        public IntRect ToIntRect(int tileSize) => IsEmpty ? IntRect.Empty : IntRect.FromLtrb(
            Grid.FloorDiv(Left, tileSize), Grid.FloorDiv(Top, tileSize),
            Grid.CeilDiv(Right, tileSize), Grid.CeilDiv(Bottom, tileSize));

        public bool Equals(BlockRect other) => X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is BlockRect && Equals((BlockRect)obj);
        public override int GetHashCode() => ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        public static bool operator ==(BlockRect a, BlockRect b) => a.Equals(b);
        public static bool operator !=(BlockRect a, BlockRect b) => !a.Equals(b);
    }

    /// <summary>
    /// A rectangle of chunks; Right and Bottom are exclusive.
    /// </summary>
    public struct ChunkRect : IEquatable<ChunkRect>
    {
        public static readonly ChunkRect Empty = new ChunkRect();

        public ChunkRect(int x, int z, int width, int height)
        {
            X = x;
            Z = z;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Z { get; }
        public int Width { get; }
        public int Height { get; }
        public int Left => X;
        public int Top => Z;
        public int Right => X + Width;
        public int Bottom => Z + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;

        public static ChunkRect FromLtrb(int left, int top, int right, int bottom) => new ChunkRect(left, top, right - left, bottom - top);

        public bool Contains(ChunkPoint point) => point.X >= Left && point.X < Right && point.Z >= Top && point.Z < Bottom;

        public IEnumerable<ChunkPoint> EnumPoints()
        {
            for (var z = Top; z < Bottom; z++)
                for (var x = Left; x < Right; x++)
                    yield return new ChunkPoint(x, z);
        }

        public ChunkRect Inflate(int chunks) => FromLtrb(Left - chunks, Top - chunks, Right + chunks, Bottom + chunks);

        public BlockRect ToBlockRect() => new BlockRect(X * Grid.ChunkSize, Z * Grid.ChunkSize, Width * Grid.ChunkSize, Height * Grid.ChunkSize);

        public bool Equals(ChunkRect other) => X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is ChunkRect && Equals((ChunkRect)obj);
        public override int GetHashCode() => ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
    }

    /// <summary>
    /// A rectangle of regions; Right and Bottom are exclusive.
    /// </summary>
    public struct RegionRect : IEquatable<RegionRect>
    {
        public static readonly RegionRect Empty = new RegionRect();

        public RegionRect(int x, int z, int width, int height)
        {
            X = x;
            Z = z;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Z { get; }
        public int Width { get; }
        public int Height { get; }
        public int Left => X;
        public int Top => Z;
        public int Right => X + Width;
        public int Bottom => Z + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;

        public static RegionRect FromLtrb(int left, int top, int right, int bottom) => new RegionRect(left, top, right - left, bottom - top);

        public ChunkRect ToChunkRect() => new ChunkRect(X * Grid.RegionChunks, Z * Grid.RegionChunks, Width * Grid.RegionChunks, Height * Grid.RegionChunks);

        public bool Equals(RegionRect other) => X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is RegionRect && Equals((RegionRect)obj);
        public override int GetHashCode() => ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
    }

    /// <summary>
    /// A rectangle of tiles; Right and Bottom are exclusive.
    /// </summary>
    public struct IntRect : IEquatable<IntRect>
    {
        public static readonly IntRect Empty = new IntRect();

        public IntRect(int x, int z, int width, int height)
        {
            X = x;
            Z = z;
            Width = width;
            Height = height;
        }

        public int X { get; }
        public int Z { get; }
        public int Width { get; }
        public int Height { get; }
        public int Right => X + Width;
        public int Bottom => Z + Height;
        public bool IsEmpty => Width <= 0 || Height <= 0;
        public IntPoint TopLeft => new IntPoint(X, Z);
        public IntPoint Center => new IntPoint(X + Width / 2, Z + Height / 2);

        public static IntRect FromLtrb(int left, int top, int right, int bottom) => new IntRect(left, top, right - left, bottom - top);

        public bool Contains(IntPoint point) => point.X >= X && point.X < Right && point.Z >= Z && point.Z < Bottom;

        public IEnumerable<IntPoint> EnumPoints()
        {
            for (var z = Z; z < Bottom; z++)
                for (var x = X; x < Right; x++)
                    yield return new IntPoint(x, z);
        }

        public BlockRect ToBlockRect(int tileSize) => new BlockRect(X * tileSize, Z * tileSize, Width * tileSize, Height * tileSize);

        public bool Equals(IntRect other) => X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is IntRect && Equals((IntRect)obj);
        public override int GetHashCode() => ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        public static bool operator ==(IntRect a, IntRect b) => a.Equals(b);
        public static bool operator !=(IntRect a, IntRect b) => !a.Equals(b);
    }
}
