using System;

namespace Unmined.Minecraft.Nbt
{
    public static class TagAccessor
    {
        /// <summary>The value of a numeric tag as a double.</summary>
        public static double GetAsDouble(TagNode node) =>
            (GetNumber(node) ?? throw new InvalidCastException("Not a numeric tag")).ToDouble(null);

        public static double GetAsDoubleDef(TagNode root, string path, double def) => GetNumberAt(root, path)?.ToDouble(null) ?? def;

        public static long GetAsLongDef(TagNode root, string path, long def) => GetNumberAt(root, path)?.ToInt64(null) ?? def;

        public static string GetAsStringDef(TagNode root, string path, string def) => TagFinder.FindTag<TagNodeString>(root, path)?.Data ?? def;

        private static IConvertible GetNumberAt(TagNode root, string path) => GetNumber(TagFinder.FindTag<TagNode>(root, path));

        /// <summary>The value of a numeric tag, null for any other tag.</summary>
        private static IConvertible GetNumber(TagNode node)
        {
            switch (node)
            {
                case TagNodeByte tag:
                    return tag.Data;
                case TagNodeShort tag:
                    return tag.Data;
                case TagNodeInt tag:
                    return tag.Data;
                case TagNodeLong tag:
                    return tag.Data;
                case TagNodeFloat tag:
                    return tag.Data;
                case TagNodeDouble tag:
                    return tag.Data;
                default:
                    return null;
            }
        }
    }
}
