/*
 * Defines the tag tree that NbtReader builds: value nodes each holding one typed Data item, lists
 * of child nodes, and compounds mapping names to child nodes. Data setters and the compound's Add
 * are internal, so only this assembly fills those in.
 */
using System.Collections.Generic;

namespace Unmined.Minecraft.Nbt
{
    public abstract class TagNode
    {
    }

    public abstract class TagNodeValue<T> : TagNode
    {
        public T Data { get; internal set; }
    }

    public sealed class TagNodeByte : TagNodeValue<byte>
    {
    }

    public sealed class TagNodeShort : TagNodeValue<short>
    {
    }

    public sealed class TagNodeInt : TagNodeValue<int>
    {
    }

    public sealed class TagNodeLong : TagNodeValue<long>
    {
    }

    public sealed class TagNodeFloat : TagNodeValue<float>
    {
    }

    public sealed class TagNodeDouble : TagNodeValue<double>
    {
    }

    public sealed class TagNodeString : TagNodeValue<string>
    {
    }

    public sealed class TagNodeByteArray : TagNodeValue<byte[]>
    {
    }

    public sealed class TagNodeIntArray : TagNodeValue<int[]>
    {
    }

    public sealed class TagNodeLongArray : TagNodeValue<long[]>
    {
    }

    public sealed class TagNodeList : TagNode
    {
        /// <summary>
        /// The list keeps no element type of its own; its elements can be any TagNode.
        /// </summary>
        public IList<TagNode> Nodes { get; } = new List<TagNode>();
    }

    public sealed class TagNodeCompound : TagNode
    {
        private readonly Dictionary<string, TagNode> _tags = new Dictionary<string, TagNode>();

        public TagNode this[string name]
        {
            // A missing name returns null instead of throwing, which lets TagFinder chain lookups
            // through absent paths.
            get { return _tags.TryGetValue(name, out var tag) ? tag : null; }
        }

        internal void Add(string name, TagNode tag)
        {
            // Plain assignment, so a repeated name keeps the last tag added.
            _tags[name] = tag;
        }
    }
}
