/*
 * Drives the folder browser pane, where the registered folders live in persisted browser settings
 * and Items holds one tree node per folder, linked through a CollectionSynchronizer that has a
 * node factory and a node-to-folder mapping. The add and remove commands edit only the settings
 * list. Changing the selection swaps the conductor's active screen to the selected item's view
 * model, or to the welcome screen. Settings are read from a JSON file under local application data
 * on initialization and are written back, with expanded roots, when the screen closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using BizKit.Data.Model;
using BizKit.Data.Tools;
using BizKit.Wpf.AppFramework;
using Caliburn.Micro;
using Unmined.WpfApp.Screens.Browser.BrowserItems;
using Screen = Caliburn.Micro.Screen;

namespace Unmined.WpfApp.Screens.Browser
{
    public sealed class BrowserViewModel: Conductor<Screen>
    {
        private bool _canAddMinecraftSaveFolder;
        private bool _canRemoveSelectedFolder;
        private BrowserItem _selectedItem;
        /// <summary>
        /// Built in OnInitialize, so Items stays empty before then.
        /// </summary>
        private CollectionSynchronizer<IRegisteredFolder, RegisteredFolderBrowserItem> _sync;

        public BrowserViewModel()
        {
            DisplayName = null;
            Items = new BindableCollection<RegisteredFolderBrowserItem>();
            // The Minecraft saves shortcut is offered only while no root is listed, driven by the
            // collection's Count change notifications.
            Items.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == "Count")
                    CanAddMinecraftSaveFolder = Items.Count == 0;
            };
        }

        public IBrowserSettings BrowserSettings { get; set; }

        public bool CanAddMinecraftSaveFolder
        {
            get { return _canAddMinecraftSaveFolder; }
            private set
            {
                if (value.Equals(_canAddMinecraftSaveFolder)) return;
                _canAddMinecraftSaveFolder = value;
                NotifyOfPropertyChange(() => CanAddMinecraftSaveFolder);
            }
        }

        public bool CanRemoveSelectedFolder
        {
            get { return _canRemoveSelectedFolder; }
            private set
            {
                if (value.Equals(_canRemoveSelectedFolder)) return;
                _canRemoveSelectedFolder = value;
                NotifyOfPropertyChange(() => CanRemoveSelectedFolder);
            }
        }

        [Import]
        public IFactory Factory { get; set; }

        public IObservableCollection<RegisteredFolderBrowserItem> Items { get; private set; }

        public BrowserItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                NotifyOfPropertyChange(() => SelectedItem);
            }
        }

        /// <summary>
        /// Reacts to SelectedItem after the base has raised the notification. A null selection, or
        /// an item that returns no view model, falls back to the welcome screen; otherwise the
        /// item's own view model becomes active. Removal is enabled only for registered-folder
        /// roots, not for nested items.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            base.NotifyOfPropertyChange(propertyName);

            if (propertyName == "SelectedItem")
            {
                Screen screen = SelectedItem == null ? null : SelectedItem.GetViewModel();
                if (screen == null)
                {
                    // Keeps an already active welcome screen instead of replacing it with a new
                    // instance.
                    if (!(ActiveItem is WelcomeViewModel))
                        ActiveItem = IoC.Get<WelcomeViewModel>();
                }
                else
                    ActiveItem = screen;
                CanRemoveSelectedFolder = SelectedItem is RegisteredFolderBrowserItem;
            }
        }

        public void AddFolder()
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult dialogResult = dialog.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                IRegisteredFolder folder = Factory.Create<IRegisteredFolder>();
                folder.PathName = dialog.SelectedPath;
                folder.DisplayName = System.IO.Path.GetFileName(dialog.SelectedPath);
                // For a drive root such as C:\ the file name part is empty, so the full selected
                // path is used as the label.
                if (string.IsNullOrEmpty(folder.DisplayName))
                    folder.DisplayName = dialog.SelectedPath;
                BrowserSettings.RegisteredFolders.Add(folder);
            }
        }

        public void AddMinecraftSaveFolder()
        {
            IRegisteredFolder folder = Factory.Create<IRegisteredFolder>();
            folder.DisplayName = "(Minecraft saves)";
            // Points at the saves folder under roaming application data, whether or not it exists.
            folder.PathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\.minecraft\saves";
            BrowserSettings.RegisteredFolders.Add(folder);
        }

        /// <summary>
        /// Only a top-level registered folder can be unregistered, and only after OK is chosen in
        /// the confirmation box. The removal goes through the settings list, not Items.
        /// </summary>
        public void RemoveSelectedFolder()
        {
            var item = SelectedItem as RegisteredFolderBrowserItem;
            if (item == null)
                return;

            if (System.Windows.Forms.MessageBox.Show(string.Format("Unregister \"{0}\"?", item.DisplayName), "Unregister folder",
                    System.Windows.Forms.MessageBoxButtons.OKCancel) != System.Windows.Forms.DialogResult.OK)
                return;
            BrowserSettings.RegisteredFolders.Remove(item.Folder);
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Settings are written only on close, not on a plain deactivation.
            if (close)
                SaveBrowserSettings();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            BrowserSettings = LoadBrowserSettings();
            // A missing or unreadable settings file yields no folders, so the saves folder is
            // registered before the synchronizer is built and appears as the only root.
            if (BrowserSettings.RegisteredFolders.Count == 0)
                AddMinecraftSaveFolder();

            _sync = new CollectionSynchronizer<IRegisteredFolder, RegisteredFolderBrowserItem>(BrowserSettings.RegisteredFolders, Items,
                folder =>
                {
                    RegisteredFolderBrowserItem item = new RegisteredFolderBrowserItem(folder);
                    // A root starts expanded when it is the only registered folder or was saved as
                    // expanded. For example, a single folder always opens expanded. The
                    // non-short-circuit | evaluates both operands.
                    item.IsExpanded = BrowserSettings.RegisteredFolders.Count == 1 |
                                      BrowserSettings.ExpandedFolders.Contains(item.FullPathName);
                    return item;
                },
                item => item.Folder);

            // The welcome screen shows until something is selected.
            ActiveItem = IoC.Get<WelcomeViewModel>();
        }

        private IBrowserSettings LoadBrowserSettings()
        {
            string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "uNmINeD");
            string settingsPathName = Path.Combine(folderPath, "browsersettings.json");
            IBrowserSettings settings = null;
            if (File.Exists(settingsPathName))
            {
                // Any read or parse failure is swallowed, leaving settings null so fresh defaults
                // are created.
                try
                {
                    settings = Factory.DeserializeFromJson<IBrowserSettings>(File.ReadAllText(settingsPathName));
                }
                catch
                {
                }
            }

            return settings ?? Factory.Create<IBrowserSettings>();
        }

        private void SaveBrowserSettings()
        {
            // The expanded list is rebuilt from scratch so collapsed roots drop out, and only
            // top-level roots are recorded.
            BrowserSettings.ExpandedFolders.Clear();
            foreach (RegisteredFolderBrowserItem item in Items.Where(item => item.IsExpanded))
                BrowserSettings.ExpandedFolders.Add(item.FullPathName);
            try
            {
                string folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "uNmINeD");
                // Creates the settings folder on first save. Write failures are ignored, so
                // closing never throws here.
                Directory.CreateDirectory(folderPath);
                string settingsPathName = Path.Combine(folderPath, "browsersettings.json");
                File.WriteAllText(settingsPathName, Factory.SerializeToJson(BrowserSettings), Encoding.UTF8);    // is saved as UTF8 with BOM
            }
            catch
            {
            }
        }
    }
}
