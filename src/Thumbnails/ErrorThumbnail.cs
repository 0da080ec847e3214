/*
 * Preview that is Broken from construction, so Draw shows the error image.
 */
using BravoRa.Tagging;

namespace BravoRa.Thumbnails
{
	internal class ErrorThumbnail : BaseThumbnail
	{
		public ErrorThumbnail(string filename) : base(filename)
		{
			state = ThumbnailState.Broken;
		}
	}
}
