// Replaces the outside library Caliburn.Micro (not served by any package registry): observable collections.

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        void AddRange(IEnumerable<T> items);
    }

    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        public BindableCollection()
        {
        }

        public BindableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// AddRange here raises one Add event per item, whereas Caliburn.Micro raises a single
        /// Reset.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
                Add(item);
        }
    }
}
