using System.Collections.Generic;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Db
{
    public interface IDbTile
    {
        /// <summary>The non-air blocks of the column at <paramref name="point"/> (world coordinates), top down.</summary>
        IEnumerable<DbBlock> GetBlocks(BlockPoint point);
    }
}
