/*
 * Keeps a tree of registered folders and shows a view model for whichever item is selected. On
 * initialize, it reads settings from browsersettings.json next to the executable, or creates empty
 * settings if that fails. If no folders are registered, it adds a Minecraft saves entry. It then
 * builds a CollectionSynchronizer from the settings list, Items, an item factory and a reverse
 * mapping, so the add and remove commands only edit BrowserSettings.RegisteredFolders. Changing
 * the selection swaps ActiveItem through the NotifyOfPropertyChange override. On close, the
 * expanded state is copied into the settings and written back to the file.
 */
using BizKit.Data.Model;
using BizKit.Data.Tools;
using BizKit.Wpf.AppFramework;
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Unmined.WpfApp.Screens;
using Unmined.WpfApp.Screens.Browser;
using Unmined.WpfApp.Screens.Browser.BrowserItems;

namespace Unmined.WpfApp.Views.Browser
{
	public sealed class BrowserViewModel : Conductor<Caliburn.Micro.Screen>
	{
		public BrowserViewModel()
		{
			DisplayName = null;
			Items = new BindableCollection<RegisteredFolderBrowserItem>();
			// Enables the Minecraft-saves command only while Items is empty; it is updated on
			// Count changes, so the initial false stays until Items changes.
			Items.PropertyChanged += (sender, args) =>
			{
				if (args.PropertyName == "Count")
					CanAddMinecraftSaveFolder =
						Items.Count == 0;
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
		/// Selection handling lives here, not in the SelectedItem setter, so it runs for any
		/// notification named SelectedItem. No selection, or an item whose GetViewModel returns
		/// null, falls back to the welcome screen, which is reused if it is already active.
		/// </summary>
		public override void NotifyOfPropertyChange(string propertyName = null)
		{
			base.NotifyOfPropertyChange(propertyName);

			if (propertyName == "SelectedItem")
			{
				var vm = SelectedItem == null ? null : SelectedItem.GetViewModel();
				if (vm == null)
				{
					if (!(ActiveItem is WelcomeViewModel))
						ActiveItem = IoC.Get<WelcomeViewModel>();
				}
				else
				{
					ActiveItem = vm;
				}

				// Only a RegisteredFolderBrowserItem can be removed; any other BrowserItem
				// disables the command.
				CanRemoveSelectedFolder = SelectedItem is RegisteredFolderBrowserItem;
			}
		}

		public void AddFolder()
		{
			var fbd = new FolderBrowserDialog();
			var result = fbd.ShowDialog();
			if (result == DialogResult.OK)
			{
				var folder = Factory.Create<IRegisteredFolder>();
				folder.PathName = fbd.SelectedPath;
				folder.DisplayName = Path.GetFileName(fbd.SelectedPath);
				// GetFileName returns an empty string for a drive root such as C:\, so the full
				// path becomes the display name instead.
				if (string.IsNullOrEmpty(folder.DisplayName)) folder.DisplayName = fbd.SelectedPath;
				BrowserSettings.RegisteredFolders.Add(folder);
			}
		}

		public void AddMinecraftSaveFolder()
		{
			var folder = Factory.Create<IRegisteredFolder>();
			folder.DisplayName = "(Minecraft saves)";
			// Builds the AppData\.minecraft\saves path by string concatenation, whether or not
			// that folder exists.
			folder.PathName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
				"\\.minecraft\\saves";
			BrowserSettings.RegisteredFolders.Add(folder);
		}

		public void RemoveSelectedFolder()
		{
			var item = SelectedItem as RegisteredFolderBrowserItem;
			if (item == null) return;
			// Removal goes through the underlying folder in the settings list, not through the
			// browser item.
			BrowserSettings.RegisteredFolders.Remove(item.Folder);
		}

		protected override void OnDeactivate(bool close)
		{
			base.OnDeactivate(close);
			// Settings are saved only when the screen closes, not on a plain deactivation.
			if (close)
				SaveBrowserSettings();
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			BrowserSettings = LoadBrowserSettings();

			// A first run, or an unreadable settings file, leaves no folders, so the saves folder
			// is registered before the synchronizer is built.
			if (BrowserSettings.RegisteredFolders.Count == 0)
				AddMinecraftSaveFolder();

			_sync =
				new CollectionSynchronizer<IRegisteredFolder, RegisteredFolderBrowserItem>(
					BrowserSettings.RegisteredFolders,
					Items,
					folder =>
					{
						var item = new RegisteredFolderBrowserItem(folder);
						// A lone folder always starts expanded; otherwise an item is expanded if
						// its full path was recorded in ExpandedFolders at the last save.
						item.IsExpanded = BrowserSettings.RegisteredFolders.Count == 1 |
							BrowserSettings.ExpandedFolders.Contains(item.FullPathName);
						return item;
					},
					item => item.Folder);

			ActiveItem = IoC.Get<WelcomeViewModel>();
		}

		private IBrowserSettings LoadBrowserSettings()
		{
			var fileName = Path.Combine(
				Path.GetDirectoryName(Application.ExecutablePath),
				"browsersettings.json");
			IBrowserSettings settings = null;
			// A missing, unreadable or malformed file, or a null deserialization result, all lead
			// to a freshly created settings object.
			if (File.Exists(fileName))
			{
				try
				{
					var json = File.ReadAllText(fileName);
					settings = Factory.DeserializeFromJson<IBrowserSettings>(json);
				}
				catch
				{
				}
			}

			return settings ?? Factory.Create<IBrowserSettings>();
		}

		private void SaveBrowserSettings()
		{
			// Only top-level Items are inspected, so ExpandedFolders ends up holding the full
			// paths of the expanded registered folders.
			BrowserSettings.ExpandedFolders.Clear();
			foreach (var item in
				Items.Where(item => item.IsExpanded))
				BrowserSettings.ExpandedFolders.Add(item.FullPathName);

			// Write failures are swallowed and the settings are simply not persisted.
			try
			{
				var fileName = Path.Combine(
					Path.GetDirectoryName(Application.ExecutablePath),
					"browsersettings.json");
				File.WriteAllText(fileName, Factory.SerializeToJson(BrowserSettings), Encoding.UTF8);
			}
			catch
			{
			}
		}

		private bool _canAddMinecraftSaveFolder;
		private bool _canRemoveSelectedFolder;
		private BrowserItem _selectedItem;
		private CollectionSynchronizer<IRegisteredFolder, RegisteredFolderBrowserItem> _sync;
	}
}
