/*
 * Pairs the label of a settings page with the view model type that it opens.
 */
using System;

namespace Unmined.WpfApp.Views.Settings
{
    public class SettingsItem
    {
        public string DisplayName { get; set; }
        public Type ViewModelClass { get; set; }
    }
}
