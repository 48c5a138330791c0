/*
 * Paints one block as a size-by-size square into a pixel buffer.
 */
namespace Unmined.Core.Render.Satellite
{
    public interface IBlockRenderer
    {
        void Render(int[] pixels, int pixelsWidth, int x, int y, int size, int blockNumber, byte blockData);
    }
}
