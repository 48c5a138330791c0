using Unmined.WpfControls.Map.Infrastructure;

namespace Unmined.WpfControls.Map.Model
{
    /// <summary>A checkered background, drawn in tiles of the given size in pixels.</summary>
    public class BackgroundLayer : Layer
    {
        public BackgroundLayer(int tileSize)
        {
            TileSize = tileSize;
        }

        public int TileSize { get; }
    }

    /// <summary>The chunk and region borders.</summary>
    public class GridLayer : Layer
    {
    }

    /// <summary>A cross at the content location (the centre of the viewport).</summary>
    public class NavigationLayer : Layer
    {
    }
}
