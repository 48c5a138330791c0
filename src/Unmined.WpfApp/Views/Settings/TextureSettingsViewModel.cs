/*
 * Lists Minecraft client jar files for the texture settings: each *.jar directly inside every
 * subfolder of .minecraft\versions under the roaming application-data folder, or nothing if that
 * folder is absent. On initialization the paths are sorted by file name without extension through
 * MinecraftVersionComparer.Default, reversed, and published through a change-notifying property.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Caliburn.Micro;
using Unmined.Core;

namespace Unmined.WpfApp.Views.Settings
{
    public class TextureSettingsViewModel : Screen
    {
        IObservableCollection<string> _minecraftJarFiles;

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
            MinecraftJarFiles = new BindableCollection<string>(EnumMinecraftJarFiles().OrderBy(Path.GetFileNameWithoutExtension, MinecraftVersionComparer.Default).Reverse());
        }

        IEnumerable<string> EnumMinecraftJarFiles()
        {
            var appdata = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            var dataDir = Path.Combine(appdata, ".minecraft\\versions");
            if (Directory.Exists(dataDir))
            {
                foreach (var versionDir in Directory.EnumerateDirectories(dataDir))
                {
                    foreach (var jarFile in Directory.EnumerateFiles(versionDir, "*.jar"))
                        yield return jarFile.Substring(appdata.Length + 1);
                }
            }
        }
    }
}
