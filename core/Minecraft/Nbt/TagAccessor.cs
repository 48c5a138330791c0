/*
 * Reads numeric and string values from a tag tree, either from a given node or from a
 * slash-separated path resolved by TagFinder. Any of the six numeric tag kinds is accepted and
 * converted through IConvertible, so a byte, int or float tag can be read as a double or a long.
 */
using System;

namespace Unmined.Minecraft.Nbt
{
    public static class TagAccessor
    {
        public static double GetAsDouble(TagNode node)
        {
            // Throws InvalidCastException when the node is null or not numeric.
            return (GetNumber(node) ?? throw new InvalidCastException("Not a numeric tag")).ToDouble(null);
        }

        public static double GetAsDoubleDef(TagNode root, string path, double def)
        {
            // A missing path or a non-numeric tag yields def instead of an exception.
            return GetNumberAt(root, path)?.ToDouble(null) ?? def;
        }

        public static long GetAsLongDef(TagNode root, string path, long def)
        {
            // A float or double goes through IConvertible.ToInt64, which rounds to the nearest
            // whole number with halves to even and throws OverflowException when the value is out
            // of range.
            return GetNumberAt(root, path)?.ToInt64(null) ?? def;
        }

        public static string GetAsStringDef(TagNode root, string path, string def)
        {
            // Only string tags count; a numeric tag at the path yields def.
            return TagFinder.FindTag<TagNodeString>(root, path)?.Data ?? def;
        }

        private static IConvertible GetNumberAt(TagNode root, string path)
        {
            return GetNumber(TagFinder.FindTag<TagNode>(root, path));
        }

        /// <summary>
        /// Returns the boxed Data value, or null for list, compound, array and string tags.
        /// </summary>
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
