/*
 * Read-only view of a slice tile, giving a column's kept blocks and its top Y.
 */
using System.Collections.Generic;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Slice
{
    public interface ISliceTile
    {
        IEnumerable<DbBlock> GetBlocks(BlockPoint point);

        int GetTopY(BlockPoint point);
    }
}
