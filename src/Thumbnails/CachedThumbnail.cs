using System.Drawing;
using System.IO;
using BravoRa.Tagging;

namespace BravoRa.Thumbnails
{
	internal class CachedThumbnail : BaseThumbnail
	{
		public CachedThumbnail(string filename, string imageFilename) : base(filename)
		{
			// Loads while constructing. Setting Image applies the stored rotation and marks the
			// preview Loaded. An image read from a stream needs the stream for as long as it lives,
			// so a copy that does not is kept, and the file is closed.
			using (FileStream fs = new FileStream(ShellHelpers.ToUnc(imageFilename), FileMode.Open))
			using (Image loaded = Image.FromStream(fs))
				this.Image = new Bitmap(loaded);
		}
	}
}
