/*
 * Block is the default value, which entries without a metapack description keep.
 */
namespace Unmined.Core.GameRegistry.Blocks
{
    public enum BlockType : byte
    {
        Block = 0,
        Air = 1,
    }
}
