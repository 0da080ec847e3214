using System;

namespace BravoRa.Formats
{
    [Flags]
    enum StitchTypes
    {
        normal = 0,
        jump = 1,
        trim = 2,
        stop = 4,
        end = 8
    }

    /// <summary>
    /// One needle position of a stitch design. Color indexes the reader's colour list.
    /// </summary>
    class Stitch
    {
        public StitchTypes Flags { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Color { get; set; }
    }
}
