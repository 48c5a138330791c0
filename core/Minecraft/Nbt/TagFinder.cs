namespace Unmined.Minecraft.Nbt
{
    public static class TagFinder
    {
        /// <summary>The tag at a path of compound names ("Data/Player/Pos"); null when missing or of another type.</summary>
        public static T FindTag<T>(TagNode root, string path) where T : TagNode
        {
            var node = root;
            foreach (var name in path.Split('/'))
                node = (node as TagNodeCompound)?[name];
            return node as T;
        }
    }
}
