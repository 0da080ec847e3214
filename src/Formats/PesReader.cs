using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Text;

namespace BravoRa.Formats
{
    /// <summary>
    /// Reads the PEC section of a PES file: the thread colours, as indexes into the palette, and
    /// the stitches, relative moves of one or two bytes per axis with Y downwards. Each run of
    /// sewn stitches in one colour is kept as a block.
    /// </summary>
    internal class PesReader : IRenderable
    {
        private const int LABEL_OFFSET = 3;
        private const int COLORS_OFFSET = 48;
        private const int STITCHES_OFFSET = 532;

        public readonly List<Color> colors = new List<Color>();
        private readonly List<OptimizedBlockData> blocks = new List<OptimizedBlockData>();
        private FrameContext frame = new FrameContext(0, 0);
        private readonly string label;

        public PesReader(Stream stream)
        {
            byte[] data = Helpers.ReadAllBytes(stream);
            if (Encoding.ASCII.GetString(data, 0, 4) != "#PES")
                throw new InvalidDataException("Not a PES file");

            int pec = BitConverter.ToInt32(data, 8);
            label = Encoding.ASCII.GetString(data, pec + LABEL_OFFSET, 16).Trim();
            List<Color> palette = StitchColor.ColorsList();
            int colorCount = data[pec + COLORS_OFFSET] + 1;
            for (int i = 0; i < colorCount; i++)
            {
                colors.Add(palette[data[pec + COLORS_OFFSET + 1 + i] % palette.Count]);
            }

            int pos = pec + STITCHES_OFFSET;
            int x = 0, y = 0, colorIndex = 0;
            List<Point> run = new List<Point> { new Point(x, y) };
            while (data[pos] != 0xFF || data[pos + 1] != 0x00)
            {
                if (data[pos] == 0xFE && data[pos + 1] == 0xB0)
                {
                    // A colour change: the next colour byte applies from here.
                    AddBlock(run, colorIndex++);
                    run = new List<Point> { new Point(x, y) };
                    pos += 3;
                    continue;
                }

                StitchTypes flags = StitchTypes.normal;
                x += ReadValue(data, ref pos, ref flags);
                y += ReadValue(data, ref pos, ref flags);
                // A jump or trim is not sewn: the next run starts where it ends.
                if (flags != StitchTypes.normal)
                {
                    AddBlock(run, colorIndex);
                    run = new List<Point>();
                }
                run.Add(new Point(x, y));
            }
            AddBlock(run, colorIndex);
        }

        /// <summary>
        /// One axis of a move: a short 7-bit value, or a long 12-bit one when bit 0x80 is set,
        /// whose first byte marks a trim (0x20) or a jump (0x10).
        /// </summary>
        private static int ReadValue(byte[] data, ref int pos, ref StitchTypes flags)
        {
            int b = data[pos++];
            if ((b & 0x80) == 0)
            {
                return b > 63 ? b - 128 : b;
            }
            if ((b & 0x20) != 0)
                flags |= StitchTypes.trim;
            if ((b & 0x10) != 0)
                flags |= StitchTypes.jump;
            int value = (b & 0x0F) << 8 | data[pos++];
            return value > 0x7FF ? value - 0x1000 : value;
        }

        private void AddBlock(List<Point> run, int colorIndex)
        {
            if (run.Count < 2)
                return;

            foreach (Point p in run)
            {
                frame.UpdateX(p.X);
                frame.UpdateY(p.Y);
            }
            Color color = colorIndex < colors.Count ? colors[colorIndex] : StitchColor.RandomColor(colorIndex);
            blocks.Add(new OptimizedBlockData(color, run.ToArray()));
        }

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            g.FillRectangle(background, new Rectangle(0, 0, size, size));
            g.SmoothingMode = SmoothingMode.HighQuality;
            RenderContext context = frame.CreateRenderContext(g, size - 1);
            foreach (OptimizedBlockData block in blocks)
            {
                using (Pen pen = new Pen(block.color))
                {
                    g.DrawLines(pen, block.points.Select(p => context.Transform(p)).ToArray());
                }
            }
        }

        public string Metadata
        {
            get { return "Label: " + label; }
        }
    }
}
