/*
 * Opens a world folder and reads its gzip-compressed level.dat into WorldProperties at
 * construction. Dimensions are the folders that contain a region subfolder: the id "." stands for
 * the world folder's own region folder, and any other id names a subfolder.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Unmined.Minecraft.Nbt;

namespace Unmined.Minecraft.World
{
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

        public IEnumerable<string> EnumDimensionIds()
        {
            return EnumDimensionIds(Path);
        }

        public static IEnumerable<string> EnumDimensionIds(string path)
        {
            var subFolders = Directory.GetDirectories(path)
                .Where(folder => Directory.Exists(System.IO.Path.Combine(folder, "region")))
                .Select(System.IO.Path.GetFileName)
                .OrderBy(name => name, System.StringComparer.Ordinal);
            // "." comes first, then the subfolders in ordinal order, for example ".", "DIM-1",
            // "DIM1".
            return Directory.Exists(System.IO.Path.Combine(path, "region")) ? new[] { "." }.Concat(subFolders) : subFolders;
        }

        public Dimension GetDimension(string dimensionId)
        {
            // Each call builds a new Dimension with its own empty hold table.
            return new Dimension(dimensionId == "."
                ? System.IO.Path.Combine(Path, "region")
                : System.IO.Path.Combine(Path, dimensionId, "region"));
        }
    }
}
