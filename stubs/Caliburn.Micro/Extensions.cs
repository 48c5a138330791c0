// Replaces the outside library Caliburn.Micro (not served by any package registry): extension methods.

using System;
using System.Collections.Generic;

namespace Caliburn.Micro
{
    public static class ScreenExtensions
    {
        public static void ConductWith<TChild, TParent>(this TChild child, TParent parent)
            where TChild : IActivate, IDeactivate
            where TParent : IActivate, IDeactivate
        {
            var reference = new WeakReference(child);
            EventHandler activated = null;
            EventHandler<DeactivationEventArgs> deactivated = null;
            activated = (sender, e) =>
            {
                if (reference.Target is IActivate target)
                    target.Activate();
                else
                    ((IActivate)sender).Activated -= activated;
            };
            deactivated = (sender, e) =>
            {
                if (reference.Target is IDeactivate target)
                    target.Deactivate(e.WasClosed);
                else
                    ((IDeactivate)sender).Deactivated -= deactivated;
            };
            parent.Activated += activated;
            parent.Deactivated += deactivated;
        }
    }

    public static class EnumerableExtensions
    {
        public static void Apply<T>(this IEnumerable<T> enumerable, Action<T> action)
        {
            foreach (var item in enumerable)
                action(item);
        }
    }
}
