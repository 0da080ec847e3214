/*
 * A thumbnail rendered on demand from its source file through a format-specific creator. It starts
 * as Scheduled. DelayedLoad either marks it Broken or renders a bitmap, stores the bitmap in the
 * disk cache and assigns it as the image.
 */
using BravoRa.Formats;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace BravoRa.Thumbnails {
    class RealtimeThumbnail : BaseThumbnail {
        private readonly Func<Stream, IRenderable> renderableCreator;

        public RealtimeThumbnail(string filename, Func<Stream, IRenderable> renderableCreator) : base(filename) {
            this.renderableCreator = renderableCreator;
            this.state = ThumbnailState.Scheduled;
        }

        /// <summary>
        /// Only a Scheduled thumbnail does work, so finished or broken ones return at once.
        /// </summary>
        public override void DelayedLoad() {
            if (state == ThumbnailState.Loaded || state == ThumbnailState.Broken) {
                return;
            }

            if (!File.Exists(ShellHelpers.ToUnc(Filename))) {
                state = ThumbnailState.Broken;
                return;
            }

            FileStream stream;
            try {
                stream = new FileStream(ShellHelpers.ToUnc(Filename), FileMode.Open, FileAccess.Read);
            } catch {
                // A file that exists but cannot be opened stays Scheduled so a later call can
                // retry, while a missing file becomes Broken.
                state = ThumbnailState.Scheduled;
                return;
            }

            // Renders into a fixed 500 by 500 square with an opaque background. It has an alpha
            // channel: libgdiplus (Mono) crashes turning a 24-bit bitmap that a Graphics drew on.
            const int size = 500;
            Image image = null;
            try {
                IRenderable renderer = renderableCreator(stream);
                image = new Bitmap(size, size, PixelFormat.Format32bppArgb);
                using(Graphics context = Graphics.FromImage(image))
                using(Brush bg = new SolidBrush(Settings.Instance.Basics.ThumbnailBackColor)) {
                    renderer.Render(context, size, bg, Settings.Instance.Basics.ThumbnailForeColor);
                }
            } catch {
                // On a render failure the bitmap is freed; the finally block closes the stream on
                // every path.
                image?.Dispose();
                state = ThumbnailState.Broken;
                return;
            } finally {
                stream.Dispose();
            }

            // The cache is written before the image is assigned.
            ThumbnailController.UpdateCache(this, image);
            Image = image;
        }
    }
}
