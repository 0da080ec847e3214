/*
 * Checks the design readers and drawing helpers in two ways: by rendering small designs into
 * square bitmaps and probing rectangles of pixels for ink, and by reading a reader's private lists
 * through TestEnvironment.Field and comparing exact points. Designs supplies the bytes; tests that
 * go through the shared singletons (HashStorage, Storage, Settings, ThumbnailController) write
 * each design to a fresh folder with Designs.Write. The Render, Pixels, HasInk and IsShadeOf
 * helpers at the end are also used by MainFormTests, which probes turned thumbnails the same way.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BravoRa.Formats;
using BravoRa.Tagging;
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
            Assert.NotNull(HashStorage.Instance.OnFileIndexed(file));
            IThumbnail thumbnail = ThumbnailController.GetThumbnail(file);
            thumbnail.DelayedLoad();
            Assert.Equal(ThumbnailState.Loaded, thumbnail.State);

            IRenderable renderable = FormatSelector.OpenFile(file);
            // Formats with no colours of their own give an empty list (HQF does, as checked
            // further down), so the check falls back to black, the colour Render passes in.
            Color color = StitchColor.GetColors(renderable).DefaultIfEmpty(Color.Black).First();
            using (Bitmap bitmap = Render(renderable, Settings.Instance.Basics.PreviewImageSize))
            {
                // Render makes a square bitmap, so the width serves for both axes. The apex at
                // x=20 of 0..100 lands a fifth of the way across, inside the left half of the top
                // eighth; the top-right quarter stays blank because the right slope falls away
                // from the apex.
                int n = bitmap.Width;
                Assert.True(HasInk(bitmap, 0, 0, n / 2, n / 8), "the peak at the top left");
                Assert.False(HasInk(bitmap, n * 3 / 4, 0, n, n / 4), "nothing at the top right");
                Assert.True(HasInk(bitmap, 0, n * 7 / 8, n / 8, n), "the start at the bottom left");
                Assert.True(HasInk(bitmap, n * 7 / 8, n * 7 / 8, n, n), "the end at the bottom right");
                // At least one pixel must be a strong enough shade of the design's own colour, so
                // a coloured format drawn only in black fails here.
                Assert.Contains(Pixels(bitmap, 0, 0, n, n), p => IsShadeOf(p, color));
            }
        }

        /// <summary>
        /// HQV frames what it draws: a diagonal away from the origin runs corner to corner, and an
        /// arc from a negative angle is framed down to its lowest point.
        /// </summary>
        [Fact]
        public void HqvFramesTheWholeDesign()
        {
            // The diagonal spans 50..150 on both axes and must fill the 200-pixel square: its
            // start (50,50) lands near the bottom-left corner only if the frame begins at the
            // design's minimum and not at the origin.
            using (Bitmap diagonal = Render(new HqvReader(new MemoryStream(Designs.Ascii("J,50,50\nL,150,150\n"))), 200))
                Assert.True(HasInk(diagonal, 10, 170, 30, 190), "the diagonal at the bottom left");
            // The two L commands alone span 0..100; the checked band is the last 15 rows around
            // the middle column, which gets ink only if the arc's lowest point sets the bottom of
            // the frame.
            using (Bitmap arc = Render(new HqvReader(new MemoryStream(Designs.Ascii("J,0,100\nL,0,0\nA,50,-3.14159265,3.14159265\nL,100,100\n"))), 200))
                Assert.True(HasInk(arc, 80, 185, 120, 200), "the bottom of the arc");
        }

        [Fact]
        public void PesReadsShortAndLongMovesColourChangesTrimsAndTheEnd()
        {
            // Worked: short bytes are 7-bit signed, so 118 is 118-128 = -10. Long(300,0) is
            // 0x81,0x2C, a 12-bit 300 that takes x from 10 to 310. Long(0xF00,0) is 3840-4096 =
            // -256, which takes x to 54. Each long x here is paired with a short y of 0.
            byte[] stitches = new byte[] { 10, 118 }                    // short +10, -10
                .Concat(Designs.Long(300, 0)).Concat(new byte[] { 0 })  // long +300, short 0
                .Concat(Designs.Long(0xF00, 0)).Concat(new byte[] { 0 }) // long -256
                .Concat(new byte[] { 0xFE, 0xB0, 0x01 })                 // colour change
                .Concat(new byte[] { 0, 20 })                            // short 0, +20
                .Concat(Designs.Long(100, 0x20)).Concat(new byte[] { 0 }) // trimmed +100
                .Concat(new byte[] { 5, 0 })
                .Concat(new byte[] { 0xFF, 0x00, 50, 50 }).ToArray();    // the end, then bytes not read
            // Two colour indexes, 5 and 67, so the count byte in the header holds 1.
            byte[] file = Designs.Pes(new byte[] { 5, 67 }, stitches);
            // Pes appends its own FF 00. Dropping those two bytes leaves the stream ending in the
            // test's FF 00 followed by two bytes, and those two must not become a stitch from
            // (159,10) to (209,60).
            PesReader reader = new PesReader(new MemoryStream(file.Take(file.Length - 2).ToArray()));

            List<Color> palette = StitchColor.ColorsList();
            // Colour indexes wrap at the 65-entry palette: 67 % 65 = 2.
            Assert.Equal(new[] { palette[5], palette[67 % 65] }, reader.colors);
            var blocks = TestEnvironment.Field<List<OptimizedBlockData>>(reader, "blocks");
            // The colour change and the trimmed move each start a new block; the trim keeps the
            // colour, so the last two blocks are both palette[2].
            Assert.Equal(new[] { palette[5], palette[2], palette[2] }, blocks.Select(b => b.color));
            Assert.Equal(new[] { new Point(0, 0), new Point(10, -10), new Point(310, -10), new Point(54, -10) }, blocks[0].points);
            // The block after a colour change starts where the last one ended, at (54,-10).
            Assert.Equal(new[] { new Point(54, -10), new Point(54, 10) }, blocks[1].points);
            // After the trim, the block starts at the landing point (154,10), and the 100-step
            // move itself is not drawn.
            Assert.Equal(new[] { new Point(154, 10), new Point(159, 10) }, blocks[2].points);
        }

        [Fact]
        public void QliFollowsArcsOffsetsAndTheNeedle()
        {
            // Traced: VP 10,0 runs from the origin to (10,0), and CR 10,0,90 turns a quarter
            // circle round (0,0) to (0,10). After VE, VP 5,0 lands at (5,10), counted from that
            // end point. The semicolon puts NO NEEDLE OFF on the same line, so the move to (5,15)
            // is not sewn, and the apostrophe starts a remark. Turning the needle back on starts a
            // second run there, and REM hides VP 99,99.
            string text = "VP 10,0\nCR 10,0,90\nVE\nVP 5,0;NO NEEDLE OFF\nVP 5,5 ' to 5,15\nNO NEEDLE ON\nVP 10,5\n"
                + "REM VP 99,99\nCS\nVP 1,1\nCR 10,180,-90\n";
            QliReader reader = new QliReader(new MemoryStream(Designs.Ascii(text)));
            var runs = TestEnvironment.Field<List<List<PointF>>>(reader, "runs");

            Assert.Equal(3, runs.Count);
            AssertNear(new PointF(0, 0), runs[0][0]);
            AssertNear(new PointF(10, 0), runs[0][1]);
            // 7.071 is 10·cos 45°, the midpoint of the arc from (10,0) to (0,10).
            Assert.Contains(runs[0], p => Math.Abs(p.X - 7.071f) < 0.01f && Math.Abs(p.Y - 7.071f) < 0.01f);
            AssertNear(new PointF(5, 10), runs[0].Last());
            Assert.Equal(new[] { new PointF(5, 15), new PointF(10, 15) }, runs[1]);
            // CS ends the second run and starts a third at the origin, yet the (0,10) shift from
            // VE still applies: VP 1,1 lands at (1,11).
            AssertNear(new PointF(0, 0), runs[2][0]);
            AssertNear(new PointF(1, 11), runs[2][1]);
            // Clockwise from 180 degrees round the centre (11, 11): up through 135 degrees.
            Assert.Contains(runs[2], p => Math.Abs(p.X - 3.929f) < 0.01f && Math.Abs(p.Y - 18.071f) < 0.01f);
            AssertNear(new PointF(11, 21), runs[2].Last());
        }

        /// <summary>
        /// Up the left side, a move not sewn across the top to the middle, down to the centre, a
        /// colour change, then right: the top between the two is left blank.
        /// </summary>
        [Theory]
        [InlineData(".dst")]
        [InlineData(".jef")]
        [InlineData(".pcs")]
        public void StitchReadersMoveWithoutSewingOnJumpTrimAndStop(string ext)
        {
            // The same path in each format, given here in the absolute units of PCS (DST's nines
            // come to about the same): up from (0,0) to (0,100), a move not sewn to (50,100) under
            // flag 4, down to (50,50), a colour change there under flag 1, then right to (100,50).
            byte[] file;
            if (ext == ".dst")
                file = Designs.Dst(Designs.Repeat(1, 0, 0, 0x03).Concat(Designs.Repeat(11, 0x20, 0, 0x03))
                    .Concat(Designs.Repeat(5, 0x04, 0, 0x83)).Concat(Designs.Repeat(5, 0x10, 0, 0x03))
                    .Concat(Designs.Repeat(1, 0, 0, 0xC3)).Concat(Designs.Repeat(6, 0x04, 0, 0x03)));
            else if (ext == ".jef")
                file = Designs.Jef(2, Designs.Repeat(1, 0, 0).Concat(Designs.Repeat(10, 0, 10)).Concat(new byte[] { 0x80, 0x02, 50, 0 })
                    .Concat(Designs.Repeat(5, 0, 0xF6)).Concat(new byte[] { 0x80, 0x01, 0, 0 }).Concat(Designs.Repeat(5, 10, 0)));
            else
                file = Designs.Pcs(Enumerable.Range(0, 6).Select(i => (0, 20 * i, 0)).Concat(new[] { (50, 100, 4) })
                    .Concat(Enumerable.Range(1, 5).Select(i => (50, 100 - 10 * i, 0))).Concat(new[] { (50, 50, 1) })
                    .Concat(Enumerable.Range(1, 5).Select(i => (50 + 10 * i, 50, 0))));
            // The extension of the name passed with the stream picks the reader.
            IRenderable reader = FormatSelector.OpenFile(new MemoryStream(file), "design" + ext);

            // The colour-change record splits the design into two colours.
            Assert.Equal(2, StitchColor.GetColors(reader).Count);
            // The design spans about 0..100 on both axes, so it fills the 200 square at about
            // twice the scale, with y growing upwards: the centre (50,50) lands near (100,100).
            using (Bitmap bitmap = Render(reader, 200))
            {
                Assert.True(HasInk(bitmap, 0, 60, 4, 140), "the left side");
                Assert.True(HasInk(bitmap, 80, 20, 120, 80), "down to the centre");
                Assert.True(HasInk(bitmap, 130, 80, 190, 120), "right from the centre");
                // The top strip between x 20 and 70 would hold the move to (50,100) if it were
                // sewn.
                Assert.False(HasInk(bitmap, 20, 0, 70, 10), "the move across the top");
                // A line from the end (100,50) back to the start (0,0) would cross the bitmap near
                // (100,150).
                Assert.False(HasInk(bitmap, 60, 130, 140, 170), "a line back to the start");
            }
        }

        /// <summary>
        /// A diamond with a vertical middle line, from its bottom corner, which is not the origin:
        /// the four sides and the middle line, with no stray line to a corner of the picture.
        /// </summary>
        [Theory]
        [InlineData(".dst")]
        [InlineData(".jef")]
        [InlineData(".pcs")]
        public void StitchReadersDrawFromTheFirstStitch(string ext)
        {
            // In PCS units: the first stitch is at (50,0), the sides run through (100,50),
            // (50,100) and (0,50) back to (50,0), and then the middle line goes up to (50,100).
            // DST and JEF encode the same moves relative to that first stitch.
            byte[] file;
            if (ext == ".dst")
                file = Designs.Dst(Designs.Repeat(1, 0x02, 0x0A, 0x07).Concat(Designs.Repeat(5, 0xA5, 0, 0x03)).Concat(Designs.Repeat(5, 0xAA, 0, 0x03))
                    .Concat(Designs.Repeat(5, 0x5A, 0, 0x03)).Concat(Designs.Repeat(5, 0x55, 0, 0x03)).Concat(Designs.Repeat(10, 0xA0, 0, 0x03)));
            else if (ext == ".jef")
                file = Designs.Jef(1, Designs.Repeat(1, 50, 0).Concat(Designs.Repeat(5, 10, 10)).Concat(Designs.Repeat(5, 0xF6, 10))
                    .Concat(Designs.Repeat(5, 0xF6, 0xF6)).Concat(Designs.Repeat(5, 10, 0xF6)).Concat(Designs.Repeat(10, 0, 10)));
            else
                file = Designs.Pcs(new[] { (50, 0, 0) }.Concat(Enumerable.Range(1, 5).Select(i => (50 + 10 * i, 10 * i, 0)))
                    .Concat(Enumerable.Range(1, 5).Select(i => (100 - 10 * i, 50 + 10 * i, 0))).Concat(Enumerable.Range(1, 5).Select(i => (50 - 10 * i, 100 - 10 * i, 0)))
                    .Concat(Enumerable.Range(1, 5).Select(i => (10 * i, 50 - 10 * i, 0))).Concat(Enumerable.Range(1, 10).Select(i => (50, 10 * i, 0))));
            IRenderable reader = FormatSelector.OpenFile(new MemoryStream(file), "design" + ext);

            using (Bitmap bitmap = Render(reader, 200))
            {
                // The middle line is at x=50 in the design and 100 in the bitmap; the checked span
                // keeps clear of the diamond's top and bottom corners.
                Assert.True(HasInk(bitmap, 97, 60, 103, 140), "the middle line");
                // The midpoint of each side, such as (25,25) in the design, lands at 50 or 150 in
                // the bitmap.
                foreach (Point side in new[] { new Point(50, 50), new Point(150, 50), new Point(50, 150), new Point(150, 150) })
                    Assert.True(HasInk(bitmap, side.X - 4, side.Y - 4, side.X + 4, side.Y + 4), "the side through " + side);
                // A line from the origin to the first stitch (50,0) would run along the bottom
                // edge, into the box at (0,160).
                foreach (Point corner in new[] { new Point(0, 0), new Point(160, 0), new Point(0, 160), new Point(160, 160) })
                    Assert.False(HasInk(bitmap, corner.X, corner.Y, corner.X + 40, corner.Y + 40), "a line at the corner " + corner);
                Assert.False(HasInk(bitmap, 40, 90, 60, 110), "a line inside the left half");
                Assert.False(HasInk(bitmap, 140, 90, 160, 110), "a line inside the right half");
            }
        }

        [Fact]
        public void StitchColorPicksReadableAndNearestColours()
        {
            List<Color> palette = StitchColor.ColorsList();
            Assert.Equal(65, palette.Count);
            // (250,10,10) must come out nearer to this entry than to any other of the 65.
            Assert.Equal(Color.FromArgb(237, 23, 31), palette[5]);
            Assert.Equal(palette[5], StitchColor.NearestKnownColor(Color.FromArgb(250, 10, 10)));
            // RandomColor depends only on its argument: the same seed gives the same colour, and 7
            // and 8 give different ones.
            Assert.Equal(StitchColor.RandomColor(7), StitchColor.RandomColor(7));
            Assert.NotEqual(StitchColor.RandomColor(7), StitchColor.RandomColor(8));
            // The readable text colour is black on light yellow and white on dark navy.
            Assert.Equal(Color.Black, StitchColor.InvertColor(Color.Yellow));
            Assert.Equal(Color.White, StitchColor.InvertColor(Color.Navy));
            Assert.Equal("#01ABFF", StitchColor.HexConverter(Color.FromArgb(1, 171, 255)));
            // HQF carries no colours, so the list is empty.
            Assert.Empty(StitchColor.GetColors(new HqfReader(new MemoryStream(Designs.Build(".hqf")))));

            using (Bitmap bitmap = new Bitmap(20, 10))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                    g.Clear(Color.White);
                bitmap.SetPixel(3, 4, Color.Black);
                bitmap.SetPixel(7, 6, Color.Red);
                // The non-white pixels span x 3..7 and y 4..6, so the crop is 5 by 3, with the
                // black pixel at its top-left.
                Bitmap cropped = StitchColor.CropWhiteSpace(bitmap);
                Assert.Equal(new Size(5, 3), cropped.Size);
                Assert.Equal(Color.Black.ToArgb(), cropped.GetPixel(0, 0).ToArgb());
            }
        }

        /// <summary>
        /// The table gives what the two turns give one after the other, and Reverse undoes each.
        /// </summary>
        [Fact]
        public void TransformHelperCombinesAndReversesTurns()
        {
            // The eight RotateFlipType values are 0..7, so each one is used as the starting
            // orientation.
            for (int orig = 0; orig < 8; orig++)
            {
                for (int t = 0; t < 4; t++)
                {
                    ThumbnailTransform transform = (ThumbnailTransform)t;
                    // Applying the two turns one after the other to the sample must give the same
                    // pixels as the single orientation the table combines them into.
                    Bitmap twice = Sample((RotateFlipType)orig);
                    twice.RotateFlip(transform.ToRotateFlipType());
                    Assert.Equal(Signature(Sample(((RotateFlipType)orig).Transform(transform))), Signature(twice));
                }
                Bitmap undone = Sample((RotateFlipType)orig);
                // Applying an orientation's Reverse after the orientation itself must bring the
                // sample back to its unturned form.
                undone.RotateFlip(((RotateFlipType)orig).Reverse());
                Assert.Equal(Signature(Sample(RotateFlipType.RotateNoneFlipNone)), Signature(undone));
            }
        }

        /// <summary>
        /// The cache is reused while the design is unchanged, rendered again after it changes, and a
        /// turned design shows its turn once, rendered fresh and from the cache.
        /// </summary>
        [Fact]
        public void ThumbnailCacheKeepsTheUnturnedRenderUntilTheDesignChanges()
        {
            string file = Designs.Write(TestEnvironment.NewFolder(), "peak", ".hqf");
            // The file is indexed in HashStorage and the result is passed to Storage; only then is
            // the item looked up and given a quarter turn.
            Storage.Instance.OnFileIndexed(HashStorage.Instance.OnFileIndexed(file));
            Storage.Instance.FindItem(file).RotateFlipType = RotateFlipType.Rotate90FlipNone;

            IThumbnail fresh = ThumbnailController.GetThumbnail(file);
            // With no cache yet, the first thumbnail renders in real time; once it has loaded, the
            // next request returns the cached one.
            Assert.IsType<RealtimeThumbnail>(fresh);
            fresh.DelayedLoad();
            IThumbnail cached = ThumbnailController.GetThumbnail(file);
            Assert.IsType<CachedThumbnail>(cached);
            foreach (BaseThumbnail thumbnail in new[] { fresh, cached })
            {
                Bitmap image = (Bitmap)thumbnail.Image;
                int n = image.Width;
                // A quarter turn clockwise moves the apex, a fifth of the way across the top, to
                // the right edge a fifth of the way down. Had the cached image been turned a
                // second time, the apex would sit at the bottom, a fifth from the right, inside
                // the checked bottom-right box.
                Assert.True(HasInk(image, n * 9 / 10, n / 10, n, n * 3 / 10), "the peak turned to the right");
                Assert.False(HasInk(image, n * 8 / 10, n * 8 / 10, n, n), "nothing turned twice");
            }

            // Moving the write time on by a minute marks the design as changed, so the cache is
            // passed over and the thumbnail renders again.
            File.SetLastWriteTimeUtc(file, File.GetLastWriteTimeUtc(file).AddMinutes(1));
            Assert.IsType<RealtimeThumbnail>(ThumbnailController.GetThumbnail(file));

            // Where no cache folder can be made, the thumbnail still shows.
            string folder = TestEnvironment.NewFolder();
            // A plain file that takes the cache folder's name stops a folder of that name from
            // being created.
            File.WriteAllText(Path.Combine(folder, Settings.Instance.Basics.CacheDir), "");
            IThumbnail uncached = ThumbnailController.GetThumbnail(Designs.Write(folder, "peak", ".hqf"));
            uncached.DelayedLoad();
            Assert.Equal(ThumbnailState.Loaded, uncached.State);
        }

        /// <summary>
        /// Distinct pixels at (0,0), (1,0) and (2,1) give each of the eight orientations of the 3
        /// by 2 sample a different signature.
        /// </summary>
        private static Bitmap Sample(RotateFlipType type)
        {
            Bitmap bitmap = new Bitmap(3, 2);
            bitmap.SetPixel(0, 0, Color.Red);
            bitmap.SetPixel(1, 0, Color.Lime);
            bitmap.SetPixel(2, 1, Color.Blue);
            bitmap.RotateFlip(type);
            return bitmap;
        }

        private static string Signature(Bitmap bitmap)
        {
            // The size comes first, since a quarter turn changes 3 by 2 to 2 by 3; then the ARGB
            // of each pixel follows, row by row.
            return bitmap.Size + string.Concat(Pixels(bitmap, 0, 0, bitmap.Width, bitmap.Height).Select(p => p.ToArgb() + ","));
        }

        private static void AssertNear(PointF expected, PointF actual)
        {
            Assert.True(Math.Abs(expected.X - actual.X) < 0.01f && Math.Abs(expected.Y - actual.Y) < 0.01f, expected + " != " + actual);
        }

        /// <summary>
        /// A square bitmap, drawn with a white brush and black as the colour, the black that the
        /// colour check falls back to.
        /// </summary>
        internal static Bitmap Render(IRenderable renderable, int size)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics g = Graphics.FromImage(bitmap))
                renderable.Render(g, size, Brushes.White, Color.Black);
            return bitmap;
        }

        internal static IEnumerable<Color> Pixels(Bitmap bitmap, int left, int top, int right, int bottom)
        {
            // Rows go top to bottom, each from left to right; right and bottom are exclusive.
            for (int y = top; y < bottom; y++)
                for (int x = left; x < right; x++)
                    yield return bitmap.GetPixel(x, y);
        }

        internal static bool HasInk(Bitmap bitmap, int left, int top, int right, int bottom)
        {
            // Ink is any pixel whose channels add up to less than 3·235 = 705, so faint near-white
            // fringes count as blank.
            return Pixels(bitmap, left, top, right, bottom).Any(p => p.R + p.G + p.B < 3 * 235);
        }

        /// <summary>
        /// A pixel of a line of the colour drawn on white: at least half way from white to it.
        /// </summary>
        internal static bool IsShadeOf(Color pixel, Color color)
        {
            // Both colours are measured as their distance from white. Worked for black: c =
            // (255,255,255), of length about 441.7. A grey of 120 gives d = (135,135,135), of
            // length about 233.8, which is over half of 441.7 and points the same way, so it
            // passes. A grey of 130 (length 216.5) is under half and fails. The 0.97 bound on the
            // cosine keeps other hues out.
            double[] d = { 255 - pixel.R, 255 - pixel.G, 255 - pixel.B };
            double[] c = { 255 - color.R, 255 - color.G, 255 - color.B };
            double dot = d.Zip(c, (a, b) => a * b).Sum(), dd = Math.Sqrt(d.Sum(a => a * a)), cc = Math.Sqrt(c.Sum(a => a * a));
            return dd >= cc / 2 && dot >= 0.97 * dd * cc;
        }
    }
}
