// Replaces the outside library Caliburn.Micro (not served by any package registry): property change notification.

using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Caliburn.Micro
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on the calling thread here; Caliburn.Micro dispatches to the UI thread.
        /// </summary>
        public virtual void NotifyOfPropertyChange(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(((MemberExpression)property.Body).Member.Name);
        }
    }
}
