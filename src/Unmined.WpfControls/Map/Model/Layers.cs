/*
 * Layer types with no behaviour beyond Layer's own; BackgroundLayer only carries a tile size.
 */
using Unmined.WpfControls.Map.Infrastructure;

namespace Unmined.WpfControls.Map.Model
{
    public class BackgroundLayer : Layer
    {
        public BackgroundLayer(int tileSize)
        {
            TileSize = tileSize;
        }

        public int TileSize { get; }
    }

    public class GridLayer : Layer
    {
    }

    public class NavigationLayer : Layer
    {
    }
}
