/*
 * Builds a world on disk byte by byte. Nbt appends big-endian NBT tags to a memory stream. Chunk
 * collects block ids and 4-bit data per 16-high section and serialises itself through Nbt.
 * WriteRegion zlib-wraps each chunk and lays it out in a region file behind a header of locations
 * and timestamps. level.dat is written as gzip-compressed NBT, and each call returns the path of a
 * folder of its own.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace Unmined.Tests
{
    // Writes a small world (numeric block ids) into a new temporary folder. level.dat: "TestWorld", seed 12345,
    // generator "default" 1, spawn 8 64 -8, player 20.5 70 -30.5. Region r.0.0: chunk 0,0 with bedrock at y 0,
    // stone 1-59 (air 20-24 where x < 8, a cave), dirt 60-62, grass 63, and at y 64 a torch (50:5) at 2,3,
    // tall grass (31:1) at 4,4 and a flower (38) at 6,6; chunk 1,0 with bedrock, stone 1-55, sand 56-58 and
    // water 59-62. Region r.-1.-1: chunk -1,-1 with bedrock, stone 1-9, cobblestone at 10 and a gold block (41)
    // at 15,10,15. The nether (DIM-1, left out when withNether is false): chunk 0,0 of netherrack, y 0-99.
    public static class TestWorld
    {
        public static string Create(bool withNether = true)
        {
            // A new GUID per call keeps worlds made by concurrent tests from sharing a folder.
            var path = Path.Combine(Path.GetTempPath(), "unmined-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);

            // Begin("") opens the unnamed root compound, and each End closes the innermost one, so
            // the last three close Player, Data and the root. Pos is a list of item type 6, the
            // NBT double, with count 3, and its items are written without names.
            var level = new Nbt().Begin("").Begin("Data").String("LevelName", "TestWorld").Long("RandomSeed", 12345)
                .Int("SpawnX", 8).Int("SpawnY", 64).Int("SpawnZ", -8).String("generatorName", "default")
                .Int("generatorVersion", 1).String("generatorOptions", "")
                .Begin("Player").List("Pos", 6, 3).Double(20.5).Double(70.0).Double(-30.5).End().End().End();
            using (var gzip = new GZipStream(File.Create(Path.Combine(path, "level.dat")), CompressionMode.Compress))
                gzip.Write(level.ToArray(), 0, (int)level.Length);

            Chunk grass = new Chunk(), sand = new Chunk { X = 1 }, gold = new Chunk { X = -1, Z = -1 }, nether = new Chunk();
            for (var z = 0; z < 16; z++)
            {
                for (var x = 0; x < 16; x++)
                {
                    // Set overwrites the id, so later fills replace earlier ones. The cave fill
                    // below must run after the stone fill for that reason.
                    grass.Fill(x, z, 0, 0, 7).Fill(x, z, 1, 59, 1).Fill(x, z, 60, 62, 3).Fill(x, z, 63, 63, 2);
                    if (x < 8)
                        grass.Fill(x, z, 20, 24, 0);
                    sand.Fill(x, z, 0, 0, 7).Fill(x, z, 1, 55, 1).Fill(x, z, 56, 58, 12).Fill(x, z, 59, 62, 9);
                    gold.Fill(x, z, 0, 0, 7).Fill(x, z, 1, 9, 1).Fill(x, z, 10, 10, 4);
                    nether.Fill(x, z, 0, 99, 87);
                }
            }
            // The data values 5 and 1 are ORed into nibbles that are still zero, because every
            // fill used data 0.
            grass.Set(2, 64, 3, 50, 5).Set(4, 64, 4, 31, 1).Set(6, 64, 6, 38, 0);
            gold.Set(15, 10, 15, 41, 0);

            WriteRegion(Path.Combine(path, "region", "r.0.0.mca"), grass, sand);
            WriteRegion(Path.Combine(path, "region", "r.-1.-1.mca"), gold);
            if (withNether)
                WriteRegion(Path.Combine(path, "DIM-1", "region", "r.0.0.mca"), nether);
            return path;
        }

        private static void WriteRegion(string path, params Chunk[] chunks)
        {
            // The header holds 1024 four-byte location entries in the first 4096 bytes, then 1024
            // four-byte timestamps.
            var header = new byte[8192];
            var body = new Nbt();
            foreach (var chunk in chunks)
            {
                var data = Zlib(chunk.ToNbt());
                // The chunk needs its data plus a 5-byte prefix, rounded up to whole 4096-byte
                // sectors. For example, 4091 bytes give 8191 / 4096 = 1 sector, while 4092 bytes
                // give 8192 / 4096 = 2 sectors.
                var sectors = (data.Length + 4100) / 4096;
                // & 31 maps negative chunk coordinates into the region. For example, chunk -1,-1
                // takes entry 31 + 31 * 32 = 1023, at byte 4092.
                var index = ((chunk.X & 31) + (chunk.Z & 31) * 32) * 4;
                // Shift binds looser than addition, so the offset is (2 header sectors + sectors
                // already written) << 8, plus the sector count. The first chunk of one sector gets
                // 0x201.
                new Nbt().Number((2 + body.Length / 4096 << 8) + sectors, 4).ToArray().CopyTo(header, index);
                new Nbt().Number(DateTimeOffset.UtcNow.ToUnixTimeSeconds(), 4).ToArray().CopyTo(header, 4096 + index);
                // Each entry is a 4-byte length that counts the type byte, then compression type 2
                // (zlib), the data, and zero padding. The padding makes 5 + data + padding exactly
                // sectors * 4096, so the body always ends on a sector boundary for the next
                // offset.
                body.Number(data.Length + 1, 4).Number(2, 1).Raw(data).Raw(new byte[sectors * 4096 - data.Length - 5]);
            }
            // This creates the region and DIM-1/region folders on first use.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, header.Concat(body.ToArray()).ToArray());
        }

        /// <summary>
        /// DeflateStream writes raw deflate, so the zlib frame is added by hand: the 0x789C header,
        /// the deflate bytes, and a big-endian Adler-32 of the uncompressed data.
        /// </summary>
        private static byte[] Zlib(byte[] data)
        {
            var deflated = new MemoryStream();
            // Disposing the DeflateStream flushes its final block into the MemoryStream before
            // ToArray reads it.
            using (var deflate = new DeflateStream(deflated, CompressionMode.Compress))
                deflate.Write(data, 0, data.Length);
            // Adler-32: a starts at 1 and b at 0, both taken modulo 65521, and the checksum is b
            // << 16 | a.
            long a = 1, b = 0;
            foreach (var value in data)
            {
                a = (a + value) % 65521;
                b = (b + a) % 65521;
            }
            return new Nbt().Number(0x789C, 2).Raw(deflated.ToArray()).Number(b << 16 | a, 4).ToArray();
        }

        private sealed class Chunk
        {
            /// <summary>
            /// Each of the 16 sections stays null until a block is set in it. ToNbt skips null
            /// sections, so only touched sections are written.
            /// </summary>
            private readonly byte[][] _blocks = new byte[16][];
            private readonly byte[][] _data = new byte[16][];

            public int X { get; set; }
            public int Z { get; set; }

            public Chunk Fill(int x, int z, int fromY, int toY, int block)
            {
                for (var y = fromY; y <= toY; y++)
                    Set(x, y, z, block, 0);
                return this;
            }

            public Chunk Set(int x, int y, int z, int block, int data)
            {
                // The section index is y >> 4. For example, y 64 goes to section 4 and y 99 to
                // section 6.
                var s = y >> 4;
                if (_blocks[s] == null)
                {
                    _blocks[s] = new byte[4096];
                    _data[s] = new byte[2048];
                }
                // Blocks are stored in YZX order. The torch at 2,64,3 lands at 0 * 256 + 3 * 16 +
                // 2 = 50.
                var i = (y & 15) * 256 + z * 16 + x;
                _blocks[s][i] = (byte)block;
                // Two 4-bit values share a byte, with even indexes in the low nibble and odd ones
                // in the high nibble. Because of the OR, setting a block again never clears data
                // bits set earlier.
                _data[s][i >> 1] |= (byte)(data << 4 * (i & 1));
                return this;
            }

            public byte[] ToNbt()
            {
                // Sections is a list of compounds (type 10) whose count must equal the number of
                // non-null sections written below. Each section item is an unnamed compound closed
                // by its End.
                var nbt = new Nbt().Begin("").Begin("Level").Int("xPos", X).Int("zPos", Z).List("Sections", 10, _blocks.Count(b => b != null));
                for (var s = 0; s < 16; s++)
                {
                    if (_blocks[s] != null)
                        nbt.Byte("Y", s).Bytes("Blocks", _blocks[s]).Bytes("Data", _data[s]).End();
                }
                // The two Ends close Level and then the root compound.
                return nbt.End().End().ToArray();
            }
        }

        private sealed class Nbt
        {
            private readonly MemoryStream _stream = new MemoryStream();

            public long Length
            {
                get { return _stream.Length; }
            }

            public Nbt Begin(string name)
            {
                return Name(10, name);
            }

            public Nbt End()
            {
                // Tag type 0 ends the innermost open compound.
                return Number(0, 1);
            }

            public Nbt Byte(string name, int value)
            {
                return Name(1, name).Number(value, 1);
            }

            public Nbt Int(string name, int value)
            {
                return Name(3, name).Number(value, 4);
            }

            public Nbt Long(string name, long value)
            {
                return Name(4, name).Number(value, 8);
            }

            public Nbt String(string name, string value)
            {
                return Name(8, name).Text(value);
            }

            public Nbt List(string name, int itemType, int count)
            {
                return Name(9, name).Number(itemType, 1).Number(count, 4);
            }

            public Nbt Double(double value)
            {
                // The double's IEEE 754 bits are written big-endian, the way NBT stores doubles.
                return Number(BitConverter.DoubleToInt64Bits(value), 8);
            }

            public Nbt Bytes(string name, byte[] value)
            {
                return Name(7, name).Number(value.Length, 4).Raw(value);
            }

            public byte[] ToArray()
            {
                return _stream.ToArray();
            }

            private Nbt Name(int type, string name)
            {
                return Number(type, 1).Text(name);
            }

            private Nbt Text(string value)
            {
                // The prefix is the 2-byte UTF-8 byte count, not the character count.
                return Number(Encoding.UTF8.GetByteCount(value), 2).Raw(Encoding.UTF8.GetBytes(value));
            }

            public Nbt Raw(byte[] bytes)
            {
                _stream.Write(bytes, 0, bytes.Length);
                return this;
            }

            /// <summary>
            /// Writes the low size bytes of value, most significant first, and drops any higher
            /// bits. For example, Number(0x789C, 2) writes 78 then 9C.
            /// </summary>
            public Nbt Number(long value, int size)
            {
                for (var i = size - 1; i >= 0; i--)
                    _stream.WriteByte((byte)(value >> 8 * i));
                return this;
            }
        }
    }
}
