/*
 * Builds block lookup tables from a tab-separated table of block numbers and ids plus the block
 * descriptions of metapacks. When a description has the same id as a line, it fills in the display
 * name, type, non-covering flag and tags; lines without one keep the defaults. Each entry is then
 * indexed by number and by id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Unmined.Core.Metapacks;

namespace Unmined.Core.GameRegistry.Blocks
{
    public class BlockInfoDictionary : IBlockInfoDictionary
    {
        private readonly List<BlockInfo> _all = new List<BlockInfo>();
        private readonly Dictionary<int, BlockInfo> _byNumber = new Dictionary<int, BlockInfo>();
        private readonly Dictionary<string, BlockInfo> _byId = new Dictionary<string, BlockInfo>();

        public BlockInfoDictionary(string blockIdTablePath, IEnumerable<IMetapack> metapacks)
        {
            var descriptions = new Dictionary<string, IMetapackBlock>();
            foreach (var block in metapacks.SelectMany(metapack => metapack.Blocks))
            {
                // A later metapack's description for the same id replaces an earlier one.
                descriptions[block.BlockId] = block;
            }

            foreach (var line in File.ReadAllLines(blockIdTablePath).Where(line => line.Trim().Length > 0))
            {
                var fields = line.Split('\t');
                // A line lacking a tab or a valid number throws here and stops the whole load.
                var info = new BlockInfo { BlockNumber = int.Parse(fields[0]), BlockId = fields[1].Trim() };
                IMetapackBlock description;
                if (descriptions.TryGetValue(info.BlockId, out description))
                {
                    info.DisplayName = description.DisplayName;
                    info.BlockType = description.BlockType;
                    info.IsNonCovering = description.IsNonCovering;
                    info.Tags = description.Tags.ToList();
                }

                _all.Add(info);
                // With duplicate numbers or ids the last line wins in lookups, while every line
                // stays in the full list.
                _byNumber[info.BlockNumber] = info;
                _byId[info.BlockId] = info;
            }
        }

        public IList<BlockInfo> GetAllBlockInfo()
        {
            return _all;
        }

        public BlockInfo GetBlockInfo(int blockNumber, byte? blockData)
        {
            BlockInfo info;
            // blockData is not consulted; an unknown number gives null.
            return _byNumber.TryGetValue(blockNumber, out info) ? info : null;
        }

        public bool GetBlockNumber(string blockId, out int blockNumber, out byte? blockData)
        {
            BlockInfo info;
            var found = _byId.TryGetValue(blockId, out info);
            blockNumber = found ? info.BlockNumber : 0;
            blockData = null;
            return found;
        }
    }
}
