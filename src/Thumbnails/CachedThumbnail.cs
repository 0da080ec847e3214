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
			// preview Loaded.
			using (FileStream fs = new FileStream(ShellHelpers.ToUnc(imageFilename), FileMode.Open))
				this.Image = Image.FromStream(fs);
		}
	}
}
