using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Unmined.Core
{
    /// <summary>
    /// The user's Minecraft installation, in the application data folder.
    /// </summary>
    public static class MinecraftInstallation
    {
        /// <summary>The game's jar files, relative to the application data folder, newest version first.</summary>
        public static IEnumerable<string> GetJarFiles()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var versionsFolder = Path.Combine(appData, ".minecraft", "versions");
            if (!Directory.Exists(versionsFolder)) return Enumerable.Empty<string>();

            return Directory.EnumerateDirectories(versionsFolder)
                .SelectMany(folder => Directory.EnumerateFiles(folder, "*.jar"))
                .OrderByDescending(Path.GetFileNameWithoutExtension, MinecraftVersionComparer.Default)
                .Select(file => file.Substring(appData.Length + 1))
                .ToList();
        }
    }
}
