/*
 * Holds the settings and per-block lookup tables that SliceTileGenerator consults for each block
 * it scans.
 */
using Unmined.Core.GameRegistry.Blocks;

namespace Unmined.Core.Tiles.Slice
{
    // The arrays are indexed by block number.
    public class SliceTileGeneratorOptions
    {
        /// <summary>
        /// Length of all three arrays; block ids at or above it cannot be looked up.
        /// </summary>
        public const int BlockCount = 4096;

        /// <summary>
        /// Inclusive top of the slice.
        /// </summary>
        public int MaxY { get; set; }

        public bool UseUndergroundXRay { get; set; }

        public BlockType[] BlockTypes { get; set; } = new BlockType[BlockCount];

        public bool[] NonCoveringBlocks { get; set; } = new bool[BlockCount];

        public bool[] FilteredBlocks { get; set; } = new bool[BlockCount];

        public bool IsFilterEnabled { get; set; }
    }
}
