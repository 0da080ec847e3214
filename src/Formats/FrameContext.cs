using System.Drawing;
using System.Drawing.Drawing2D;

namespace BravoRa.Formats
{
    struct FrameContext
    {
        public float MaxX;
        public float MaxY;
        public float MinX;
        public float MinY;

        public float X;
        public float Y;

        public FrameContext(float x, float y)
        {
            this.X = x;
            Y = y;
            // Sentinels so the first Update sets both min and max. With no updates, Width is
            // negative.
            MinX = MinY = 99999;
            MaxX = MaxY = -99999;
        }

        public void UpdateX(float x)
        {
            if (x < MinX)
                MinX = x;

            if (x > MaxX)
                MaxX = x;
        }

        public void UpdateY(float y)
        {
            if (y < MinY)
                MinY = y;

            if (y > MaxY)
                MaxY = y;
        }

        public override string ToString()
        {
            return string.Format("Frame: {0}x{1} to {2}x{3}", MinX, MinY, MaxX, MaxY);
        }

        /// <summary>
        /// Frame Width in points
        /// </summary>
        public float Width { get { return MaxX - MinX; } }

        /// <summary>
        /// Frame Height in points
        /// </summary>
        public float Height { get { return MaxY - MinY; } }

        /// <summary>
        /// Frame Size (max(width, height)) in points
        /// </summary>
        public float Size { get { float w = Width, h = Height; return w > h ? w : h; } }


        /// <summary>
        /// Center point of frame in points
        /// </summary>
        public PointF Center { get { return new PointF((MaxX + MinX) / 2f, (MaxY + MinY) / 2f); } }

        public void ApplyTransform(Graphics g, int size, bool invertY)
        {
            const int BORDER = 2;

            // Two pixels are kept as a margin. The smaller axis scale keeps the aspect ratio.
            float sx = (size - BORDER) / Width;
            float sy = (size - BORDER) / Height;
            float s = sx > sy ? sy : sx; // scale to canvas size
            g.TranslateTransform(size / 2f, size / 2f); // go to center of canvas
            g.ScaleTransform(s, s); // scale
            if (invertY) g.ScaleTransform(1, -1); // flip 
            // Transforms are applied in reverse order: the frame centre is moved to the origin,
            // scaled, flipped, and then moved to the canvas centre.
            g.TranslateTransform(-MinX - Width / 2, -MinY - Height / 2); // move to center of image
        }

        public RenderContext CreateRenderContext(Graphics g, int size)
        {
            // Uniform scale by the larger side, with the shorter side centred. For a 100 by 50
            // frame at size 200: s = 2, so the offsets are 0 and 50.
            float s = size / Size;
            return new RenderContext(MinX, MinY, size / 2f - s * Width / 2f, size / 2f - s * Height / 2f, s, g);
        }
    }
}
