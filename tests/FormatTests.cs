using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BravoRa.Formats;
using BravoRa.Thumbnails;
using Xunit;

namespace BravoRa.Tests
{
    public class FormatTests
    {
        /// <summary>
        /// Each format, through FormatSelector as the list and the preview use it: the thumbnail
        /// loads, and the preview shows the peak where the file puts it, in the design's colour.
        /// </summary>
        [Theory]
        [InlineData(".hqv")]
        [InlineData(".hqf")]
        [InlineData(".qli")]
        [InlineData(".hqwa")]
        [InlineData(".pes")]
        [InlineData(".dst")]
        [InlineData(".pcs")]
        [InlineData(".jef")]
        public void EachFormatGivesThumbnailAndPreview(string ext)
        {
            string file = Designs.Write(TestEnvironment.NewFolder(), "peak", ext);
            IThumbnail thumbnail = ThumbnailController.GetThumbnail(file);
            thumbnail.DelayedLoad();
            Assert.Equal(ThumbnailState.Loaded, thumbnail.State);

            IRenderable renderable = FormatSelector.OpenFile(file);
            Color color = StitchColor.GetColorCount(renderable).DefaultIfEmpty(Color.Black).First();
            using (Bitmap bitmap = Render(renderable, Settings.Instance.Basics.PreviewImageSize))
            {
                int n = bitmap.Width;
                Assert.True(HasInk(bitmap, 0, 0, n / 2, n / 8), "the peak at the top left");
                Assert.False(HasInk(bitmap, n * 3 / 4, 0, n, n / 4), "nothing at the top right");
                Assert.True(HasInk(bitmap, 0, n * 7 / 8, n / 8, n), "the start at the bottom left");
                Assert.True(HasInk(bitmap, n * 7 / 8, n * 7 / 8, n, n), "the end at the bottom right");
                Assert.Contains(Pixels(bitmap, 0, 0, n, n), p => IsShadeOf(p, color));
            }
        }

        internal static Bitmap Render(IRenderable renderable, int size)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
                renderable.Render(g, size, Brushes.White, Color.Black);
            return bitmap;
        }

        internal static IEnumerable<Color> Pixels(Bitmap bitmap, int left, int top, int right, int bottom)
        {
            for (int y = top; y < bottom; y++)
                for (int x = left; x < right; x++)
                    yield return bitmap.GetPixel(x, y);
        }

        internal static bool HasInk(Bitmap bitmap, int left, int top, int right, int bottom)
        {
            return Pixels(bitmap, left, top, right, bottom).Any(p => p.R + p.G + p.B < 3 * 235);
        }

        /// <summary>
        /// A pixel of a line of the colour drawn on white: at least half way from white to it.
        /// </summary>
        internal static bool IsShadeOf(Color pixel, Color color)
        {
            double[] d = { 255 - pixel.R, 255 - pixel.G, 255 - pixel.B };
            double[] c = { 255 - color.R, 255 - color.G, 255 - color.B };
            double dot = d.Zip(c, (a, b) => a * b).Sum(), dd = Math.Sqrt(d.Sum(a => a * a)), cc = Math.Sqrt(c.Sum(a => a * a));
            return dd >= cc / 2 && dot >= 0.97 * dd * cc;
        }
    }
}
