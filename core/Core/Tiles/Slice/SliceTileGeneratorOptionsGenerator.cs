/*
 * Builds SliceTileGeneratorOptions from a block dictionary. For each of the 4096 block numbers it
 * records the block type and whether the block is non-covering, and a number with no info becomes
 * a covering BlockType.Block. When filtering is enabled it then marks blocks in FilteredBlocks
 * that the filter items' text names, either by block name or by tag.
 */
using System;
using System.Linq;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Instance;

namespace Unmined.Core.Tiles.Slice
{
    public static class SliceTileGeneratorOptionsGenerator
    {
        // blockFilterOptions: null for no filter.
        public static SliceTileGeneratorOptions Generate(IBlockInfoDictionary dictionary, int maxY, bool useUndergroundXRay, IBlockFilterOptions blockFilterOptions)
        {
            var options = new SliceTileGeneratorOptions
            {
                MaxY = maxY,
                UseUndergroundXRay = useUndergroundXRay,
                IsFilterEnabled = blockFilterOptions != null && blockFilterOptions.IsEnabled
            };
            for (var number = 0; number < SliceTileGeneratorOptions.BlockCount; number++)
            {
                var info = dictionary.GetBlockInfo(number, null);
                options.BlockTypes[number] = info?.BlockType ?? BlockType.Block;
                options.NonCoveringBlocks[number] = info != null && info.IsNonCovering;
            }
            if (!options.IsFilterEnabled)
                return options;

            // Each qualifying item's FilterText is split on newlines, trimmed, and blank lines are
            // dropped; the query is lazy and runs in the loop below.
            var lines = blockFilterOptions.Items
                .Where(item => !item.IsEnabled && item.FilterText != null)
                .SelectMany(item => item.FilterText.Split('\n'))
                .Select(line => line.Trim())
                .Where(line => line.Length > 0);
            foreach (var line in lines)
            {
                if (line.StartsWith("#"))
                {
                    // A leading '#' names a tag, and every block with a tag equal to it or below
                    // it matches once leading '#' characters are stripped from the block's tag.
                    // Example: '#stone' matches 'stone' and 'Stone.granite' but not 'stonework'.
                    foreach (var info in dictionary.GetAllBlockInfo().Where(info => info.Tags.Any(tag => IsTagOrBelow(tag.TrimStart('#'), line.Substring(1)))))
                        options.FilteredBlocks[info.BlockNumber] = true;
                }
                else
                {
                    int number;
                    byte? data;
                    // Any other line is a block name, and names the dictionary cannot resolve are
                    // ignored.
                    if (dictionary.GetBlockNumber(line, out number, out data))
                        options.FilteredBlocks[number] = true;
                }
            }
            return options;
        }

        private static bool IsTagOrBelow(string tag, string filterTag)
        {
            // The comparison ignores case, and appending '.' makes the prefix test match only
            // whole dotted segments.
            return tag.Equals(filterTag, StringComparison.OrdinalIgnoreCase)
                || tag.StartsWith(filterTag + ".", StringComparison.OrdinalIgnoreCase);
        }
    }
}
