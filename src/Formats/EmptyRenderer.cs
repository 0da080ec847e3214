/*
 * Fills the square with the background and draws both diagonals in the foreground colour;
 * FormatSelector returns it when a reader throws while opening a stream.
 */
using System.Drawing;

namespace BravoRa.Formats
{
    class EmptyRenderer : IRenderable
    {

        public void Render(Graphics g, int size, Brush background, Color foreground)
        {
            g.FillRectangle(background, new Rectangle(0, 0, size, size));

            using (Pen pen = new Pen(foreground))
            {
                g.DrawLine(pen, 0, 0, size, size);
                g.DrawLine(pen, size, 0, 0, size);
            }
        }

        public string Metadata => null;

        public string Filename => "N/A";
    }
}
