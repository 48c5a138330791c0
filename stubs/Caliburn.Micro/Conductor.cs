// Replaces the outside library Caliburn.Micro (not served by any package registry): conductors of screens.

using System.Linq;

namespace Caliburn.Micro
{
    public abstract class ConductorBase<T> : Screen where T : class
    {
        public abstract void ActivateItem(T item);

        public abstract void DeactivateItem(T item, bool close);

        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is IChild child && child.Parent != this)
                child.Parent = this;
            return newItem;
        }

        /// <summary>Items of a collection conductor: an added item gets this conductor as Parent, a removed one none.</summary>
        protected IObservableCollection<T> CreateItems()
        {
            var items = new BindableCollection<T>();
            items.CollectionChanged += (sender, e) =>
            {
                foreach (var child in (e.OldItems ?? new T[0]).OfType<IChild>())
                    child.Parent = null;
                foreach (var child in (e.NewItems ?? new T[0]).OfType<IChild>())
                    child.Parent = this;
            };
            return items;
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
            get => _activeItem;
            set => ActivateItem(value);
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
            NotifyOfPropertyChange(nameof(ActiveItem));
        }

        protected override void OnActivate()
        {
            TryActivate(ActiveItem);
        }
    }

    /// <summary>Conducts one item at a time: the previous item is closed.</summary>
    public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        public override void ActivateItem(T item)
        {
            ChangeActiveItem(item, true);
        }

        public override void DeactivateItem(T item, bool close)
        {
            if (item != null && item.Equals(ActiveItem))
                ChangeActiveItem(null, close);
        }

        protected override void OnDeactivate(bool close)
        {
            TryDeactivate(ActiveItem, close);
        }

        public static class Collection
        {
            /// <summary>Keeps its items open; one of them is active.</summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                public OneActive()
                {
                    Items = CreateItems();
                }

                public IObservableCollection<T> Items { get; }

                public override void ActivateItem(T item)
                {
                    ChangeActiveItem(item, false);
                }

                /// <summary>Closing removes the item; when it was active, the item after it (else the one before) is activated.</summary>
                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                        return;
                    if (close && item.Equals(ActiveItem))
                    {
                        var index = Items.IndexOf(item);
                        ChangeActiveItem(index + 1 < Items.Count ? Items[index + 1] : index > 0 ? Items[index - 1] : null, true);
                    }
                    else
                    {
                        TryDeactivate(item, close);
                    }
                    if (close)
                        Items.Remove(item);
                }

                protected override T EnsureItem(T newItem)
                {
                    if (newItem != null && !Items.Contains(newItem))
                        Items.Add(newItem);
                    return base.EnsureItem(newItem);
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

            /// <summary>Keeps all its items active while it is active.</summary>
            public class AllActive : ConductorBase<T>
            {
                public AllActive()
                {
                    Items = CreateItems();
                }

                public IObservableCollection<T> Items { get; }

                public override void ActivateItem(T item)
                {
                    if (item == null)
                        return;
                    item = EnsureItem(item);
                    if (IsActive)
                        TryActivate(item);
                }

                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                        return;
                    TryDeactivate(item, close);
                    if (close)
                        Items.Remove(item);
                }

                protected override T EnsureItem(T newItem)
                {
                    if (!Items.Contains(newItem))
                        Items.Add(newItem);
                    return base.EnsureItem(newItem);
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
