namespace Unmined.Core.Render.Terrain
{
    /// <summary>
    /// What the terrain renderer needs: a colour for each block (ARGB, indexed by blockNumber * 16 + blockData).
    /// </summary>
    public class TerrainRenderOptions
    {
        public const int BlockCount = 4096 * 16;

        public bool DarkUnderground { get; set; }

        public bool NightMode { get; set; }

        public bool HighlightMode { get; set; }

        public int[] SurfaceBlocks { get; set; } = new int[BlockCount];

        public int[] UndergroundBlocks { get; set; } = new int[BlockCount];
    }
}
