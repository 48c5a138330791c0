// Replaces the outside library Caliburn.Micro (not served by any package registry): the service locator and design mode.

using System;
using System.ComponentModel;

namespace Caliburn.Micro
{
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) => throw new InvalidOperationException("IoC is not initialized.");

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }

    public static class Execute
    {
        /// <summary>
        /// Read from LicenseManager here; Caliburn.Micro reads the WPF designer property.
        /// </summary>
        public static bool InDesignMode
        {
            get { return LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
        }
    }
}
