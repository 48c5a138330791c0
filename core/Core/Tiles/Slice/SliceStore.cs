using System;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Slice
{
    /// <summary>
    /// The slice tiles shown on the map, in memory, each with the timestamp of its source and the hash of the
    /// options it was sliced with.
    /// </summary>
    public class SliceStore : TileStore<ISliceTile>
    {
        /// <param name="path">Unused: the tiles are kept in memory.</param>
        public SliceStore(string path)
        {
        }

        public void SetTile(IntPoint tileLocation, SliceTile tile, DateTime timestamp, byte[] hash)
        {
            PutTile(tileLocation, tile, timestamp, hash);
        }

        /// <summary>The hash given with the tile; empty when there is no tile.</summary>
        public byte[] GetTileHash(IntPoint tileLocation)
        {
            return GetHash(tileLocation) ?? new byte[0];
        }

        /// <summary>Drops every tile.</summary>
        public void Flush()
        {
            Clear();
        }
    }
}
