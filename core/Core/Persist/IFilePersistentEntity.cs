using System.ComponentModel;

namespace Unmined.Core.Persist
{
    /// <summary>A model read from a JSON file.</summary>
    public interface IFilePersistentEntity<T> : INotifyPropertyChanged
    {
        T Entity { get; }

        bool IsEnabled { get; set; }

        /// <summary>The full path of the file.</summary>
        string FileName { get; }
    }
}
