/*
 * Lists the jar files in each subfolder of .minecraft\versions under the user's roaming AppData,
 * newest version name first, as paths relative to AppData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Unmined.Core
{
    public static class MinecraftInstallation
    {
        public static IEnumerable<string> GetJarFiles()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var versionsFolder = Path.Combine(appData, ".minecraft", "versions");
            // A missing versions folder gives an empty list rather than an exception.
            if (!Directory.Exists(versionsFolder)) return Enumerable.Empty<string>();

            return Directory.EnumerateDirectories(versionsFolder)
                .SelectMany(folder => Directory.EnumerateFiles(folder, "*.jar"))
                .OrderByDescending(Path.GetFileNameWithoutExtension, MinecraftVersionComparer.Default)
                .Select(file => file.Substring(appData.Length + 1))
                .ToList();
        }
    }
}
