/*
 * Lookups between block numbers, optional data values and string ids; GetBlockNumber returns false
 * for an unknown id.
 */
using System.Collections.Generic;

namespace Unmined.Core.GameRegistry.Blocks
{
    public interface IBlockInfoDictionary
    {
        IList<BlockInfo> GetAllBlockInfo();

        BlockInfo GetBlockInfo(int blockNumber, byte? blockData);

        bool GetBlockNumber(string blockId, out int blockNumber, out byte? blockData);
    }
}
