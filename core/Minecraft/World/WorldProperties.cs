/*
 * Reads typed properties from the Data compound of level.dat's NBT tree, falling back to empty
 * text or zero when a tag is missing. The whole tree is kept in Nbt.
 */
using System;
using System.Globalization;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;

namespace Unmined.Minecraft.World
{
    public class WorldProperties
    {
        public WorldProperties(TagNode nbt)
        {
            Nbt = nbt;
            LevelName = TagAccessor.GetAsStringDef(nbt, "Data/LevelName", "");
            RandomSeed = TagAccessor.GetAsLongDef(nbt, "Data/RandomSeed", 0);
            // The spawn coordinates are read as longs and narrowed to int.
            SpawnPosition = new BlockPoint((int)TagAccessor.GetAsLongDef(nbt, "Data/SpawnX", 0), (int)TagAccessor.GetAsLongDef(nbt, "Data/SpawnZ", 0));
            var position = TagFinder.FindTag<TagNodeList>(nbt, "Data/Player/Pos");
            // Pos elements 0 and 2 give the X and Z coordinates. Floor turns -0.5 into -1, rather
            // than the 0 a plain cast would give.
            PlayerPosition = position == null
                ? SpawnPosition
                : new BlockPoint((int)Math.Floor(TagAccessor.GetAsDouble(position.Nodes[0])), (int)Math.Floor(TagAccessor.GetAsDouble(position.Nodes[2])));
            GeneratorName = TagAccessor.GetAsStringDef(nbt, "Data/generatorName", "");
            // The version is stored as invariant text, so a missing tag yields "0".
            GeneratorVersion = TagAccessor.GetAsLongDef(nbt, "Data/generatorVersion", 0).ToString(CultureInfo.InvariantCulture);
            GeneratorOptions = TagAccessor.GetAsStringDef(nbt, "Data/generatorOptions", "");
        }

        public TagNode Nbt { get; }

        public string LevelName { get; }

        public long RandomSeed { get; }

        public BlockPoint SpawnPosition { get; }

        public BlockPoint PlayerPosition { get; }

        public string GeneratorName { get; }

        public string GeneratorVersion { get; }

        public string GeneratorOptions { get; }
    }
}
