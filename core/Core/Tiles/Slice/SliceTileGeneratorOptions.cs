using Unmined.Core.GameRegistry.Blocks;

namespace Unmined.Core.Tiles.Slice
{
    /// <summary>
    /// How columns are sliced; the arrays are indexed by block number.
    /// </summary>
    public class SliceTileGeneratorOptions
    {
        public const int BlockCount = 4096;

        public int MaxY { get; set; }

        public bool UseUndergroundXRay { get; set; }

        public BlockType[] BlockTypes { get; set; } = new BlockType[BlockCount];

        public bool[] NonCoveringBlocks { get; set; } = new bool[BlockCount];

        /// <summary>The blocks hidden while <see cref="IsFilterEnabled"/>.</summary>
        public bool[] FilteredBlocks { get; set; } = new bool[BlockCount];

        public bool IsFilterEnabled { get; set; }
    }
}
