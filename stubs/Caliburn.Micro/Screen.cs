// Replaces the outside library Caliburn.Micro (not served by any package registry): screens and their life cycle.

using System;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();

        /// <summary>
        /// Activated carries plain EventArgs in this stub, unlike Caliburn.Micro, whose event
        /// arguments tell whether the activation also initialized the screen.
        /// </summary>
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

    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, INotifyPropertyChanged
    {
    }

    public class ViewAware : PropertyChangedBase
    {
        private object _view;

        /// <summary>
        /// Only one view is kept and each call replaces it, unlike Caliburn.Micro, which keeps
        /// views per context and raises an event when one is attached.
        /// </summary>
        public void AttachView(object view)
        {
            _view = view;
        }

        public object GetView()
        {
            return _view;
        }
    }

    public class Screen : ViewAware, IScreen
    {
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;

        public Screen()
        {
            _displayName = GetType().FullName;
        }

        public event EventHandler Activated;

        public event EventHandler<DeactivationEventArgs> Deactivated;

        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(() => DisplayName);
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(() => IsActive);
            }
        }

        public bool IsInitialized
        {
            get { return _isInitialized; }
            private set
            {
                _isInitialized = value;
                NotifyOfPropertyChange(() => IsInitialized);
            }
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
                AttachView(null);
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
    }
}
