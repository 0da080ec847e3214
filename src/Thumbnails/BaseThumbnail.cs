/*
 * Holds one file's preview image and load state and draws it into a rectangle. Subclasses either
 * set the state directly or assign Image, which draws in the storage item's stored rotation and
 * marks the preview Loaded. Draw chooses the busy, error or loaded image from the state.
 * ApplyTransform swaps that rotation for another.
 */
using System;
using System.Drawing;
using System.IO;
using BravoRa.Properties;
using BravoRa.Tagging;

namespace BravoRa.Thumbnails
{
	internal abstract class BaseThumbnail : IThumbnail
	{
		/// <summary>
		/// Shared by all instances; Draw stretches them to the target rectangle.
		/// </summary>
		public static readonly Image IMAGE_BUSY  = Resources.ThumbnailWait;
		public static readonly Image IMAGE_ERROR = Resources.ThumbnailError;

		private readonly string filename;
		private readonly string name;
		/// <summary>
		/// Null when no Storage instance existed at construction, so no stored rotation is applied.
		/// </summary>
		private readonly StorageItem item;

		private Image image;
		/// <summary>
		/// Draw paints nothing for any state other than Scheduled, Broken or Loaded.
		/// </summary>
		protected ThumbnailState state;

		protected BaseThumbnail(string filename)
		{
			this.filename = filename;
			if (Storage.Instance != null)
				this.item = Storage.Instance.FindItem(filename);
			this.name = Path.GetFileNameWithoutExtension(filename);
		}

		protected BaseThumbnail(string filename, FileHash hash, StorageItem item)
		{
			this.filename = filename;
			this.item = item;
			this.name = Path.GetFileNameWithoutExtension(filename);
		}

		public void Draw(Graphics g, Rectangle rect)
		{
			switch (state)
			{
				default:
					break;
				case ThumbnailState.Scheduled:
					g.DrawImage(IMAGE_BUSY, rect.X, rect.Y, rect.Width, rect.Height);
					break;
				case ThumbnailState.Broken:
					g.DrawImage(IMAGE_ERROR, rect.X, rect.Y, rect.Width, rect.Height);
					break;
				case ThumbnailState.Loaded:
					// A Loaded state without an image is drawn as an error, not left blank.
					if (this.image == null)
						g.DrawImage(IMAGE_ERROR, rect.X, rect.Y, rect.Width, rect.Height);
					else
						g.DrawImage(this.image, rect.X, rect.Y, rect.Width, rect.Height);
					break;
			}
		}

		public string Name => this.name;
		public string Filename => this.filename;
		public StorageItem Item => this.item;
		public ThumbnailState State => this.state;

		public Image Image
		{
			get => this.image;
			protected set
			{
				image = value;
				if (this.item != null)
					this.image.RotateFlipDrawn(this.Item.RotateFlipType);
				this.state = ThumbnailState.Loaded;
			}
		}

		public void ApplyTransform(RotateFlipType transform)
		{
			if (this.image == null)
				return;
			// The setter already drew the item's rotation in, so it is reversed before the new
			// transform is applied.
			if (this.item != null)
				this.image.RotateFlipDrawn(TransformHelper.Reverse(this.item.RotateFlipType));
			this.image.RotateFlipDrawn(transform);
		}

		public virtual void DelayedLoad()
		{ }
	}
}
