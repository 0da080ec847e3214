/*
 * Maps frame coordinates onto a size-by-size canvas, centring the frame and scaling its larger
 * side to 0..size-1. For size 101 and a frame of 0..200 by 0..100, HalfSize is 50, Scale is 100
 * and the centre is (100,50); x 0 and 200 map to 0 and 100, and y 0 and 100 map to 25 and 75.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BravoRa.Formats
{
    struct GraphicContext
    {
        public float X;
        public float Y;

        public readonly Graphics G;
        public readonly Pen Pen;
        public readonly float Scale;
        public readonly PointF Offset;
        public readonly float HalfSize;

        public GraphicContext(Graphics g, Pen pen, FrameContext frame, int size)
        {
            size--;

            HalfSize = size / 2f;
            X = HalfSize;
            Y = HalfSize;

            G = g;
            Pen = pen;
            Scale = frame.Size / 2;
            Offset = frame.Center;
        }

        public float TransformAbsoluteX(float x)
        {
            x = (x - Offset.X) / Scale;
            x *= HalfSize;
            return x + HalfSize;
        }

        public float TransformAbsoluteY(float y)
        {
            y = (y - Offset.Y) / Scale;
            y *= HalfSize;
            return y + HalfSize;
        }

        public float TransformRelative(float v)
        {
            return v / Scale * HalfSize;
        }
    }
}
