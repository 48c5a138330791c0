/*
 * Builds a slice tile for a chunk rectangle by reducing each block column from the database tiles
 * to the blocks a top-down view shows. Generate walks the chunks and skips those the source lacks.
 * For each column it calls Slice, which filters the column's top-down blocks through the options
 * and stops at the first covering block. The result is stored with SetColumn, and the tile is
 * finished with Complete. One list is cleared and refilled for every column.
 */
using System.Collections.Generic;
using System.Threading;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Tiles.Slice
{
    public static class SliceTileGenerator
    {
        public static SliceTile Generate(ChunkRect chunkRect, IHaveChunks<IDbTile> dbSource, SliceTileGeneratorOptions options, CancellationToken ct)
        {
            var tile = new SliceTile(chunkRect.ToBlockRect());
            var visible = new List<DbBlock>();
            foreach (var chunkPoint in chunkRect.EnumPoints())
            {
                // Cancellation is checked once per chunk, that is, every 256 columns.
                ct.ThrowIfCancellationRequested();
                var dbTile = dbSource.GetChunk(chunkPoint);
                // Columns of a missing chunk are never set on the tile.
                if (dbTile == null)
                    continue;
                var origin = chunkPoint.ToBlockRect();
                // Walks the chunk's 16×16 columns row by row, Z outer and X inner.
                for (var z = origin.Top; z < origin.Bottom; z++)
                {
                    for (var x = origin.Left; x < origin.Right; x++)
                    {
                        var point = new BlockPoint(x, z);
                        Slice(dbTile.GetBlocks(point), options, visible);
                        tile.SetColumn(point, visible);
                    }
                }
            }
            tile.Complete();
            return tile;
        }

        private static void Slice(IEnumerable<DbBlock> blocks, SliceTileGeneratorOptions options, List<DbBlock> visible)
        {
            visible.Clear();
            int? lastY = null;
            var skipping = false;
            foreach (var block in blocks)
            {
                // Blocks above the slice, air and filtered blocks are dropped before they update
                // lastY, so they act as gaps in the column.
                if (block.Y > options.MaxY || options.BlockTypes[block.Id] == BlockType.Air
                    || options.IsFilterEnabled && options.FilteredBlocks[block.Id])
                    continue;
                if (lastY == null)
                    skipping = options.UseUndergroundXRay && block.Y == options.MaxY;
                else if (skipping && block.Y < lastY - 1)
                    skipping = false;
                lastY = block.Y;
                if (skipping)
                    continue;
                visible.Add(block);
                // A covering block hides everything below it, so the column ends here.
                // Non-covering blocks are kept and the scan goes on, so a column with no covering
                // block keeps every block that passed the filters.
                if (!options.NonCoveringBlocks[block.Id])
                    return;
            }
        }
    }
}
