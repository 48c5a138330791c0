using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Metapacks
{
    /// <summary>A set of block descriptions (names, types, tags): created through the factory.</summary>
    public interface IMetapack : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        ICollection<IMetapackBlock> Blocks { get; set; }
    }
}
