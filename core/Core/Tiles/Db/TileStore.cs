/*
 * Keeps map tiles of 256×256 blocks in a dictionary keyed by tile coordinate, each with a
 * timestamp and an optional hash. Chunk-based queries are answered by mapping the chunk to the
 * tile that contains it. Subclasses add tiles through PutTile. PutTile, a successful RemoveTile
 * and a non-empty Clear raise Updated with the affected area in chunks. HoldArea and ReleaseArea
 * keep a reference count per tile, so the last release over a tile evicts it. One lock on the tile
 * dictionary guards both dictionaries, and Updated is raised only after that lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.World;

namespace Unmined.Core.Tiles.Db
{
    public abstract class TileStore<T> : IHaveChunks<T>, ICache
        where T : class
    {
        private readonly Dictionary<IntPoint, Entry> _tiles = new Dictionary<IntPoint, Entry>();
        /// <summary>
        /// Count of outstanding HoldArea calls per tile; an entry exists only while its count is at
        /// least 1.
        /// </summary>
        private readonly Dictionary<IntPoint, int> _holds = new Dictionary<IntPoint, int>();

        public event EventHandler<ChunkRect> Updated;

        /// <summary>
        /// Tile edge in blocks, so one tile spans 16×16 chunks; every tile-to-block conversion here
        /// uses it.
        /// </summary>
        public int TileSize
        {
            get { return 256; }
        }

        public ChunkRect BoundsChunkRect
        {
            get
            {
                lock (_tiles)
                {
                    if (_tiles.Count == 0)
                        return ChunkRect.Empty;
                    // Tile bounds with exclusive right and bottom are scaled to blocks, then to
                    // chunks. Example: tiles (0,0) and (2,-1) give tile rect 0,-1 to 3,1, which
                    // becomes blocks 0,-256 to 768,256 and chunks 0,-16 to 48,16.
                    return IntRect.FromLtrb(_tiles.Keys.Min(p => p.X), _tiles.Keys.Min(p => p.Z), _tiles.Keys.Max(p => p.X) + 1, _tiles.Keys.Max(p => p.Z) + 1)
                        .ToBlockRect(TileSize).ToChunkRect();
                }
            }
        }

        /// <summary>
        /// Returns the whole tile that covers the chunk, not a per-chunk object, or null if that
        /// tile is absent.
        /// </summary>
        public T GetChunk(ChunkPoint chunkLocation)
        {
            return GetEntry(TileOf(chunkLocation))?.Tile;
        }

        public DateTime GetChunkTimestamp(ChunkPoint chunkLocation)
        {
            return GetTileTimestamp(TileOf(chunkLocation));
        }

        public bool HasChunk(ChunkPoint chunkLocation)
        {
            return GetEntry(TileOf(chunkLocation)) != null;
        }

        public bool HasChunks(ChunkRect chunkRect)
        {
            // True if any stored tile overlaps the chunk rect. Example: chunks (15,0,2,1) cover
            // blocks 240 to 272, so tiles (0,0) and (1,0) are checked.
            return chunkRect.ToBlockRect().ToIntRect(TileSize).EnumPoints().Any(p => GetEntry(p) != null);
        }

        public DateTime GetTileTimestamp(IntPoint tileLocation)
        {
            // A missing tile reports DateTime.MinValue, which is earlier than any real timestamp.
            return GetEntry(tileLocation)?.Timestamp ?? DateTime.MinValue;
        }

        public void RemoveTile(IntPoint tileLocation)
        {
            bool removed;
            // The event fires only if the key existed, and it fires outside the lock.
            lock (_tiles)
                removed = _tiles.Remove(tileLocation);
            if (removed)
                OnUpdated(new IntRect(tileLocation.X, tileLocation.Z, 1, 1));
        }

        public void HoldArea(BlockRect blockRect)
        {
            lock (_tiles)
            {
                foreach (var point in blockRect.ToIntRect(TileSize).EnumPoints())
                {
                    int count;
                    // For a tile held for the first time, TryGetValue leaves count at 0, so the
                    // stored count becomes 1.
                    _holds.TryGetValue(point, out count);
                    _holds[point] = count + 1;
                }
            }
        }

        public void ReleaseArea(BlockRect blockRect)
        {
            lock (_tiles)
            {
                foreach (var point in blockRect.ToIntRect(TileSize).EnumPoints())
                {
                    int count;
                    // Releasing a tile that was never held does nothing.
                    if (!_holds.TryGetValue(point, out count))
                        continue;
                    if (count > 1)
                    {
                        _holds[point] = count - 1;
                        continue;
                    }
                    // The last release drops both the hold and the cached tile.
                    _holds.Remove(point);
                    _tiles.Remove(point);
                }
            }
        }

        protected void PutTile(IntPoint tileLocation, T tile, DateTime timestamp, byte[] hash)
        {
            // Overwrites any existing entry for the same tile.
            lock (_tiles)
                _tiles[tileLocation] = new Entry { Tile = tile, Timestamp = timestamp, Hash = hash };
            OnUpdated(new IntRect(tileLocation.X, tileLocation.Z, 1, 1));
        }

        protected byte[] GetHash(IntPoint tileLocation)
        {
            return GetEntry(tileLocation)?.Hash;
        }

        protected void Clear()
        {
            // Bounds are captured before clearing so the event covers the tiles that were removed.
            var bounds = BoundsChunkRect;
            lock (_tiles)
                _tiles.Clear();
            if (!bounds.IsEmpty)
                Updated?.Invoke(this, bounds);
        }

        private Entry GetEntry(IntPoint tileLocation)
        {
            Entry entry;
            lock (_tiles)
                return _tiles.TryGetValue(tileLocation, out entry) ? entry : null;
        }

        private IntPoint TileOf(ChunkPoint chunkLocation)
        {
            // Example: chunk (17,-1) covers blocks 272,-16, and floor division by 256 gives tile
            // (1,-1).
            return chunkLocation.ToBlockRect().ToIntRect(TileSize).TopLeft;
        }

        private void OnUpdated(IntRect tileRect)
        {
            Updated?.Invoke(this, tileRect.ToBlockRect(TileSize).ToChunkRect());
        }

        private class Entry
        {
            public T Tile;
            public DateTime Timestamp;
            public byte[] Hash;
        }
    }
}
