// Replaces the outside library Caliburn.Micro (not served by any package registry): conductors of screens.

using System.Linq;

namespace Caliburn.Micro
{
    public abstract class ConductorBase<T> : Screen where T : class
    {
        public abstract void ActivateItem(T item);

        /// <summary>
        /// This returns the item unchanged, unlike Caliburn.Micro, which also sets itself as the
        /// Parent of an IChild item.
        /// </summary>
        protected virtual T EnsureItem(T newItem)
        {
            return newItem;
        }

        protected static void TryActivate(object item)
        {
            (item as IActivate)?.Activate();
        }

        protected static void TryDeactivate(object item, bool close)
        {
            (item as IDeactivate)?.Deactivate(close);
        }
    }

    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
    {
        private T _activeItem;

        public T ActiveItem
        {
            get { return _activeItem; }
            set { ActivateItem(value); }
        }

        protected void ChangeActiveItem(T newItem, bool closePrevious)
        {
            if (newItem != null && newItem.Equals(_activeItem))
            {
                if (IsActive)
                    TryActivate(newItem);
                return;
            }
            TryDeactivate(_activeItem, closePrevious);
            newItem = EnsureItem(newItem);
            if (IsActive)
                TryActivate(newItem);
            _activeItem = newItem;
            // Nothing follows the notification here, whereas Caliburn.Micro also raises
            // ActivationProcessed.
            NotifyOfPropertyChange(() => ActiveItem);
        }

        protected override void OnActivate()
        {
            TryActivate(ActiveItem);
        }
    }

    public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        /// <summary>
        /// The previous item is closed without asking CanClose, unlike Caliburn.Micro, which runs
        /// its close strategy first and keeps the old item if closing is refused.
        /// </summary>
        public override void ActivateItem(T item)
        {
            ChangeActiveItem(item, true);
        }

        protected override void OnDeactivate(bool close)
        {
            TryDeactivate(ActiveItem, close);
        }

        public static class Collection
        {
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                private readonly IObservableCollection<T> _items = new BindableCollection<T>();

                public IObservableCollection<T> Items
                {
                    get { return _items; }
                }

                public override void ActivateItem(T item)
                {
                    ChangeActiveItem(item, false);
                }

                protected override T EnsureItem(T newItem)
                {
                    if (newItem != null && !Items.Contains(newItem))
                        Items.Add(newItem);
                    return newItem;
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        TryDeactivate(ActiveItem, false);
                        return;
                    }
                    foreach (var item in Items.ToList())
                        TryDeactivate(item, true);
                    Items.Clear();
                }
            }

            public class AllActive : ConductorBase<T>
            {
                private readonly IObservableCollection<T> _items = new BindableCollection<T>();

                public IObservableCollection<T> Items
                {
                    get { return _items; }
                }

                public override void ActivateItem(T item)
                {
                    if (item == null)
                        return;
                    if (!Items.Contains(item))
                        Items.Add(item);
                    if (IsActive)
                        TryActivate(item);
                }

                protected override void OnActivate()
                {
                    foreach (var item in Items.ToList())
                        TryActivate(item);
                }

                protected override void OnDeactivate(bool close)
                {
                    foreach (var item in Items.ToList())
                        TryDeactivate(item, close);
                    if (close)
                        Items.Clear();
                }
            }
        }
    }
}
