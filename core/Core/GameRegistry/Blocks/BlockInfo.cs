using System.Collections.Generic;

namespace Unmined.Core.GameRegistry.Blocks
{
    public class BlockInfo
    {
        public int BlockNumber { get; set; }

        // Null for the entry that stands for every data value of the block number.
        public byte? BlockData { get; set; }

        public string BlockId { get; set; }

        public string DisplayName { get; set; }

        public BlockType BlockType { get; set; }

        public bool IsNonCovering { get; set; }

        public ICollection<string> Tags { get; set; } = new List<string>();
    }
}
