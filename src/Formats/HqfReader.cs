using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BravoRa.Formats
{
    /// <summary>
    /// Reads a plain stitch path: ASCII text with one "x,y" point per line, Y upwards, drawn as one
    /// continuous line. Empty lines and lines that begin with ':' are not points; ":Copyright"
    /// lines are collected as metadata, as in HqvReader.
    /// </summary>
    internal class HqfReader : IRenderable
    {
        private const string METADATA_START = ":Copyright";

        /// <summary>
        /// Each run is drawn as one line through its points.
        /// </summary>
        protected readonly List<List<PointF>> runs = new List<List<PointF>>();
        private FrameContext frame = new FrameContext(0, 0);
        private string metadata;

        protected HqfReader()
        {
        }

        public HqfReader(Stream stream)
        {
            Load(Encoding.ASCII.GetString(Helpers.ReadAllBytes(stream)));
        }

        protected void Load(string text)
        {
            List<PointF> run = new List<PointF>();
            var metadataBuilder = new StringBuilder();
            foreach (string rawLine in text.Split('\r', '\n'))
            {
                string line = rawLine.Trim();
                if (line.StartsWith(METADATA_START))
                {
                    metadataBuilder.AppendLine(line.Substring(METADATA_START.Length).TrimStart());
                }
                else if (line.Length > 0 && !line.StartsWith(":"))
                {
                    string[] xy = line.Split(',');
                    AddPoint(run, float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                }
            }
            runs.Add(run);
            if (metadataBuilder.Length > 0)
            {
                metadata = metadataBuilder.ToString();
            }
        }

        protected void AddPoint(List<PointF> run, float x, float y)
        {
            run.Add(new PointF(x, y));
            frame.UpdateX(x);
            frame.UpdateY(y);
        }

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            g.FillRectangle(background, new Rectangle(0, 0, size, size));
            // Y grows upwards in the file, so the canvas is flipped as in HqvReader.
            g.TranslateTransform(0, size - 1);
            g.ScaleTransform(1, -1);
            using (Pen pen = new Pen(foreground))
            {
                GraphicContext context = new GraphicContext(g, pen, frame, size);
                foreach (List<PointF> run in runs.Where(r => r.Count > 1))
                {
                    g.DrawLines(pen, run.Select(p => new PointF(context.TransformAbsoluteX(p.X), context.TransformAbsoluteY(p.Y))).ToArray());
                }
            }
            g.ResetTransform();
        }

        public string Metadata
        {
            get { return metadata; }
        }
    }
}
