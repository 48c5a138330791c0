/*
 * Resolves a slash-separated path of compound names to a tag of type T, or null.
 */
namespace Unmined.Minecraft.Nbt
{
    public static class TagFinder
    {
        public static T FindTag<T>(TagNode root, string path) where T : TagNode
        {
            var node = root;
            foreach (var name in path.Split('/'))
                node = (node as TagNodeCompound)?[name];
            return node as T;
        }
    }
}
