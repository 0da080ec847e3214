using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace BravoRa.Formats
{
    internal class HqvReader : IRenderable
    {
        private abstract class BaseCommand
        {
            public abstract void Draw(ref RenderContext context, Pen pen);
            public abstract void Update(ref FrameContext context);

            /// <summary>
            /// Parses one comma-separated line, letter first, with invariant culture, so decimals
            /// always use a dot. point is the pen position: each constructor starts from it and
            /// writes its own end back, so lines must be parsed in file order. A missing number
            /// makes the array index throw; an unknown letter throws InvalidOperationException.
            /// </summary>
            public static BaseCommand CreateCommand(string s, ref PointF point)
            {
                string[] commandParameters = s.Split(',');
                switch (commandParameters[0])
                {
                    case "J":
                        return new MoveCommand(float.Parse(commandParameters[1], CultureInfo.InvariantCulture), float.Parse(commandParameters[2], CultureInfo.InvariantCulture), ref point);
                    case "L":
                        return new LineCommand(float.Parse(commandParameters[1], CultureInfo.InvariantCulture), float.Parse(commandParameters[2], CultureInfo.InvariantCulture), ref point);
                    case "A":
                        return new ArcCommand(float.Parse(commandParameters[1], CultureInfo.InvariantCulture), float.Parse(commandParameters[2], CultureInfo.InvariantCulture), float.Parse(commandParameters[3], CultureInfo.InvariantCulture), ref point);
                    default:
                        throw new InvalidOperationException("Unsupported HQV command: " + commandParameters[0]);
                }
            }
        }

        private class MoveCommand : BaseCommand
        {
            private PointF moveToPoint;

            public MoveCommand(float x, float y, ref PointF point)
            {
                moveToPoint = point = new PointF(x, y);
            }

            public override void Update(ref FrameContext context)
            {
                context.UpdateX(moveToPoint.X);
                context.UpdateY(moveToPoint.Y);
            }

            public override void Draw(ref RenderContext context, Pen pen)
            {
                // Nothing to draw for a move
            }
        }

        /// <summary>
        /// Draws from the pen position at parse time to the given point, which becomes the new pen
        /// position.
        /// </summary>
        private class LineCommand : BaseCommand
        {
            private PointF start;
            private PointF end;

            public LineCommand(float x, float y, ref PointF point)
            {
                start = point;
                end = point = new PointF(x, y);
            }

            public override void Update(ref FrameContext context)
            {
                context.UpdateX(start.X);
                context.UpdateY(start.Y);
                context.UpdateX(end.X);
                context.UpdateY(end.Y);
            }

            public override void Draw(ref RenderContext context, Pen pen)
            {
                context.G.DrawLine(pen, context.Transform(start), context.Transform(end));
            }
        }

        /// <summary>
        /// Angles are in radians. The centre lies radius back along startAngle from the pen
        /// position, and the end lies on the circle at startAngle plus the sweep. Example: pen (10,
        /// 0), radius 10, startAngle 0 and sweep π/2 give centre (0, 0) and end (0, 10), which
        /// becomes the new pen position.
        /// </summary>
        private class ArcCommand : BaseCommand
        {
            private float radius;
            private float startAngle;
            private float endAngle;
            private PointF startPoint;
            private PointF center;
            private PointF endPoint;

            public ArcCommand(float radius, float startAngle, float relativeAngle, ref PointF point)
            {
                this.radius = radius;
                this.startAngle = startAngle;
                this.endAngle = startAngle + relativeAngle;

                this.startPoint = point;
                this.center = new PointF(
                    (float)(this.startPoint.X - radius * Math.Cos(startAngle)),
                    (float)(this.startPoint.Y - radius * Math.Sin(startAngle))
                    );
                this.endPoint = new PointF(
                    (float)(this.center.X + radius * Math.Cos(endAngle)),
                    (float)(this.center.Y + radius * Math.Sin(endAngle))
                    );
                point = endPoint;
            }

            /// <summary>
            /// An arc can reach past its end points, so each of the four axis-extreme angles that
            /// lies inside the sweep is reported too.
            /// </summary>
            public override void Update(ref FrameContext context)
            {
                // Update with start and endpoint
                context.UpdateX(startPoint.X);
                context.UpdateY(startPoint.Y);
                context.UpdateX(endPoint.X);
                context.UpdateY(endPoint.Y);

                // Update with major axises inside arc
                UpdateCompassPoint(ref context, 0.0f);
                UpdateCompassPoint(ref context, (float)(Math.PI / 2.0f));
                UpdateCompassPoint(ref context, (float)Math.PI);
                UpdateCompassPoint(ref context, (float)((3.0f / 2.0f) * Math.PI));
            }

            /// <summary>
            /// The tested value is the smallest angle equal to angle modulo a full turn that is not
            /// below min. Example with min -π/4 and max π/4: angle 0 gives Ceiling(-0.125) = 0 and
            /// lies inside; angle 3π/2 gives Ceiling(-0.875) = 0 and lies outside.
            /// </summary>
            private void UpdateCompassPoint(ref FrameContext context, float angle)
            {
                // A negative sweep makes endAngle smaller than startAngle, so the range is ordered
                // before testing. The angle counts at any whole turn from it, so a range below zero
                // or beyond one turn is tested at the first of those turns that is not below min.
                float min = startAngle;
                float max = endAngle;
                if (max < min)
                {
                    min = endAngle;
                    max = startAngle;
                }
                double turn = 2.0 * Math.PI;
                if (angle + turn * Math.Ceiling((min - angle) / turn) <= max)
                {
                    context.UpdateX((float)(center.X + radius * Math.Cos(angle)));
                    context.UpdateY((float)(center.Y + radius * Math.Sin(angle)));
                }
            }

            /// <summary>
            /// DrawArc takes the square enclosing the circle, with its corner at centre minus
            /// radius and a side of twice the radius, plus a start angle and a signed sweep in
            /// degrees.
            /// </summary>
            public override void Draw(ref RenderContext context, Pen pen)
            {
                context.G.DrawArc(pen,
                    context.TransformX(center.X - radius),
                    context.TransformY(center.Y - radius),
                    context.Scale(radius * 2.0f),
                    context.Scale(radius * 2.0f),
                    (float)RadToDegrees(startAngle),
                    (float)RadToDegrees(endAngle - startAngle)
                    );
            }

            /// <summary>
            /// Example: π gives 180.
            /// </summary>
            private static double RadToDegrees(float rad)
            {
                return (rad / Math.PI) * 180.0d; // Returns degrees
            }
        }

        private List<BaseCommand> commands = new List<BaseCommand>();
        private const string METADATA_START = ":Copyright";
        private string metadata;
        /// <summary>
        /// The standard eight-byte PNG file signature; bytes from its first match onward are not
        /// parsed as text.
        /// </summary>
        private static readonly byte[] PNG_SIG = { 137, 80, 78, 71, 13, 10, 26, 10 };
        private FrameContext frame = new FrameContext(0, 0);

        public HqvReader(Stream stream)
        {
            var allText = Helpers.ReadAllBytes(stream);
            var pngLoc = FindPngSignature(allText);
            var text = Encoding.ASCII.GetString(allText, 0, pngLoc == -1 ? allText.Length : pngLoc);

            // For CRLF, "\r" matches first and "\n" next, leaving an empty piece that
            // RemoveEmptyEntries drops along with blank lines.
            string[] lines = text.Split(new[] { "\r", "\n", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            PointF point = new PointF();
            var metadataBuilder = new StringBuilder();
            foreach (var line in lines)
            {
                if (line.StartsWith(METADATA_START))
                {
                    // Drops the prefix and the whitespace after it; AppendLine ends each collected
                    // line with a line break.
                    metadataBuilder.AppendLine(line.Substring(METADATA_START.Length).TrimStart());
                }
                else if (!line.StartsWith(":"))
                {
                    commands.Add(BaseCommand.CreateCommand(line, ref point));
                }
            }
            // Runs after every command is parsed, so the frame has seen all points before Render
            // builds a context from it.
            foreach (BaseCommand command in commands)
            {
                command.Update(ref this.frame);
            }
            if (metadataBuilder.Length > 0)
            {
                this.metadata = metadataBuilder.ToString();
            }
        }

        /// <summary>
        /// Compares the signature at each offset in turn and returns the first matching offset, or
        /// -1, in which case the whole stream is decoded as text.
        /// </summary>
        private static int FindPngSignature(byte[] content)
        {
            for (int startIndex = 0; startIndex < content.Length - PNG_SIG.Length; startIndex++)
            {
                bool match = true;
                for (int j = 0; j < PNG_SIG.Length; j++)
                {
                    if (content[startIndex + j] != PNG_SIG[j])
                    {
                        match = false;
                        break;
                    }
                }
                if (match)
                {
                    return startIndex;
                }
            }
            return -1;
        }

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            g.FillRectangle(background, new Rectangle(0, 0, size, size));
            RenderContext context = frame.CreateRenderContext(g, size - 1);
            // Moves the origin to the bottom pixel row and flips y, so larger values are drawn
            // higher; ResetTransform at the end restores g.
            g.TranslateTransform(0, size - 1);
            g.ScaleTransform(1, -1);
            using (Pen pen = new Pen(foreground))
                for (int i = 0; i < commands.Count; ++i)
                {
                    commands[i].Draw(ref context, pen);
                }
            g.ResetTransform();
        }

        public string Metadata
        {
            get { return this.metadata; }
        }
    }
}
