/*
 * Parses a binary stitch file with absolute coordinates and draws it. A header byte sets hoopWidth
 * and hoopHeight. Each colour record gives RGB passed through StitchColor.NearestKnownColor, and
 * each nine-byte stitch record gives flags and two signed 24-bit coordinates. Stitches go through
 * AddStitchAbs, which advances the colour at stops. A final end marker computes bounds and settles
 * the colour list, after which the pattern is flipped vertically and shifted to start at zero.
 * Render scales it into a square, drawing each stitch as a line from the previous point.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BravoRa.Formats
{
    internal class PcsReader : IRenderable
    {
        public readonly List<Color> colors = new List<Color>();
        private readonly List<Stitch> stitches = new List<Stitch>();
        private int bottom;
        private int currentColorIndex;
        private double hoopHeight;
        private double hoopWidth;
        private int lastX;
        private int lastY;
        private int left;
        private int right;
        private int top;

        public PcsReader(Stream stream)
        {
            var br = new BinaryReader(stream);
            br.BaseStream.Position = 0x00;

            //Read Header
            br.ReadByte(); // Location in block
            // 0x02 sets both hoop fields to 80 and 0x03 sets them to 115 by 120; any other value
            // leaves both at zero.
            var block = br.ReadByte();
            switch (block)
            {
                case 0x02: //For Pcs

                   this.hoopWidth = 80;
                   this.hoopHeight = 80;
   
                    break;
                case 0x03: //For Pcd
              
                    this.hoopWidth = 115;
                    this.hoopHeight = 120;
             
                    break;
            }
            var col = br.ReadUInt16();

            //Read Color Information
            for (int i = 0; i < col; i++)
            {
   
                // Each colour takes four bytes: red, green, blue, then one skipped byte.
                var red = br.ReadByte();
                var green = br.ReadByte();
                var blue = br.ReadByte();
                colors.Add(StitchColor.NearestKnownColor(Color.FromArgb(red, green, blue)));

                br.ReadByte();
            }

            //Read Stitches
            int stitchCount = br.ReadUInt16();
            for (int i = 0; i < stitchCount; i++)
            {
                var flags = StitchTypes.normal;
                // Bytes 1 to 3 hold X and bytes 5 to 7 hold Y, least significant first; bytes 0
                // and 4 are ignored. Bit 0 of byte 8 marks a stop and takes precedence over bit 2,
                // which marks a trim.
                var record = br.ReadBytes(9);
                if ((record[8] & 1)== 1 )
                {
                    flags = StitchTypes.stop;
                }
                else if ((record[8] & 4) == 4)
                {
                    flags = StitchTypes.trim;
                }
                
                int pX = pcsDecode(record[1], record[2], record[3]);
                int pY = pcsDecode(record[5], record[6], record[7]);
                // Absolute records never move lastX/lastY from zero, so a (0, 0) record also lands
                // at the origin on this branch.
                if (pX == 0 && pY == 0)
                {
                    this.AddStitchRel(pX, pY, flags, true);
                }
                else
                {
                    this.AddStitchAbs(pX, pY, flags, true);
                }
               
            }
            // The end marker computes bounds and fixes the colours, which the two steps after it
            // rely on. The records are absolute, so it stands on the last stitch rather than at
            // lastX/lastY, which they never move: otherwise it would sew a line back to the origin.
            Stitch last = stitches.LastOrDefault();
            this.AddStitchAbs(last?.X ?? 0, last?.Y ?? 0, StitchTypes.end, true);
            this.InvertPatternVertical();
            this.MoveToPositive();
        }

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            // The smaller factor serves both axes, so the pattern keeps its shape. Example: size
            // 120 with maxima 60 and 240 gives 2 and 0.5, so 0.5 is used.
            float maxXInPattern = stitches.Select(i => i.X).Max() + 0.0f;
            float maxYInPattern = stitches.Select(i => i.Y).Max() + 0.0f;
            float scaleX = size / maxXInPattern;
            float scaleY = size / maxYInPattern;
            float scale = scaleX;
            if (scaleY < scaleX) scale = scaleY;

            g.FillRectangle(background, new Rectangle(0, 0, size, size));
            g.SmoothingMode = SmoothingMode.HighQuality;

            // The pen starts at the first stitch (the end marker is always there).
            PointF startStitch = new PointF(stitches[0].X * scale, stitches[0].Y * scale);

            for (int i = 0; i < stitches.Count; i++)
            {
                Stitch stitch = stitches[i];
                Color color = colors[stitch.Color];
                // Jumps, trims and stops move the pen first, so the line drawn for them has zero
                // length; normal stitches join to the previous point.
                if (stitch.Flags == StitchTypes.jump || stitch.Flags == StitchTypes.trim || stitch.Flags == StitchTypes.stop)
                {
                    startStitch = new PointF((stitch.X + 0.0f) * scale, (stitch.Y + 0.0f) * scale);
                }

                PointF stopStitch = new PointF((stitch.X + 0.0f) * scale, (stitch.Y + 0.0f) * scale);
                using (Pen pen = new Pen(color))
                    g.DrawLine(pen, startStitch, stopStitch);

                startStitch = stopStitch;
            }
            g.ResetTransform();
        }

        /// <summary>
        /// At the end flag, bounds and colours are settled before the end stitch is stored. A
        /// leading stop is dropped. A later stop with isAutoColorIndex moves itself and every later
        /// stitch to the next colour.
        /// </summary>
        private void AddStitchAbs(int x, int y, StitchTypes flags, bool isAutoColorIndex)
        {
            if ((flags & StitchTypes.end) == StitchTypes.end)
            {
                this.CalculateBoundingBox();
                this.FixColorCount();
            }
            if ((flags & StitchTypes.stop) == StitchTypes.stop && stitches.Count == 0)
            {
                return;
            }
            if ((flags & StitchTypes.stop) == StitchTypes.stop & isAutoColorIndex)
            {
                this.currentColorIndex++;
            }
            Stitch stitch = this.Stitch(x, y, flags, this.currentColorIndex);
            stitches.Add(stitch);
        }

        /// <summary>
        /// The first stitch is stored as given without moving lastX/lastY; later ones are offset
        /// from them, and only this method changes them.
        /// </summary>
        private void AddStitchRel(int dx, int dy, StitchTypes flags, bool isAutoColorIndex)
        {
            if (stitches.Count != 0)
            {
                int x = this.lastX + dx;
                int y = this.lastY + dy;
                this.lastX = x;
                this.lastY = y;
                this.AddStitchAbs(x, y, flags, isAutoColorIndex);
            }
            else
            {
                this.AddStitchAbs(dx, dy, flags, isAutoColorIndex);
            }
        }

        /// <summary>
        /// Trims are left out; an empty list sets only right and bottom, to 1.
        /// </summary>
        private void CalculateBoundingBox()
        {
            int count = stitches.Count;
            if (count == 0)
            {
                this.bottom = 1;
                this.right = 1;
                return;
            }
            this.left = 99999;
            this.top = 99999;
            this.right = -99999;
            this.bottom = -99999;
            for (int i = 0; i < count; i++)
            {
                Stitch stitch = stitches[i];
                if (stitch.Flags != StitchTypes.trim)
                {
                    this.left = ((this.left < stitch.X) ? this.left : stitch.X);
                    this.top = ((this.top < stitch.Y) ? this.top : stitch.Y);
                    this.right = ((this.right > stitch.X) ? this.right : stitch.X);
                    this.bottom = ((this.bottom > stitch.Y) ? this.bottom : stitch.Y);
                }
            }
        }

        /// <summary>
        /// Grows the list with RandomColor until the highest used index fits, then cuts the entries
        /// past it. Example: two colours with a highest index of 3 gain RandomColor(2) and
        /// RandomColor(3).
        /// </summary>
        private void FixColorCount()
        {
            int maxColorIndex = 0;
            for (int i = 0, c = stitches.Count; i < c; i++)
            {
                maxColorIndex = Math.Max(maxColorIndex, stitches[i].Color);
            }
            while (colors.Count <= maxColorIndex)
            {
                colors.Add(StitchColor.RandomColor(colors.Count));
            }
            colors.RemoveRange(maxColorIndex + 1, colors.Count - maxColorIndex - 1);
        }

        /// <summary>
        /// Example: top 5 and bottom 40 become top -40 and bottom -5, with every Y negated.
        /// </summary>
        private void InvertPatternVertical()
        {
            int oldTop = -this.top;
            for (int i = 0, c = stitches.Count; i < c; i++)
            {
                stitches[i].Y = -stitches[i].Y;
            }
            this.top = -this.bottom;
            this.bottom = oldTop;
        }

        /// <summary>
        /// Example: with top -40, Y -12 moves to 28 and bottom -5 becomes 35.
        /// </summary>
        private void MoveToPositive()
        {
            for (int i = 0; i < stitches.Count; i++)
            {
                stitches[i].X -= this.left;
                stitches[i].Y -= this.top;
            }
            this.right -= this.left;
            this.left = 0;
            this.bottom -= this.top;
            this.top = 0;
        }

        /// <summary>
        /// Joins three bytes, least significant first, into a 24-bit two's-complement value.
        /// Example: FF FF FF gives 0xFFFFFF, which is above 0x7FFFFF and returns -1; 10 00 00 gives
        /// 16.
        /// </summary>
        private int pcsDecode(int a1, int a2, int a3)
        {
            var dData = a1 + (a2 << 8) + (a3 << 16);
            if (dData > 0x7FFFFF)
            {
                return -((~dData & 0x7FFFFF) + 1);
            }
            else
            {
                return dData;
            }
        }

        private Stitch Stitch(int x, int y, StitchTypes flags, int color)
        {
            return new Stitch
            {
                Flags = flags,
                X = x,
                Y = y,
                Color = color
            };
        }
        public string Metadata { get; }
    }
}
