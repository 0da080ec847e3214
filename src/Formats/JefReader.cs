/*
 * Parses a binary stitch file and draws its stitches. The constructor reads colour and stitch
 * counts from a fixed header offset, assigns one palette colour per colour slot, then decodes
 * two-byte relative moves with an escape byte for stops, trims and the end. AddStitchRel adds each
 * move to lastX/lastY and passes the position to AddStitchAbs, which advances the colour at stops
 * and, on the end marker, computes bounds and settles the colour list. The pattern is then flipped
 * vertically and shifted to start at zero, and Render scales it into a square.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BravoRa.Formats
{
    internal class JefReader : IRenderable
    {
        public readonly List<Color> colors = new List<Color>();
        private readonly List<Stitch> stitches = new List<Stitch>();
        private int bottom;
        private int currentColorIndex;
        private int lastX;
        private int lastY;
        private int left;
        private int right;
        private int top;

        public JefReader(Stream stream)
        {
            StitchTypes currentFlags;
            int b0, b1, dx, dy;
            int stitchesCount = 0;

            BinaryReader br = new BinaryReader(stream);
            // BinaryReader reads both counts as little-endian UInt32 values at offset 0x18; the
            // next 0x54 bytes are skipped to reach the colour table.
            br.BaseStream.Position = 0x18;

            int colorCount = (int)br.ReadUInt32();
            int stitchCount = (int)br.ReadUInt32();

            //Read Color Information
            br.BaseStream.Position += 0x54;
            var jefColors = StitchColor.ColorsList();
            int paletteSize = jefColors.Count();
            for (int i = 0; i < colorCount; i++)
            {
                // Each entry is read only to advance; the colour shown is the palette entry at the
                // same position, or RandomColor(i) past the palette's end.
                br.ReadUInt32();
                colors.Add(i < paletteSize ? jefColors[i] : StitchColor.RandomColor(i));
            }
            // Skips unused entries up to six in all; with six or more colours this loop does not
            // run.
            for (int i = 0; i < 6 - colorCount; i++)
            {
                br.ReadUInt32();
            }

            //Read Stitches
            for (; stitchesCount < stitchCount + 0x64; stitchesCount++)
            {
                currentFlags = StitchTypes.normal;

                b0 = br.ReadByte();
                b1 = br.ReadByte();

                // 0x80 is an escape. If bit 0 of the second byte is set, the next pair is a stop;
                // 0x02, 0x04 or 0x06 make it a trim; 0x10 adds a zero-move end marker and stops
                // reading. Any other second byte falls through, so the pair is a plain move with
                // dx -128.
                if (b0 == 128)
                {
                    if ((b1 & 1) != 0)
                    {
                        b0 = br.ReadByte();
                        b1 = br.ReadByte();

                        currentFlags = StitchTypes.stop;
                    }
                    else if ((b1 == 0x02) || (b1 == 0x04) || (b1 == 0x06))
                    {
                        b0 = br.ReadByte();
                        b1 = br.ReadByte();
                        currentFlags = StitchTypes.trim;
                    }
                    else if (b1 == 0x10)
                    {
                        this.AddStitchRel(0, 0, StitchTypes.end, true);
                        break;
                    }
                }

                dx = this.DecodeData(b0);
                dy = this.DecodeData(b1);
                this.AddStitchRel(dx, dy, currentFlags, true);
            }

            // Both rely on the bounds set when the end marker was added; without the 0x10 code
            // they keep their initial zeros.
            this.InvertPatternVertical();
            this.MoveToPositive();
        }

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            // The smaller factor serves both axes, so the pattern fits the square undistorted.
            // Example: size 100 with maxima 200 and 50 gives 0.5 and 2, so 0.5 is used.
            float maxXInPattern = stitches.Select(i => i.X).Max() + 0.0f;
            float maxYInPattern = stitches.Select(i => i.Y).Max() + 0.0f;
            float scaleX = size / maxXInPattern;
            float scaleY = size / maxYInPattern;
            float scale = scaleX;
            if (scaleY < scaleX) scale = scaleY;

            g.FillRectangle(background, new Rectangle(0, 0, size, size));
            g.SmoothingMode = SmoothingMode.HighQuality;

            PointF startStitch = new PointF(0.0f, 0.0f);
            PointF stopStitch = new PointF(0.0f, 0.0f);

            for (int i = 0; i < stitches.Count; i++)
            {
                Stitch stitch = stitches[i];
                Color color = colors[stitch.Color];
                if (stitch.Flags == StitchTypes.jump || stitch.Flags == StitchTypes.trim || stitch.Flags == StitchTypes.stop)
                {
                    startStitch = new PointF((stitch.X + 0.0f) * scale, (stitch.Y + 0.0f) * scale);
                }
                else
                {
                    // A pen still at (0, 0) is first moved to the stitch, so that line has zero
                    // length instead of starting at the corner.
                    if (startStitch.X == 0 && startStitch.Y == 0) startStitch = new PointF((stitch.X + 0.0f) * scale, (stitch.Y + 0.0f) * scale);
                    stopStitch = new PointF((stitch.X + 0.0f) * scale, (stitch.Y + 0.0f) * scale);
                    using (Pen pen = new Pen(color))
                        g.DrawLine(pen, startStitch, stopStitch);

                    startStitch = stopStitch;
                }
            }
            g.ResetTransform();
        }

        /// <summary>
        /// On the end flag, bounds and colours are settled from the stitches already stored, before
        /// the end stitch is added. A stop before any stitch is dropped. A later stop with
        /// isAutoColorIndex raises the colour index for itself and for every stitch after it.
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

        private void AddStitchRel(int dx, int dy, StitchTypes flags, bool isAutoColorIndex)
        {
            // The first record is stored as given and moves lastX/lastY there. Later ones are
            // added to lastX/lastY.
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
                this.lastX = dx;
                this.lastY = dy;
                this.AddStitchAbs(dx, dy, flags, isAutoColorIndex);
            }
        }

        /// <summary>
        /// Trims are left out. With no stitches, only right and bottom are set, to 1, while left
        /// and top keep their values.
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

        private int DecodeData(int inputByte)
        {
            // Reads the byte as signed: 0x7F stays 127, 0xFF becomes -1.
            return (sbyte)inputByte;
        }

        /// <summary>
        /// Example: five colours with a highest used index of 2 lose entries 3 and 4. Three colours
        /// with a highest index of 4 gain RandomColor(3) and RandomColor(4). With no stitches, one
        /// colour remains.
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
        /// Negates each Y and swaps the bounds to match: top -10 and bottom 30 become top -30 and
        /// bottom 10.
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
        /// Subtracts the top-left bound from every stitch, so right and bottom become the extent.
        /// Example: left -5 moves X 12 to 17.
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
