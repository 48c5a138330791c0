using System.Collections.Generic;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Slice
{
    public interface ISliceTile
    {
        /// <summary>The visible blocks of the column, top down: the first covering block and the non-covering ones above it.</summary>
        IEnumerable<DbBlock> GetBlocks(BlockPoint point);

        /// <summary>The Y of the first visible block of the column, -1 when there is none.</summary>
        int GetTopY(BlockPoint point);
    }
}
