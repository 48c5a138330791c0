/*
 * A collection of file-backed items that Refresh brings in line with the disk.
 */
using System.Collections.Generic;

namespace Unmined.Core.Persist
{
    public interface IFilePersistentStore<T>
    {
        IEnumerable<IFilePersistentEntity<T>> Items { get; }

        void Refresh();
    }
}
