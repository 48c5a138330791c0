/*
 * Shows a list of Minecraft jar file entries, taken from MinecraftInstallation.GetJarFiles when
 * the screen first initializes.
 */
using Caliburn.Micro;
using Unmined.Core;

namespace Unmined.WpfApp.Screens.Settings
{
	public class TextureSettingsViewModel : Screen
	{
		private IObservableCollection<string> _minecraftJarFiles;


		public IObservableCollection<string> MinecraftJarFiles
		{
			get { return _minecraftJarFiles; }
			set
			{
				if (Equals(value, _minecraftJarFiles)) return;
				_minecraftJarFiles = value;
				NotifyOfPropertyChange(() => MinecraftJarFiles);
			}
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// The list is built only here, so an already initialized instance keeps this first
			// result.
			MinecraftJarFiles = new BindableCollection<string>(MinecraftInstallation.GetJarFiles());
		}
	}
}
