/*
 * Builds and caches frozen checkerboard bitmaps of white and light gray squares, one per pair of
 * size and square size. A lock makes concurrent callers share a single instance.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Unmined.WpfControls.Map.Model
{
    public static class CheckerBitmaps
    {
        private static readonly Dictionary<int, ImageSource> Bitmaps = new Dictionary<int, ImageSource>();

        public static ImageSource GetBitmap(int size, int squareSize)
        {
            lock (Bitmaps)
            {
                ImageSource bitmap;
                // The key is size * 65536 + squareSize, so 256 and 8 give 16777224; pairs stay
                // distinct while squareSize is below 65536.
                if (Bitmaps.TryGetValue(size * 65536 + squareSize, out bitmap)) return bitmap;

                var pixels = new int[size * size];
                for (var y = 0; y < size; y++)
                    for (var x = 0; x < size; x++)
                        pixels[y * size + x] = (x / squareSize + y / squareSize) % 2 == 0 ? unchecked((int)0xFFFFFFFF) : unchecked((int)0xFFCCCCCC);
                var writeable = new WriteableBitmap(size, size, 96, 96, PixelFormats.Pbgra32, null);
                writeable.WritePixels(new Int32Rect(0, 0, size, size), pixels, size * 4, 0);
                // Freezing lets the bitmap be used from any thread.
                writeable.Freeze();
                Bitmaps.Add(size * 65536 + squareSize, writeable);
                return writeable;
            }
        }
    }
}
