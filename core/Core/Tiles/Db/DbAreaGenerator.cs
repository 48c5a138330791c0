/*
 * Builds a DbTile over a rectangle of chunks by reading each loaded chunk column by column and
 * storing the column's non-air blocks with their heights. Chunks the source does not return leave
 * their columns unset. Cancellation is checked once per chunk, and Complete is called after every
 * column has been set.
 */
using System.Collections.Generic;
using System.Threading;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Tiles.Db
{
    public static class DbAreaGenerator
    {
        public static IDbTile Generate(ChunkRect chunkRect, IHaveChunks<IChunk> chunkSource, CancellationToken ct)
        {
            var tile = new DbTile(chunkRect.ToBlockRect());
            var blocks = new List<DbBlock>();
            foreach (var chunkPoint in chunkRect.EnumPoints())
            {
                ct.ThrowIfCancellationRequested();
                var chunk = chunkSource.GetChunk(chunkPoint);
                if (chunk == null)
                    continue;
                var origin = chunkPoint.ToBlockRect();
                for (var z = 0; z < Grid.ChunkSize; z++)
                {
                    for (var x = 0; x < Grid.ChunkSize; x++)
                    {
                        blocks.Clear();
                        // Scanning from HeightLimit - 1 down to 0 adds blocks highest first; a
                        // chunk with HeightLimit 0 gives empty columns.
                        for (var y = chunk.HeightLimit - 1; y >= 0; y--)
                        {
                            var id = chunk.GetBlockNumber(x, y, z);
                            if (id != 0)
                                blocks.Add(new DbBlock(id, chunk.GetBlockData(x, y, z), y));
                        }
                        // The world position is the chunk's block origin plus the local offset
                        // within the chunk.
                        tile.SetColumn(new BlockPoint(origin.X + x, origin.Z + z), blocks);
                    }
                }
            }
            tile.Complete();
            return tile;
        }
    }
}
