/*
 * A named, observable set of block descriptions; BlockInfoDictionary merges the blocks of enabled
 * packs.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Unmined.Core.Metapacks
{
    public interface IMetapack : INotifyPropertyChanged
    {
        string DisplayName { get; set; }

        ICollection<IMetapackBlock> Blocks { get; set; }
    }
}
