/*
 * Column tile produced by SliceTileGenerator, whose GetTopY delegates to the base GetFirstY; only
 * this assembly can construct it.
 */
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Slice
{
    public class SliceTile : ColumnTile, ISliceTile
    {
        internal SliceTile(BlockRect blockRect)
            : base(blockRect)
        {
        }

        public int GetTopY(BlockPoint point)
        {
            return GetFirstY(point);
        }
    }
}
