using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

namespace BravoRa.Formats
{
    static class StitchColor
    {
        /// <summary>
        /// The thread palette of the PEC section; JEF and PES index it.
        /// </summary>
        private static readonly int[] PALETTE =
        {
            0x000000, 0x0E1F7C, 0x0A55A3, 0x008777, 0x4B6BAF, 0xED171F, 0xD15C00, 0x913697,
            0xE49ACB, 0x915FAC, 0x9ED67D, 0xE8A900, 0xFEBA35, 0xFFFF00, 0x70BC1F, 0xBA9800,
            0xA8A8A8, 0x7D6F00, 0xFFFFB3, 0x4F5556, 0x000000, 0x0B3D91, 0x770176, 0x293133,
            0x2A1301, 0xF64A8A, 0xB27624, 0xFCBBC5, 0xFE370F, 0xF0F0F0, 0x6A1C8A, 0xA8DDC4,
            0x2584BB, 0xFEB343, 0xFFF36B, 0xD0A660, 0xD15400, 0x66BA49, 0x134A46, 0x878787,
            0xD8CCC6, 0x435607, 0xFDD9DE, 0xF993BC, 0x003822, 0xB2AFD4, 0x686AB0, 0xEFE3B9,
            0xF73866, 0xB54B64, 0x132B1A, 0xC70156, 0xFE9E32, 0xA8DEEB, 0x00673E, 0x4E2990,
            0x2F7E20, 0xFFCCCC, 0xFFD911, 0x095BA6, 0xF0F970, 0xE3F35B, 0xFF9900, 0xFFF08D,
            0xFFC8C8
        };

        public static List<Color> ColorsList()
        {
            return PALETTE.Select(rgb => Color.FromArgb(rgb >> 16, (rgb >> 8) & 0xFF, rgb & 0xFF)).ToList();
        }

        /// <summary>
        /// A colour generated from the index, for threads that the file does not name. The same
        /// index always gives the same colour.
        /// </summary>
        public static Color RandomColor(int index)
        {
            Random random = new Random(index);
            return Color.FromArgb(random.Next(256), random.Next(256), random.Next(256));
        }

        public static Color NearestKnownColor(Color color)
        {
            Color nearest = Color.Black;
            int best = int.MaxValue;
            foreach (Color known in ColorsList())
            {
                int dr = known.R - color.R, dg = known.G - color.G, db = known.B - color.B;
                int distance = dr * dr + dg * dg + db * db;
                if (distance < best)
                {
                    best = distance;
                    nearest = known;
                }
            }
            return nearest;
        }

        /// <summary>
        /// The thread colours of a stitch design, in order; the quilting formats have none.
        /// </summary>
        public static List<Color> GetColors(IRenderable renderable)
        {
            switch (renderable)
            {
                case DstReader dst: return new List<Color>(dst.colors);
                case JefReader jef: return new List<Color>(jef.colors);
                case PcsReader pcs: return new List<Color>(pcs.colors);
                case PesReader pes: return new List<Color>(pes.colors);
                default: return new List<Color>();
            }
        }

        /// <summary>
        /// Black on light colours, white on dark ones.
        /// </summary>
        public static Color InvertColor(Color color)
        {
            return color.R * 299 + color.G * 587 + color.B * 114 > 128000 ? Color.Black : Color.White;
        }

        public static string HexConverter(Color color)
        {
            return "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
        }

        /// <summary>
        /// The smallest part of the bitmap that holds every pixel that is not white; the bitmap
        /// itself when it is all white.
        /// </summary>
        public static Bitmap CropWhiteSpace(Bitmap bitmap)
        {
            int width = bitmap.Width, height = bitmap.Height;
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            int[] pixels = new int[width * height];
            for (int y = 0; y < height; y++)
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
            bitmap.UnlockBits(data);

            int left = width, top = height, right = -1, bottom = -1;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    if ((pixels[y * width + x] & 0xFFFFFF) == 0xFFFFFF)
                        continue;
                    left = Math.Min(left, x);
                    right = Math.Max(right, x);
                    top = Math.Min(top, y);
                    bottom = Math.Max(bottom, y);
                }
            }

            if (right < 0)
                return bitmap;
            return bitmap.Clone(new Rectangle(left, top, right - left + 1, bottom - top + 1), bitmap.PixelFormat);
        }
    }
}
