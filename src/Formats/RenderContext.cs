/*
 * Holds one fixed mapping from design coordinates to canvas pixels, together with the Graphics to
 * draw on, so drawing code can convert points and lengths without carrying the frame around.
 * Points are shifted by the minimum, scaled and then offset; lengths are only scaled, since a
 * length has no position.
 */
using System.Drawing;

namespace BravoRa.Formats
{
    /// <summary>
    /// Maps design coordinates onto the canvas: a point goes to (p - min) * scale + offset, a length
    /// to length * scale.
    /// </summary>
    struct RenderContext
    {
        private readonly float minX;
        private readonly float minY;
        private readonly float offsetX;
        private readonly float offsetY;
        private readonly float scale;

        public readonly Graphics G;

        public RenderContext(float minX, float minY, float offsetX, float offsetY, float scale, Graphics g)
        {
            this.minX = minX;
            this.minY = minY;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            this.scale = scale;
            G = g;
        }

        public float TransformX(float x)
        {
            // With minX 10, scale 2 and offsetX 5, x = 15 maps to (15 - 10) * 2 + 5 = 15.
            return (x - minX) * scale + offsetX;
        }

        public float TransformY(float y)
        {
            return (y - minY) * scale + offsetY;
        }

        public PointF Transform(PointF p)
        {
            return new PointF(TransformX(p.X), TransformY(p.Y));
        }

        public float Scale(float length)
        {
            return length * scale;
        }
    }
}
