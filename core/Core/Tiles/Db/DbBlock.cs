namespace Unmined.Core.Tiles.Db
{
    /// <summary>
    /// A block of a column: its number, data value and height. The default value stands for "no block".
    /// </summary>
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
