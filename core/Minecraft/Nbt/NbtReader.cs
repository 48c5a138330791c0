/*
 * Parses a Named Binary Tag document from a stream into a tree of TagNode objects. Read copies the
 * whole stream into memory, reads the root's type byte, discards the root's name and parses its
 * payload. ReadPayload then recurses through lists and compounds while one shared cursor,
 * _position, advances over the buffer. Strings carry a two-byte length prefix and are decoded as
 * UTF-8.
 */
using System;
using System.IO;
using System.Text;

namespace Unmined.Minecraft.Nbt
{
    // Big-endian, uncompressed: callers decompress the stream.
    public sealed class NbtReader
    {
        private readonly byte[] _data;
        /// <summary>
        /// Every read advances this cursor, so the order of reads must follow the byte layout
        /// exactly.
        /// </summary>
        private int _position;

        private NbtReader(byte[] data)
        {
            _data = data;
        }

        public static TagNode Read(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            var reader = new NbtReader(buffer.GetBuffer());
            // The root is a full named tag: a type byte, a name that is read and dropped, then the
            // payload.
            var type = reader._data[reader._position++];
            reader.ReadString();
            return reader.ReadPayload(type);
        }

        private TagNode ReadPayload(byte type)
        {
            switch (type)
            {
                case 1:
                    // The byte is kept as its raw 0–255 value.
                    return new TagNodeByte { Data = _data[_position++] };
                case 2:
                    return new TagNodeShort { Data = (short)ReadNumber(2) };
                case 3:
                    return new TagNodeInt { Data = (int)ReadNumber(4) };
                case 4:
                    return new TagNodeLong { Data = ReadNumber(8) };
                case 5:
                    // The int bits are turned into bytes in machine order and read back in the
                    // same order, so the float's bit pattern is preserved.
                    return new TagNodeFloat { Data = BitConverter.ToSingle(BitConverter.GetBytes((int)ReadNumber(4)), 0) };
                case 6:
                    return new TagNodeDouble { Data = BitConverter.Int64BitsToDouble(ReadNumber(8)) };
                case 7:
                    // A 4-byte length prefix comes before the raw bytes.
                    var bytes = new byte[ReadNumber(4)];
                    Buffer.BlockCopy(_data, _position, bytes, 0, bytes.Length);
                    _position += bytes.Length;
                    return new TagNodeByteArray { Data = bytes };
                case 8:
                    return new TagNodeString { Data = ReadString() };
                case 9:
                    // A list holds one item-type byte and a 4-byte count, then bare payloads
                    // without names. A count of 0 or less yields an empty list and reads no item,
                    // even when the item type is 0.
                    var itemType = _data[_position++];
                    var list = new TagNodeList();
                    for (var count = ReadNumber(4); count > 0; count--)
                        list.Nodes.Add(ReadPayload(itemType));
                    return list;
                case 10:
                    var compound = new TagNodeCompound();
                    // Entries are a type byte, a name and a payload, repeated until a type byte of
                    // 0 ends the compound; a repeated name overwrites the earlier entry.
                    for (var tagType = _data[_position++]; tagType != 0; tagType = _data[_position++])
                        compound.Add(ReadString(), ReadPayload(tagType));
                    return compound;
                case 11:
                    var ints = new int[ReadNumber(4)];
                    for (var i = 0; i < ints.Length; i++)
                        ints[i] = (int)ReadNumber(4);
                    return new TagNodeIntArray { Data = ints };
                case 12:
                    var longs = new long[ReadNumber(4)];
                    for (var i = 0; i < longs.Length; i++)
                        longs[i] = ReadNumber(8);
                    return new TagNodeLongArray { Data = longs };
                default:
                    // Also reached for type 0 anywhere a payload is expected, such as a root of
                    // type 0.
                    throw new InvalidDataException("Unknown NBT tag type " + type);
            }
        }

        private long ReadNumber(int size)
        {
            long value = 0;
            for (var i = 0; i < size; i++)
                value = value << 8 | _data[_position++];
            // Sign-extends the short sizes, so bytes FF FF FF FE accumulate to 4294967294 and cast
            // to -2; eight bytes already fill the long.
            return size == 4 ? (int)value : size == 2 ? (short)value : value;
        }

        private string ReadString()
        {
            // The ushort cast undoes the sign extension, so FF FF gives length 65535 rather than
            // -1.
            var length = (ushort)ReadNumber(2);
            var text = Encoding.UTF8.GetString(_data, _position, length);
            _position += length;
            return text;
        }
    }
}
