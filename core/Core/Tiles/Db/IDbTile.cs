using System.Collections.Generic;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Db
{
    public interface IDbTile
    {
        // point in world coordinates; the non-air blocks of the column, top down.
        IEnumerable<DbBlock> GetBlocks(BlockPoint point);
    }
}
