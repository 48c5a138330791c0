/*
 * Per-block colour tables for surface and underground, plus display flags. BlockCount is 65536
 * entries, and block 35 with data 14 sits at 35 * 16 + 14 = 574.
 */
namespace Unmined.Core.Render.Terrain
{
    // Colours are ARGB, indexed by blockNumber * 16 + blockData.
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
