using System.Collections.Generic;

namespace Unmined.Core.Persist
{
    /// <summary>The models read from the JSON files of a folder.</summary>
    public interface IFilePersistentStore<T>
    {
        IEnumerable<IFilePersistentEntity<T>> Items { get; }

        /// <summary>Reads the folder again: changed files update their entity, new files are added, deleted ones removed.</summary>
        void Refresh();
    }
}
