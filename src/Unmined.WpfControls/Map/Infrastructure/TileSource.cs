using System;
using System.Threading;

namespace Unmined.WpfControls.Map.Infrastructure
{
    /// <summary>
    /// Draws the square tiles of a tile layer. At zoom level z, tile (x, y) covers the content square of side
    /// TileSize / 2^z whose top left corner is (x, y) times that side.
    /// </summary>
    public abstract class TileSource
    {
        protected TileSource(int tileSize)
        {
            TileSize = tileSize;
        }

        /// <summary>Raised (on any thread) when tiles drawn before may have changed.</summary>
        public event EventHandler TilesChanged;

        public int TileSize { get; }

        /// <summary>The tile as TileSize × TileSize premultiplied BGRA pixels; null when there is nothing to draw.</summary>
        public abstract int[] GetTile(int zoomLevel, int tileX, int tileY, CancellationToken ct);

        protected void OnTilesChanged()
        {
            TilesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
