using System.Drawing;
using BravoRa.Tagging;

namespace BravoRa.Thumbnails
{
	/// <summary>
	/// The default state draws nothing.
	/// </summary>
	internal enum ThumbnailState
	{
		None,
		Scheduled,
		Loaded,
		Broken
	}

	/// <summary>
	/// One design's picture in a thumbnail list. A Scheduled thumbnail is loaded by DelayedLoad,
	/// off the UI thread.
	/// </summary>
	internal interface IThumbnail
	{
		string Name { get; }
		string Filename { get; }
		StorageItem Item { get; }
		ThumbnailState State { get; }

		void Draw(Graphics g, Rectangle rect);
		void DelayedLoad();
		void ApplyTransform(RotateFlipType transform);
	}
}
