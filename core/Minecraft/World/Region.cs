/*
 * Reads chunks from one region file. Its first 4096-byte sector holds big-endian entries, each a
 * sector offset in the top three bytes and a sector count in the low byte. When whole is set, the
 * entire file is read into memory once; otherwise only the header is kept, and GetChunk reopens
 * the file to read each chunk's sectors. A chunk starts with a big-endian length and a compression
 * byte: 1 means gzip, and any other value is read with Deflate after two header bytes are skipped.
 * The rest is NBT, which becomes a Chunk.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Unmined.Minecraft.Geometry;
using Unmined.Minecraft.Nbt;

namespace Unmined.Minecraft.World
{
    public interface IRegion
    {
        RegionPoint Location { get; }

        DateTime Timestamp { get; }

        bool HasChunk(ChunkPoint chunkLocation);

        IChunk GetChunk(ChunkPoint chunkLocation);
    }

    internal sealed class Region : IRegion
    {
        private const int SectorSize = 4096;

        private readonly string _path;
        private readonly bool _whole;
        private readonly byte[] _data;

        public Region(RegionPoint location, string path, bool whole)
        {
            Location = location;
            _path = path;
            _whole = whole;
            // The timestamp is taken once, at construction, so later writes to the file do not
            // change it.
            Timestamp = File.GetLastWriteTimeUtc(path);
            using (var file = Open())
                _data = ReadAt(file, 0, whole ? (int)file.Length : SectorSize);
        }

        public RegionPoint Location { get; }

        public DateTime Timestamp { get; }

        public bool HasChunk(ChunkPoint chunkLocation)
        {
            return GetEntry(chunkLocation) != 0;
        }

        public IChunk GetChunk(ChunkPoint chunkLocation)
        {
            var entry = GetEntry(chunkLocation);
            if (entry == 0)
                return null;
            var data = _data;
            // Example: entry 0x000201 is sector 2, which starts at byte 8192 and spans one
            // 4096-byte sector.
            var start = (entry >> 8) * SectorSize;
            if (!_whole)
            {
                using (var file = Open())
                    data = ReadAt(file, start, (entry & 255) * SectorSize);
                start = 0;
            }
            // The stored length includes the compression byte, hence the minus one.
            var length = ReadInt(data, start) - 1;
            using (var stream = data[start + 4] == 1
                ? (Stream)new GZipStream(new MemoryStream(data, start + 5, length), CompressionMode.Decompress)
                : new DeflateStream(new MemoryStream(data, start + 7, length - 2), CompressionMode.Decompress))
            {
                var chunk = new Chunk(chunkLocation, NbtReader.Read(stream));
                Interlocked.Increment(ref RegionChunkSource.ChunksRead);
                return chunk;
            }
        }

        private int GetEntry(ChunkPoint chunkLocation)
        {
            // A header shorter than one sector means the region has no chunks. Chunk (33, -1) maps
            // to entry 1 + 31*32 = 993, at byte 3972.
            return _data.Length < SectorSize
                ? 0
                : ReadInt(_data, ((chunkLocation.X & 31) + (chunkLocation.Z & 31) * 32) * 4);
        }

        private static int ReadInt(byte[] data, int index)
        {
            return data[index] << 24 | data[index + 1] << 16 | data[index + 2] << 8 | data[index + 3];
        }

        private FileStream Open()
        {
            // Sharing ReadWrite and Delete lets other processes keep writing or replacing the file
            // while it is being read.
            return new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
        }

        private static byte[] ReadAt(FileStream file, long offset, int count)
        {
            file.Position = offset;
            return new BinaryReader(file).ReadBytes(count);
        }
    }
}
