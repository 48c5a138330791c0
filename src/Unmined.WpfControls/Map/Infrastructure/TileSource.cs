using System;
using System.Threading;

namespace Unmined.WpfControls.Map.Infrastructure
{
    // At zoom level z, tile (x, y) covers the content square of side TileSize / 2^z whose top left corner is (x, y) times that side.
    public abstract class TileSource
    {
        protected TileSource(int tileSize)
        {
            TileSize = tileSize;
        }

        // Raised on any thread.
        public event EventHandler TilesChanged;

        public int TileSize { get; }

        // Premultiplied BGRA pixels; null when there is nothing to draw.
        public abstract int[] GetTile(int zoomLevel, int tileX, int tileY, CancellationToken ct);

        protected void OnTilesChanged()
        {
            TilesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
