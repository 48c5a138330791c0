/*
 * Defines axis-aligned rectangles in block, chunk, region and tile units, each stored as an origin
 * plus width and height, with exclusive Right and Bottom edges. Converting to a coarser unit
 * rounds outward, so the result covers every cell the input touches. Converting to a finer unit
 * multiplies by 16 blocks per chunk, 32 chunks per region or the given tile size. A rectangle with
 * zero or negative width or height counts as empty, and each type's Empty is its all-zero default
 * value.
 */
using System;
using System.Collections.Generic;

namespace Unmined.Minecraft.Geometry
{
    public struct BlockRect : IEquatable<BlockRect>
    {
        /// <summary>
        /// The default struct, all zeros, for which IsEmpty is true.
        /// </summary>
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

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Z; }
        }

        public int Right
        {
            // Exclusive edge: with X 0 and Width 16, Right is 16 and block 16 lies outside.
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Z + Height; }
        }

        public bool IsEmpty
        {
            // Also true for the negative sizes FromLtrb produces when right is left of left.
            get { return Width <= 0 || Height <= 0; }
        }

        public BlockPoint TopLeft
        {
            get { return new BlockPoint(X, Z); }
        }

        public BlockPoint Center
        {
            // Integer division truncates, so width 5 starting at X 0 gives center X 2.
            get { return new BlockPoint(X + Width / 2, Z + Height / 2); }
        }

        public static BlockRect FromLtrb(int left, int top, int right, int bottom)
        {
            // Takes exclusive right and bottom edges, so FromLtrb(-5, 0, 20, 16) has width 25 and
            // height 16.
            return new BlockRect(left, top, right - left, bottom - top);
        }

        public bool Contains(BlockPoint point)
        {
            // Half-open test that matches the exclusive Right and Bottom.
            return point.X >= Left && point.X < Right && point.Z >= Top && point.Z < Bottom;
        }

        public ChunkRect ToChunkRect()
        {
            // Left and top floor while right and bottom ceil, so blocks -5,0 to 20,16 become
            // chunks -1,0 to 2,1, a 3×1 rect. An empty input maps to ChunkRect.Empty rather than
            // to a rounded origin.
            return IsEmpty ? ChunkRect.Empty : ChunkRect.FromLtrb(
                Grid.FloorDiv(Left, Grid.ChunkSize), Grid.FloorDiv(Top, Grid.ChunkSize),
                Grid.CeilDiv(Right, Grid.ChunkSize), Grid.CeilDiv(Bottom, Grid.ChunkSize));
        }

        public IntRect ToIntRect(int tileSize)
        {
            // Same outward rounding with any tile size; blocks 0,0 to 300,10 with size 256 become
            // tiles 0,0 to 2,1, a 2×1 rect.
            return IsEmpty ? IntRect.Empty : IntRect.FromLtrb(
                Grid.FloorDiv(Left, tileSize), Grid.FloorDiv(Top, tileSize),
                Grid.CeilDiv(Right, tileSize), Grid.CeilDiv(Bottom, tileSize));
        }

        public bool Equals(BlockRect other)
        {
            return X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is BlockRect && Equals((BlockRect)obj);
        }

        public override int GetHashCode()
        {
            // Folds all four fields with factor 397, wrapping on overflow.
            return ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        }

        /// <summary>
        /// Value equality over all four fields.
        /// </summary>
        public static bool operator ==(BlockRect a, BlockRect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(BlockRect a, BlockRect b)
        {
            return !a.Equals(b);
        }
    }

    public struct ChunkRect : IEquatable<ChunkRect>
    {
        /// <summary>
        /// All-zero default, and IsEmpty is true for it.
        /// </summary>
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

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Z; }
        }

        public int Right
        {
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Z + Height; }
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        /// <summary>
        /// Right and bottom are exclusive, as in BlockRect.FromLtrb.
        /// </summary>
        public static ChunkRect FromLtrb(int left, int top, int right, int bottom)
        {
            return new ChunkRect(left, top, right - left, bottom - top);
        }

        public bool Contains(ChunkPoint point)
        {
            return point.X >= Left && point.X < Right && point.Z >= Top && point.Z < Bottom;
        }

        public IEnumerable<ChunkPoint> EnumPoints()
        {
            // Yields points row by row, Z outer and X inner; (0,0,2,2) gives (0,0), (1,0), (0,1),
            // (1,1), and an empty rect yields nothing.
            for (var z = Top; z < Bottom; z++)
                for (var x = Left; x < Right; x++)
                    yield return new ChunkPoint(x, z);
        }

        public ChunkRect Inflate(int chunks)
        {
            // Grows every side by chunks, so (0,0,2,2) with 1 becomes (-1,-1,4,4); a negative
            // value shrinks the rect and can make it empty.
            return FromLtrb(Left - chunks, Top - chunks, Right + chunks, Bottom + chunks);
        }

        public BlockRect ToBlockRect()
        {
            // Exact scaling by 16 with no rounding, so chunks (1,0,2,1) become blocks
            // (16,0,32,16).
            return new BlockRect(X * Grid.ChunkSize, Z * Grid.ChunkSize, Width * Grid.ChunkSize, Height * Grid.ChunkSize);
        }

        /// <summary>
        /// ChunkRect defines no == operator, so comparisons go through Equals.
        /// </summary>
        public bool Equals(ChunkRect other)
        {
            return X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is ChunkRect && Equals((ChunkRect)obj);
        }

        public override int GetHashCode()
        {
            return ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        }
    }

    public struct RegionRect : IEquatable<RegionRect>
    {
        /// <summary>
        /// All-zero default, and IsEmpty is true for it.
        /// </summary>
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

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Z; }
        }

        public int Right
        {
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Z + Height; }
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        public static RegionRect FromLtrb(int left, int top, int right, int bottom)
        {
            return new RegionRect(left, top, right - left, bottom - top);
        }

        public ChunkRect ToChunkRect()
        {
            // Exact scaling by 32, so region rect (0,0,1,1) becomes chunks (0,0,32,32).
            return new ChunkRect(X * Grid.RegionChunks, Z * Grid.RegionChunks, Width * Grid.RegionChunks, Height * Grid.RegionChunks);
        }

        public bool Equals(RegionRect other)
        {
            return X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is RegionRect && Equals((RegionRect)obj);
        }

        public override int GetHashCode()
        {
            return ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        }
    }

    public struct IntRect : IEquatable<IntRect>
    {
        /// <summary>
        /// All-zero default, and IsEmpty is true for it.
        /// </summary>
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

        /// <summary>
        /// IntRect has no Left or Top; X and Z serve as those edges.
        /// </summary>
        public int Right
        {
            get { return X + Width; }
        }

        public int Bottom
        {
            get { return Z + Height; }
        }

        public bool IsEmpty
        {
            get { return Width <= 0 || Height <= 0; }
        }

        public IntPoint TopLeft
        {
            get { return new IntPoint(X, Z); }
        }

        public IntPoint Center
        {
            // Integer division truncates, as in BlockRect.Center.
            get { return new IntPoint(X + Width / 2, Z + Height / 2); }
        }

        public static IntRect FromLtrb(int left, int top, int right, int bottom)
        {
            return new IntRect(left, top, right - left, bottom - top);
        }

        public bool Contains(IntPoint point)
        {
            return point.X >= X && point.X < Right && point.Z >= Z && point.Z < Bottom;
        }

        public IEnumerable<IntPoint> EnumPoints()
        {
            // Yields points row by row, Z outer and X inner; an empty rect yields nothing.
            for (var z = Z; z < Bottom; z++)
                for (var x = X; x < Right; x++)
                    yield return new IntPoint(x, z);
        }

        public BlockRect ToBlockRect(int tileSize)
        {
            // Example: tiles (0,-1,3,2) with size 256 become blocks (0,-256,768,512).
            return new BlockRect(X * tileSize, Z * tileSize, Width * tileSize, Height * tileSize);
        }

        public bool Equals(IntRect other)
        {
            return X == other.X && Z == other.Z && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is IntRect && Equals((IntRect)obj);
        }

        public override int GetHashCode()
        {
            return ((X * 397 ^ Z) * 397 ^ Width) * 397 ^ Height;
        }

        /// <summary>
        /// Value equality over all four fields.
        /// </summary>
        public static bool operator ==(IntRect a, IntRect b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(IntRect a, IntRect b)
        {
            return !a.Equals(b);
        }
    }
}
