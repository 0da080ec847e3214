/*
 * Pairs one colour with the points drawn in it; the array is kept by reference.
 */
using System.Drawing;

namespace BravoRa.Formats
{
    internal struct OptimizedBlockData
    {
        public Color color;
        public Point[] points;

        public OptimizedBlockData(Color color, Point[] points)
        {
            this.color = color;
            this.points = points;
        }
    }
}
