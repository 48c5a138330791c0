/*
 * Renders one block icon into a size-by-size pixel buffer and copies it to the bitmap at (x, y),
 * using a stride of size times 4 bytes.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Unmined.Core.Render.Satellite;

namespace Unmined.WpfApp
{
	public static class BlockRendererExtensions
	{
		public static void Render(this IBlockRenderer renderer, WriteableBitmap bitmap, int x, int y, int size, int blockNumber, byte blockData)
		{
			var pixels = new int[size * size];
			renderer.Render(pixels, size, 0, 0, size, blockNumber, blockData);
			bitmap.WritePixels(new Int32Rect(x, y, size, size), pixels, size * 4, 0);
		}
	}
}
