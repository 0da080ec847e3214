using System.Drawing;

namespace BravoRa.Formats
{
    /// <summary>
    /// A design read from a file. Render fills a square of size pixels with the background and
    /// draws the design fitted into it.
    /// </summary>
    interface IRenderable
    {
        void Render(Graphics g, int size, Brush background, Color foreground);

        /// <summary>
        /// Text the file carries about itself, or null.
        /// </summary>
        string Metadata { get; }
    }
}
