/*
 * Renders a preview of one zip entry on demand. The constructor only marks it Scheduled, so the
 * busy image shows. DelayedLoad reads the entry into memory, opens it through FormatSelector and
 * renders a square, ending Loaded or Broken.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using BravoRa.Formats;
using BravoRa.Tagging;

namespace BravoRa.Thumbnails
{
	internal class ZipThumbnail : BaseThumbnail
	{
		private readonly ZipArchiveEntry entry;

		public ZipThumbnail(ZipArchiveEntry entry) : base(entry.FullName)
		{
			this.entry = entry;
			this.state = ThumbnailState.Scheduled;
		}

		public override void DelayedLoad()
		{
			int size = Settings.Instance.Basics.ThumbnailSize;
			Image image = null;
			MemoryStream buffer = null;
			try
			{
				IRenderable r;
				using (Stream stream = this.entry.Open())
				{
					// Sized from the entry's uncompressed length. The loop stops early if the
					// stream ends, which leaves any unread tail as zeros.
					byte[] bytes = new byte[this.entry.Length];
					buffer = new MemoryStream(bytes);
					int read = 0;
					while (read < bytes.Length)
					{
						int count = stream.Read(bytes, read, bytes.Length - read);
						if (count <= 0)
							break;
						read += count;
					}
				}
				r = FormatSelector.OpenFile(buffer, this.Filename);

				// The preview is always a square of ThumbnailSize pixels, on an opaque background
				// (32 bits, as RealtimeThumbnail, which says why).
				image = new Bitmap(size, size, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(image))
					using (Brush b = new SolidBrush(Settings.Instance.Basics.ThumbnailBackColor))
						r.Render(g, size, b, Settings.Instance.Basics.ThumbnailForeColor);

				this.Image = image;
			}
			catch
			{
				// If reading, opening or rendering throws, the partial bitmap is dropped and the
				// preview is marked Broken.
				image?.Dispose();
				this.state = ThumbnailState.Broken;
			}
			finally
			{
				buffer?.Dispose();
			}
		}
	}
}
