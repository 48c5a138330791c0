using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unmined.Minecraft.Nbt;

namespace Unmined.Minecraft.World
{
    /// <summary>
    /// A world folder: level.dat and the dimensions ("." is the folder's own region/, others are sub-folders holding region/).
    /// </summary>
    public class World
    {
        public World(string path)
        {
            Path = path;
            using (var file = File.OpenRead(System.IO.Path.Combine(path, "level.dat")))
            using (var stream = new GZipStream(file, CompressionMode.Decompress))
                WorldProperties = new WorldProperties(NbtReader.Read(stream));
        }

        public string Path { get; }

        public WorldProperties WorldProperties { get; }

        public IEnumerable<string> EnumDimensionIds() => EnumDimensionIds(Path);

        /// <summary>"." first when the folder holds region/, then every sub-folder holding region/, by name.</summary>
        public static IEnumerable<string> EnumDimensionIds(string path)
        {
            var subFolders = Directory.GetDirectories(path)
                .Where(folder => Directory.Exists(System.IO.Path.Combine(folder, "region")))
                .Select(System.IO.Path.GetFileName)
                .OrderBy(name => name, System.StringComparer.Ordinal);
            return Directory.Exists(System.IO.Path.Combine(path, "region")) ? new[] { "." }.Concat(subFolders) : subFolders;
        }

        public Dimension GetDimension(string dimensionId) => new Dimension(dimensionId == "."
            ? System.IO.Path.Combine(Path, "region")
            : System.IO.Path.Combine(Path, dimensionId, "region"));
    }
}
