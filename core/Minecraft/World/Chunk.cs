/*
 * Decodes a chunk's block sections from its NBT tree into three 16-slot tables (Blocks, Add, Data)
 * keyed by section Y, and tracks HeightLimit as the top of the highest section kept. The getters
 * pick a slot with y >> 4 and index the 4096 entries inside it in Y, Z, X order.
 */
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;

namespace Unmined.Minecraft.World
{
    internal sealed class Chunk : IChunk
    {
        private const int SectionCount = 16;

        private readonly byte[][] _blocks = new byte[SectionCount][];
        private readonly byte[][] _add = new byte[SectionCount][];
        private readonly byte[][] _data = new byte[SectionCount][];

        public Chunk(ChunkPoint location, TagNode nbt)
        {
            Location = location;
            var sections = TagFinder.FindTag<TagNodeList>(nbt, "Level/Sections");
            if (sections == null)
                return;
            foreach (var section in sections.Nodes)
            {
                // A missing Y becomes SectionCount, so the check below skips that section.
                var y = TagFinder.FindTag<TagNodeByte>(section, "Y")?.Data ?? SectionCount;
                var blocks = TagFinder.FindTag<TagNodeByteArray>(section, "Blocks")?.Data;
                if (y >= SectionCount || blocks == null)
                    continue;
                _blocks[y] = blocks;
                _add[y] = TagFinder.FindTag<TagNodeByteArray>(section, "Add")?.Data;
                _data[y] = TagFinder.FindTag<TagNodeByteArray>(section, "Data")?.Data;
                // HeightLimit is only ever raised, so order does not matter: sections Y=3 then Y=0
                // give 64.
                if (y >= HeightLimit / 16)
                    HeightLimit = (y + 1) * 16;
            }
        }

        public ChunkPoint Location { get; }

        public int HeightLimit { get; }

        public int GetBlockNumber(int x, int y, int z)
        {
            var blocks = _blocks[y >> 4];
            if (blocks == null)
                return 0;
            // Example: x=1, y=18, z=2 is section 1, index 2<<8 | 2<<4 | 1 = 545.
            var index = (y & 15) << 8 | z << 4 | x;
            var add = _add[y >> 4];
            return add == null ? blocks[index] : blocks[index] | Nibble(add, index) << 8;
        }

        public byte GetBlockData(int x, int y, int z)
        {
            var data = _data[y >> 4];
            return data == null ? (byte)0 : (byte)Nibble(data, (y & 15) << 8 | z << 4 | x);
        }

        private static int Nibble(byte[] nibbles, int index)
        {
            // Each byte holds two entries, with an even index in the low nibble: index 545 reads
            // the high nibble of byte 272.
            return nibbles[index >> 1] >> ((index & 1) << 2) & 15;
        }
    }
}
