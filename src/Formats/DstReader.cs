/*
 * Reads a stream of three-byte stitch records into absolute stitch positions and draws them scaled
 * into a square. The constructor skips a 512-byte header and decodes each record into a signed x/y
 * offset and a flag set. AddStitchRel turns each offset into an absolute position, and
 * AddStitchAbs gives the stitch its colour index. Adding the end stitch computes the bounding box
 * and sizes the colour list. The constructor then flips Y and shifts everything so the box starts
 * at zero, which Render relies on to scale by the largest X and Y.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;

namespace BravoRa.Formats
{
    class DstReader : IRenderable
    {
        /// <summary>
        /// With left, right and top, holds the stitch bounding box: CalculateBoundingBox fills it,
        /// InvertPatternVertical mirrors it with the Y values, and MoveToPositive shifts it so left
        /// and top end at zero.
        /// </summary>
        private int bottom;
        private int currentColorIndex;
        /// <summary>
        /// One entry per colour index; FixColorCount sizes it to the highest index used, so Render
        /// can index it by any stitch's Color.
        /// </summary>
        public readonly List<Color> colors = new List<Color>();
        private int lastX;
        private int lastY;
        private int left;
        private readonly List<Stitch> stitches = new List<Stitch>();
        private int right;
        private int top;

        public DstReader(Stream stream)
        {
            // http://edutechwiki.unige.ch/en/Embroidery_format_DST

            byte[] fileContent = Helpers.ReadAllBytes(stream);
            // Set after a record decoded as a bare jump, so that the following record is flagged
            // as a jump too.
            bool needJumpFlag = false;

            int[] bytes = new int[3];

            // skip the header
            int cur = 512;
            int len = fileContent.Length;
            // The loop runs only while more than three bytes remain, so a file of 515 bytes or
            // fewer gives no records and only the end stitch added after the loop.
            while (cur < len - 3)
            {
                bytes[0] = fileContent[cur];
                cur++;
                bytes[1] = fileContent[cur];
                cur++;
                bytes[2] = fileContent[cur];
                cur++;

                // Each axis sums signed weights of 1, 3, 9, 27 and 81, one bit adding and one
                // subtracting, so an offset spans -121 to 121; a first byte of 0x05 gives x = 1 +
                // 9 = 10, and a second byte of 0x40 gives y = -3.
                int x = 0;
                int y = 0;
                if ((bytes[0] & 0x01) != 0) x += 1;
                if ((bytes[0] & 0x02) != 0) x -= 1;
                if ((bytes[0] & 0x04) != 0) x += 9;
                if ((bytes[0] & 0x08) != 0) x -= 9;
                if ((bytes[0] & 0x80) != 0) y += 1;
                if ((bytes[0] & 0x40) != 0) y -= 1;
                if ((bytes[0] & 0x20) != 0) y += 9;
                if ((bytes[0] & 0x10) != 0) y -= 9;
                if ((bytes[1] & 0x01) != 0) x += 3;
                if ((bytes[1] & 0x02) != 0) x -= 3;
                if ((bytes[1] & 0x04) != 0) x += 27;
                if ((bytes[1] & 0x08) != 0) x -= 27;
                if ((bytes[1] & 0x80) != 0) y += 3;
                if ((bytes[1] & 0x40) != 0) y -= 3;
                if ((bytes[1] & 0x20) != 0) y += 27;
                if ((bytes[1] & 0x10) != 0) y -= 27;
                if ((bytes[2] & 0x04) != 0) x += 81;
                if ((bytes[2] & 0x08) != 0) x -= 81;
                if ((bytes[2] & 0x20) != 0) y += 81;
                if ((bytes[2] & 0x10) != 0) y -= 81;

                StitchTypes stitchType = DstDecode(bytes[2]);

                // jump stitches and TC stitches use the same encoding
                // as the latter are not followed by a jump, they have to be detected here
                bool tcStitch = stitchType == StitchTypes.jump;
                if (needJumpFlag)
                    stitchType |= StitchTypes.jump;
                AddStitchRel(x, y, stitchType, true);
                needJumpFlag = tcStitch;
            }
            // The end stitch adds no offset; adding it computes the box and sizes colors, which
            // the flip and shift below then use.
            AddStitchRel(0, 0, StitchTypes.end, true);
            InvertPatternVertical();

            MoveToPositive();
        }

        public string Metadata
        {
            get;
        }
        public void Render(Graphics g, int size, System.Drawing.Brush background, Color foreground)
        {
            float width = stitches.Max(i => i.X);
            float height = stitches.Max(i => i.Y);

            float wp = size / width;
            float hp = size / height;

            // The smaller factor fits the whole design with its aspect ratio kept: size 100 with
            // width 200 and height 50 gives wp 0.5, hp 2 and s 0.5.
            float s = wp;
            if (hp < wp)
                s = hp;

            g.FillRectangle(background, new Rectangle(0, 0, size, size));

            g.SmoothingMode = SmoothingMode.HighQuality;

            PointF ppos = new PointF(0, 0);
            PointF pos = new PointF(0, 0);

            for (int i = 0; i < stitches.Count; ++i)
            {
                Stitch stitch = stitches[i];

                Color color = colors[stitch.Color];

                // A jump, trim or stop flag, alone or combined (a colour change is jump|stop),
                // moves the pen.
                if ((stitch.Flags & (StitchTypes.jump | StitchTypes.trim | StitchTypes.stop)) != 0)
                {
                    ppos = new PointF(stitch.X * s, stitch.Y * s);
                    continue;
                }

                // A previous point at the origin is taken as no point yet, so the first drawn
                // stitch starts its line at itself rather than at the corner.
                if (ppos.X == 0 && ppos.Y == 0)
                    ppos = new PointF(stitch.X * s, stitch.Y * s);

                pos = new PointF(stitch.X * s, stitch.Y * s);
                using (Pen pen = new Pen(color))
                    g.DrawLine(pen, ppos, pos);
                ppos = pos;
            }
            g.ResetTransform();
        }

        void AddStitchAbs(int x, int y, StitchTypes flags, bool isAutoColorIndex)
        {
            // The box and colour count come from the stitches already added, before the end stitch
            // itself is appended.
            if ((flags & StitchTypes.end) == StitchTypes.end)
            {
                CalculateBoundingBox();
                FixColorCount();
            }

            // don't add "stop" stitches at the beginning
            if ((flags & StitchTypes.stop) == StitchTypes.stop && stitches.Count == 0)
                return;

            // when color change is required by file format (and not as command flag)
            if ((flags & StitchTypes.stop) == StitchTypes.stop && isAutoColorIndex)
                currentColorIndex++;

            Stitch stitch = Stitch(x, y, flags, currentColorIndex);
            stitches.Add(stitch);
        }

        void AddStitchRel(int dx, int dy, StitchTypes flags, bool isAutoColorIndex)
        {
            // When AddStitchAbs drops a leading stop record, the count stays zero, and the next
            // record again becomes the absolute origin.
            if (stitches.Count == 0)
            {
                // The first record's offset is taken as absolute, and later offsets build from it.
                lastX = dx;
                lastY = dy;
                AddStitchAbs(dx, dy, flags, isAutoColorIndex);
            }
            else
            {
                int newx = lastX + dx;
                int newy = lastY + dy;

                lastX = newx;
                lastY = newy;

                AddStitchAbs(newx, newy, flags, isAutoColorIndex);
            }
        }

        void CalculateBoundingBox()
        {
            int count = stitches.Count;
            if (count == 0)
            {
                bottom = 1;
                right = 1;
                return;
            }

            left = 99999;
            top = 99999;
            right = -99999;
            bottom = -99999;

            for (int i = 0; i < count; i++)
            {
                Stitch stitch = stitches[i];
                if (stitch.Flags != StitchTypes.trim)
                {
                    left = left < stitch.X ? left : stitch.X;
                    top = top < stitch.Y ? top : stitch.Y;
                    right = right > stitch.X ? right : stitch.X;
                    bottom = bottom > stitch.Y ? bottom : stitch.Y;
                }
            }
        }

        StitchTypes DstDecode(int b2)
        {
            StitchTypes flags = StitchTypes.normal;

            // jump code
            if (b2 == 0xF3)   // (0xF3 == (00110011) base3 jump code is LL)
                return StitchTypes.end;

            // A set top bit marks a jump and the next bit a stop; a record with both is a colour
            // change, which Render treats as a pen move.
            if ((b2 & 0x80) != 0) flags |= StitchTypes.jump;

            // color change
            if ((b2 & 0x40) != 0) flags |= StitchTypes.stop;

            return flags;
        }

        void FixColorCount()
        {
            // Leaves colors with exactly one entry per index up to the highest used: with highest
            // index 2, an empty list gets three generated colours and a list of five loses its
            // last two.
            int maxColorIndex = 0;
            for (int i = 0, l = stitches.Count; i < l; ++i)
                maxColorIndex = Math.Max(maxColorIndex, stitches[i].Color);

            while (colors.Count <= maxColorIndex)
                colors.Add(StitchColor.RandomColor(colors.Count));

            // this will not necessarily be the actual number of threads
            // needed in the design
            colors.RemoveRange(maxColorIndex + 1, colors.Count - maxColorIndex - 1);
        }

        void InvertPatternVertical()
        {
            // Negating Y swaps the edges: top -10 and bottom 40 become top -40 and bottom 10; t
            // keeps the old top before it is overwritten.
            int t = -top;

            for (int i = 0, l = stitches.Count; i < l; i++)
                stitches[i].Y = -stitches[i].Y;

            top = -bottom;
            bottom = t;
        }

        void MoveToPositive()
        {
            for (int i = 0; i < stitches.Count; i++)
            {
                // Subtracting left and top moves the box corner to zero; X -5 with left -5 becomes
                // 0.
                stitches[i].X -= left;
                stitches[i].Y -= top;
            }

            right -= left;
            left = 0;
            bottom -= top;
            top = 0;
        }

        Stitch Stitch(int x, int y, StitchTypes flags, int color)
        {
            return new Stitch { Flags = flags, X = x, Y = y, Color = color };
        }
    }
}
