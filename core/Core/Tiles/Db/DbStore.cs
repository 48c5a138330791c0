/*
 * Stores database tiles in a TileStore, keyed by tile coordinate, each with a timestamp and no
 * hash.
 */
using System;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Db
{
    public class DbStore : TileStore<IDbTile>
    {
        public void SetTile(IntPoint tileLocation, IDbTile tile, DateTime timestamp)
        {
            PutTile(tileLocation, tile, timestamp, null);
        }
    }
}
