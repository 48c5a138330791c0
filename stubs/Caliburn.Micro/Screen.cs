// Replaces the outside library Caliburn.Micro (not served by any package registry): screens and their life cycle.

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();

        event EventHandler Activated;
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);

        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, INotifyPropertyChanged
    {
    }

    /// <summary>A model that keeps the views attached to it, one per context.</summary>
    public class ViewAware : PropertyChangedBase
    {
        private static readonly object DefaultContext = new object();

        protected IDictionary<object, object> Views { get; } = new Dictionary<object, object>();

        public void AttachView(object view, object context = null)
        {
            Views[context ?? DefaultContext] = view;
        }

        public object GetView(object context = null)
        {
            Views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }
    }

    public class Screen : ViewAware, IScreen, IChild
    {
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;
        private object _parent;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public event EventHandler Activated;

        public event EventHandler<DeactivationEventArgs> Deactivated;

        public string DisplayName
        {
            get => _displayName;
            set => Set(ref _displayName, value);
        }

        public bool IsActive
        {
            get => _isActive;
            private set => Set(ref _isActive, value);
        }

        public bool IsInitialized
        {
            get => _isInitialized;
            private set => Set(ref _isInitialized, value);
        }

        public object Parent
        {
            get => _parent;
            set => Set(ref _parent, value);
        }

        void IActivate.Activate()
        {
            if (IsActive)
                return;
            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
            }
            IsActive = true;
            OnActivate();
            Activated?.Invoke(this, EventArgs.Empty);
        }

        void IDeactivate.Deactivate(bool close)
        {
            if (!IsActive && !(IsInitialized && close))
                return;
            IsActive = false;
            OnDeactivate(close);
            Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
            if (close)
                Views.Clear();
        }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnActivate()
        {
        }

        protected virtual void OnDeactivate(bool close)
        {
        }

        private void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            NotifyOfPropertyChange(propertyName);
        }
    }
}
