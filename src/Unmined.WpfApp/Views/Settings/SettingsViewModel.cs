/*
 * Lists settings pages and shows the screen for the selected page. OnInitialize adds the only
 * entry, Textures. Selecting an item resolves its ViewModelClass through IoC and activates it,
 * while clearing the selection leaves no active item.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;

namespace Unmined.WpfApp.Views.Settings
{
    public sealed class SettingsViewModel : Conductor<Caliburn.Micro.Screen>
    {
        private IObservableCollection<SettingsItem> _items;

        private SettingsItem _selectedItem;

        public SettingsViewModel()
        {
            DisplayName = null;
            // Created here so that OnInitialize can add entries to it.
            Items = new BindableCollection<SettingsItem>();
        }

        public IObservableCollection<SettingsItem> Items
        {
            get { return _items; }
            set
            {
                if (Equals(value, _items))
                {
                    return;
                }
                _items = value;
                NotifyOfPropertyChange(() => Items);
            }
        }

        public SettingsItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem))
                {
                    return;
                }
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);
            if (propertyName == "SelectedItem")
            {
                // The screen is resolved again on every selection change. If the resolved instance
                // is not a Screen, the "as" cast yields null and no item is active.
                ActiveItem = SelectedItem == null
                    ? null
                    : IoC.GetInstance(SelectedItem.ViewModelClass, null) as Screen;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Items.Add(new SettingsItem
            {
                DisplayName = "Textures",
                ViewModelClass = typeof (TextureSettingsViewModel)
            });
        }
    }
}
