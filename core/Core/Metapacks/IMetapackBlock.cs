using System.Collections.Generic;
using System.ComponentModel;
using Unmined.Core.GameRegistry.Blocks;

namespace Unmined.Core.Metapacks
{
    /// <summary>The description of one block of a metapack: created through the factory.</summary>
    public interface IMetapackBlock : INotifyPropertyChanged
    {
        BlockType BlockType { get; set; }

        string DisplayName { get; set; }

        /// <summary>True when the map shows the block under this one too (torches, flowers...).</summary>
        bool IsNonCovering { get; set; }

        string RenderClass { get; set; }

        object RenderParams { get; set; }

        ICollection<string> Tags { get; set; }

        string BlockId { get; set; }

        byte Transparency { get; set; }
    }
}
