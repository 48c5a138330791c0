// Replaces the outside library WriteableBitmapEx (not served by any package registry): drawing on a WriteableBitmap.

using System.Runtime.InteropServices;

namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        /// <summary>
        /// This stub premultiplies the int colour and ignores points outside the bitmap, whereas
        /// WriteableBitmapEx stores the int as given and does no bounds check.
        /// </summary>
        public static void SetPixel(this WriteableBitmap bmp, int x, int y, int color)
        {
            bmp.Lock();
            Plot(bmp, x, y, Premultiply((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color));
            bmp.AddDirtyRect(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
            bmp.Unlock();
        }

        public static void DrawLine(this WriteableBitmap bmp, int x1, int y1, int x2, int y2, Color color)
        {
            var pixel = Premultiply(color.A, color.R, color.G, color.B);
            int dx = Math.Abs(x2 - x1), dy = -Math.Abs(y2 - y1), sx = x1 < x2 ? 1 : -1, sy = y1 < y2 ? 1 : -1;
            var error = dx + dy;
            bmp.Lock();
            while (true)
            {
                Plot(bmp, x1, y1, pixel);
                if (x1 == x2 && y1 == y2)
                    break;
                var doubled = 2 * error;
                if (doubled >= dy)
                {
                    error += dy;
                    x1 += sx;
                }
                if (doubled <= dx)
                {
                    error += dx;
                    y1 += sy;
                }
            }
            bmp.AddDirtyRect(new Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight));
            bmp.Unlock();
        }

        private static int Premultiply(byte a, byte r, byte g, byte b)
        {
            return (a << 24) | (r * a / 255 << 16) | (g * a / 255 << 8) | (b * a / 255);
        }

        private static void Plot(WriteableBitmap bmp, int x, int y, int pixel)
        {
            if (x >= 0 && y >= 0 && x < bmp.PixelWidth && y < bmp.PixelHeight)
                Marshal.WriteInt32(bmp.BackBuffer, y * bmp.BackBufferStride + x * 4, pixel);
        }
    }
}
