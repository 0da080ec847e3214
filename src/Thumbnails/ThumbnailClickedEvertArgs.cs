using System;
using System.Drawing;
using System.Windows.Forms;

namespace BravoRa.Thumbnails {
    /// <summary>
    /// Carries the clicked thumbnail, the mouse buttons and the click location. All three are set
    /// once in the constructor.
    /// </summary>
    class ThumbnailClickedEvertArgs : EventArgs {
        public IThumbnail Thumbnail { get; private set; }
        public MouseButtons Buttons { get; private set; }
        public Point Location { get; private set; }

        public ThumbnailClickedEvertArgs(IThumbnail thumbnail, MouseButtons buttons, Point location) {
            this.Thumbnail = thumbnail;
            this.Buttons = buttons;
            this.Location = location;
        }
    }
}
