/*
 * One stored item: its entity, the file it came from and an enable flag.
 */
using System.ComponentModel;

namespace Unmined.Core.Persist
{
    public interface IFilePersistentEntity<T> : INotifyPropertyChanged
    {
        T Entity { get; }

        bool IsEnabled { get; set; }

        string FileName { get; }
    }
}
