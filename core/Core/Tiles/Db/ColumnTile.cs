/*
 * Stores the block lists of every column in a rectangle in one packed int array. SetColumn appends
 * each column's blocks to a growing list and records the column's start and count. Complete
 * freezes the list into the array, and the readers work only after that. A point outside the
 * rectangle yields no blocks and a first Y of -1.
 */
using System.Collections.Generic;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Db
{
    public abstract class ColumnTile
    {
        private readonly BlockRect _blockRect;
        private readonly int[] _starts;
        private readonly ushort[] _counts;
        private List<int> _filling = new List<int>();
        private int[] _blocks;

        protected ColumnTile(BlockRect blockRect)
        {
            _blockRect = blockRect;
            _starts = new int[blockRect.Width * blockRect.Height];
            _counts = new ushort[_starts.Length];
        }

        public IEnumerable<DbBlock> GetBlocks(BlockPoint point)
        {
            if (!_blockRect.Contains(point))
                yield break;
            var index = Index(point);
            for (var i = _starts[index]; i < _starts[index] + _counts[index]; i++)
                yield return new DbBlock(_blocks[i] >> 12, (byte)(_blocks[i] >> 8 & 15), _blocks[i] & 255);
        }

        protected int GetFirstY(BlockPoint point)
        {
            if (!_blockRect.Contains(point))
                return -1;
            var index = Index(point);
            return _counts[index] == 0 ? -1 : _blocks[_starts[index]] & 255;
        }

        internal void SetColumn(BlockPoint point, List<DbBlock> blocks)
        {
            var index = Index(point);
            _starts[index] = _filling.Count;
            _counts[index] = (ushort)blocks.Count;
            foreach (var block in blocks)
                _filling.Add(block.Id << 12 | block.Data << 8 | block.Y);
        }

        internal void Complete()
        {
            _blocks = _filling.ToArray();
            _filling = null;
        }

        private int Index(BlockPoint point)
        {
            // The index is row-major, so a point one row down and two columns across from the
            // corner of a 16-wide rectangle has index 18.
            return (point.Z - _blockRect.Z) * _blockRect.Width + point.X - _blockRect.X;
        }
    }
}
