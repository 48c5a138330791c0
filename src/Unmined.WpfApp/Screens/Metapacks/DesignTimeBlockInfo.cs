/*
 * A plain settable IMetapackBlock that the block view models use as sample data in the designer.
 * None of its properties raise change notifications, even though it derives from
 * PropertyChangedBase.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using Unmined.Core.GameRegistry.Blocks;
using Unmined.Core.Metapacks;

namespace Unmined.WpfApp.Screens.Metapacks
{
    public class DesignTimeBlockInfo : PropertyChangedBase, IMetapackBlock
    {
        public BlockType BlockType { get; set; }

        public string DisplayName { get; set; }

        public bool IsNonCovering { get; set; }

        public string RenderClass { get; set; }

        public object RenderParams { get; set; }

        public ICollection<string> Tags { get; set; }

        public string BlockId { get; set; }

        public byte Transparency { get; set; }
    }
}
