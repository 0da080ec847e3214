using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

namespace BravoRa.Formats
{
    /// <summary>
    /// Reads the quilting line text: statements end at a newline or ';', Y grows upwards. VP sews to
    /// a point plus the offset, CR sews an arc, VE makes the current point the offset and CS goes
    /// back to the start; with the needle off these only move. Arcs are drawn as short lines.
    /// </summary>
    internal class QliReader : HqfReader
    {
        /// <summary>
        /// Degrees of arc per drawn line.
        /// </summary>
        private const double ARC_STEP = 5;

        private PointF current;
        private List<PointF> run;

        public QliReader(Stream stream)
        {
            PointF offset = PointF.Empty;
            bool needleOn = true;
            foreach (string line in Helpers.ReadAllText(stream, Encoding.ASCII).Split('\r', '\n'))
            {
                if (line.TrimStart().StartsWith("REM", StringComparison.OrdinalIgnoreCase))
                    continue;

                int comment = line.IndexOfAny(new[] { '\'', '"' });
                foreach (string statement in (comment < 0 ? line : line.Substring(0, comment)).Split(';'))
                {
                    string s = statement.Trim().ToUpperInvariant();
                    if (s == "NO NEEDLE OFF")
                        needleOn = false;
                    else if (s == "NO NEEDLE ON")
                        needleOn = true;
                    else if (s == "VE")
                        offset = current;
                    else if (s == "CS")
                        MoveTo(PointF.Empty, false);
                    else if (s.StartsWith("VP"))
                    {
                        float[] v = ParseNumbers(s);
                        MoveTo(new PointF(v[0] + offset.X, v[1] + offset.Y), needleOn);
                    }
                    else if (s.StartsWith("CR"))
                    {
                        float[] v = ParseNumbers(s);
                        double radius = v[0], start = v[1] * Math.PI / 180, sweep = v[2] * Math.PI / 180;
                        PointF center = new PointF((float)(current.X - radius * Math.Cos(start)), (float)(current.Y - radius * Math.Sin(start)));
                        int steps = Math.Max(1, (int)Math.Ceiling(Math.Abs(v[2]) / ARC_STEP));
                        for (int i = 1; i <= steps; i++)
                        {
                            double angle = start + sweep * i / steps;
                            MoveTo(new PointF((float)(center.X + radius * Math.Cos(angle)), (float)(center.Y + radius * Math.Sin(angle))), needleOn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sewing adds the point to the current run, which starts at the current point; a move ends
        /// the run.
        /// </summary>
        private void MoveTo(PointF target, bool sew)
        {
            if (!sew)
            {
                run = null;
            }
            else
            {
                if (run == null)
                {
                    run = new List<PointF>();
                    runs.Add(run);
                    AddPoint(run, current.X, current.Y);
                }
                AddPoint(run, target.X, target.Y);
            }
            current = target;
        }

        private static float[] ParseNumbers(string statement)
        {
            return Array.ConvertAll(statement.Substring(2).Split(','), n => float.Parse(n, CultureInfo.InvariantCulture));
        }
    }
}
