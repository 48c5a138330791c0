namespace Unmined.Core.Tiles.Db
{
    // The default value stands for "no block".
    public struct DbBlock
    {
        public DbBlock(int id, byte data, int y)
        {
            Id = id;
            Data = data;
            Y = y;
        }

        public int Id { get; }

        public byte Data { get; }

        public int Y { get; }
    }
}
