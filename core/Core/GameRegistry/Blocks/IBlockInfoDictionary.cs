using System.Collections.Generic;

namespace Unmined.Core.GameRegistry.Blocks
{
    /// <summary>
    /// Resolves block numbers and data values to block information and block ids back to numbers.
    /// </summary>
    public interface IBlockInfoDictionary
    {
        /// <summary>All known blocks: one entry per block number (BlockData null) and one per named variant.</summary>
        IList<BlockInfo> GetAllBlockInfo();

        /// <summary>The variant of <paramref name="blockData"/> when one is known, else the block number's entry; null when unknown.</summary>
        BlockInfo GetBlockInfo(int blockNumber, byte? blockData);

        /// <summary>False when the id is unknown; <paramref name="blockData"/> is null unless the id names a variant.</summary>
        bool GetBlockNumber(string blockId, out int blockNumber, out byte? blockData);
    }
}
