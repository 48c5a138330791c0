/*
 * Internal column tile built over a block rectangle that serves a column's blocks through IDbTile.
 */
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Db
{
    internal class DbTile : ColumnTile, IDbTile
    {
        public DbTile(BlockRect blockRect)
            : base(blockRect)
        {
        }
    }
}
