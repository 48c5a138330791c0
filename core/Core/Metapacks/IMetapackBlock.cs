using System.Collections.Generic;
using System.ComponentModel;
using Unmined.Core.GameRegistry.Blocks;

namespace Unmined.Core.Metapacks
{
    public interface IMetapackBlock : INotifyPropertyChanged
    {
        BlockType BlockType { get; set; }

        string DisplayName { get; set; }

        // True when the map shows the block under this one too (torches, flowers...).
        bool IsNonCovering { get; set; }

        string RenderClass { get; set; }

        object RenderParams { get; set; }

        ICollection<string> Tags { get; set; }

        string BlockId { get; set; }

        byte Transparency { get; set; }
    }
}
