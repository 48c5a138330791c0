/*
 * Keeps generated slice tiles together with a content hash per tile.
 */
using System;
using Unmined.Core.Tiles.Db;
using Unmined.Minecraft.Geometry;

namespace Unmined.Core.Tiles.Slice
{
    public class SliceStore : TileStore<ISliceTile>
    {
        public SliceStore(string path)
        {
        }

        public void SetTile(IntPoint tileLocation, SliceTile tile, DateTime timestamp, byte[] hash)
        {
            PutTile(tileLocation, tile, timestamp, hash);
        }

        public byte[] GetTileHash(IntPoint tileLocation)
        {
            // An absent tile or a null hash both give an empty array, so callers always get a
            // non-null value.
            return GetHash(tileLocation) ?? new byte[0];
        }

        public void Flush()
        {
            // Drops every tile and raises Updated once over their former bounds.
            Clear();
        }
    }
}
