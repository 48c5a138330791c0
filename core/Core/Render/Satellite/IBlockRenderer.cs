namespace Unmined.Core.Render.Satellite
{
    /// <summary>
    /// Draws the icon of a block into a square of an ARGB pixel array.
    /// </summary>
    public interface IBlockRenderer
    {
        void Render(int[] pixels, int pixelsWidth, int x, int y, int size, int blockNumber, byte blockData);
    }
}
