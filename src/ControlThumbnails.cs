/*
 * Shows a scrollable grid of thumbnails, loads their images on a background task, and lets the
 * user check items in a selection mode; it also has extension helpers that combine and describe
 * image orientations. SetThumbnails builds one wrapper per thumbnail, lays the wrappers out in
 * UpdateGrid and passes the ones still Scheduled to RunDelayedLoad. The loader thread calls
 * DelayedLoad and posts each finished wrapper back through the captured SynchronizationContext, so
 * OnThumbnailLoaded repaints on the UI thread. Mouse and key handlers find the wrapper under a
 * client point, then change check state or raise ThumbnailClicked, and OnPaint draws only the
 * cells inside the client area. When the list is empty and ads are on, UpdateAds places a centered
 * text, image and link block, and OnPaint draws that block instead of the grid.
 */
namespace BravoRa
{
    using BravoRa.Formats;
    using BravoRa.Tagging;
    using BravoRa.Thumbnails;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// Owner-drawn grid control. The thumbnails list sets the display order and the layout index,
    /// and thumbnailsCache finds the same wrappers by their current IThumbnail.
    /// </summary>
    internal class ThumbnailList : ScrollableControl
    {
        #region Inner
        /// <summary>
        /// Holds the layout position and check state of one thumbnail. The wrapper object stays the
        /// same when UpdateThumbnail swaps the thumbnail it shows.
        /// </summary>
        private class ThumbnailWrapper
        {
            /// <summary>
            /// Set once in the constructor; SetThumbnails passes a square of
            /// Settings.Instance.Basics.ThumbnailSize. HitTest and the visibility tests use this
            /// size, while the grid spacing and drawing use the control's ThumbnailSize.
            /// </summary>
            public System.Drawing.Size Size { get; private set; }

            public Thumbnails.IThumbnail Thumbnail { get; private set; }

            /// <summary>
            /// Column and row index in the grid, set by UpdateGrid.
            /// </summary>
            public int GridX { get; set; }
            public int GridY { get; set; }
            /// <summary>
            /// Top-left corner in unscrolled content coordinates; callers add AutoScrollPosition to
            /// get client coordinates.
            /// </summary>
            public int RealX { get; set; }
            public int RealY { get; set; }

            public bool IsChecked { get; set; }

            public Image Overlay { get; }

            public ThumbnailWrapper(Thumbnails.IThumbnail thumbnail, System.Drawing.Size size, Image overlay)
            {
                this.Thumbnail = thumbnail;
                this.Size = size;
                this.Overlay = overlay;
            }

            public void UpdateThumbnail(Thumbnails.IThumbnail thumbnail)
            {
                this.Thumbnail = thumbnail;
            }

            /// <summary>
            /// Expects content coordinates and includes the edges. For example, with RealX 4 and
            /// width 96, any x from 4 to 100 hits.
            /// </summary>
            public bool HitTest(int x, int y)
            {
                if (x < this.RealX) return false;
                if (y < this.RealY) return false;
                if (x > this.RealX + this.Size.Width) return false;
                if (y > this.RealY + this.Size.Height) return false;
                return true;
            }
        }
        #endregion

        /// <summary>
        /// Keys into the control's Events list, which stores the handlers of the two custom events.
        /// </summary>
        private static readonly object OnThumbnailClick = new object();
        private static readonly object OnAdsLinkClick = new object();

        private string noneText;
        private System.Drawing.Color noneTextColor = Color.Gray;
        private System.Drawing.Size thumbnailSize = new System.Drawing.Size(96, 96);
        private Padding thumbnailPadding = new Padding(4);
        private Point checkboxOffset = new Point(2, 2);
        private Color outlineColor = Color.DodgerBlue;
        private Color focusColor = Color.LightBlue;

        private List<ThumbnailWrapper> thumbnails = new List<ThumbnailWrapper>();
        /// <summary>
        /// Keyed by the IThumbnail instance the wrapper shows now; UpdateThumbnails swaps the key
        /// when it replaces that instance.
        /// </summary>
        private Dictionary<IThumbnail, ThumbnailWrapper> thumbnailsCache = new Dictionary<IThumbnail, ThumbnailWrapper>();
        private bool showAds = false;
        private System.Drawing.Image adsImage;
        private string adsUrl;
        private string adsText;
        private LinkLabel adsHyperlink;
        private Point noneTextPos;
        private Point adTextPos;
        private Point adImgPos;
        private int adMargin = 16;

        private ToolTip toolTip;
        private ThumbnailWrapper lastHoveredThumb;
        private ThumbnailWrapper focusedThumb;
        private bool isSelectionMode = false;

        /// <summary>
        /// Captured from the thread that constructs the control; DelayedLoader posts to it from the
        /// thread pool.
        /// </summary>
        private readonly SynchronizationContext context;
        /// <summary>
        /// Owns the token of the loader task that is running now; each new RunDelayedLoad call, or
        /// SetThumbnails with null, cancels it and disposes it.
        /// </summary>
        private CancellationTokenSource cts;

        public ThumbnailList()
        {
            // DoubleBuffer with AllPaintingInWmPaint paints off-screen in one pass, and
            // ResizeRedraw repaints the whole control on each resize because the column count can
            // change.
            this.SetStyle(
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer |
                ControlStyles.ResizeRedraw |
                ControlStyles.Selectable |
                ControlStyles.StandardClick |
                ControlStyles.UserMouse |
                ControlStyles.UserPaint,
                true);
            // Not Opaque, so the background is filled with BackColor before OnPaint draws the
            // cells.
            this.SetStyle(ControlStyles.ContainerControl | ControlStyles.Opaque, false);

            // Child link shown under the ad image only while the list is empty and ShowAds is set;
            // UpdateAds positions it.
            adsHyperlink = new LinkLabel();
            adsHyperlink.LinkClicked += AdsHyperlink_LinkClicked;
            adsHyperlink.Visible = false;
            adsHyperlink.AutoSize = true;
            Controls.Add(adsHyperlink);

            this.BackColor = System.Drawing.SystemColors.Window;
            toolTip = new ToolTip();
            toolTip.InitialDelay = 500;
            toolTip.AutoPopDelay = 10000;
            // Must run on the UI thread, because loaded thumbnails are posted back to this
            // context.
            context = SynchronizationContext.Current;
        }

        /// <summary>
        /// Forwards the link click to the AdHyperlinkClicked handlers, passing the LinkLabel
        /// arguments as plain EventArgs.
        /// </summary>
        private void AdsHyperlink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var handler = Events[OnAdsLinkClick] as EventHandler;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Replaces the whole list. Old wrappers, check state and the focus are dropped, and the
        /// scroll position returns to the top.
        /// </summary>
        public void SetThumbnails(IEnumerable<IThumbnail> thumbs, string noneText)
        {
            thumbnails.Clear();
            thumbnailsCache.Clear();
            // The focused wrapper belonged to the replaced list.
            focusedThumb = null;
            this.noneText = noneText;

            // A null sequence only cancels the loader; it returns before the grid, the ad link and
            // the repaint are updated.
            if (thumbs == null)
            {
                if (cts != null)
                {
                    cts.Cancel();
                    cts.Dispose();
                    cts = null;
                }
                return;
            }

            List<ThumbnailWrapper> thumbsToLoad = new List<ThumbnailWrapper>();

            foreach (var thumb in thumbs)
            {
                // Each wrapper gets a square size from the settings and an overlay image chosen
                // from the file name.
                ThumbnailWrapper wrapper = new ThumbnailWrapper(thumb, new Size(Settings.Instance.Basics.ThumbnailSize, Settings.Instance.Basics.ThumbnailSize), FormatSelector.GetFormatOverlay(thumb.Filename));
                thumbnails.Add(wrapper);
                // Dictionary.Add throws ArgumentException if the sequence holds the same
                // IThumbnail twice; the wrappers added before that point stay in the list.
                thumbnailsCache.Add(thumb, wrapper);
                if (thumb.State == ThumbnailState.Scheduled)
                {
                    thumbsToLoad.Add(wrapper);
                }
            }

            if (thumbnails.Count == 0 && showAds)
            {
                adsHyperlink.Visible = true;
                UpdateAds();
            }
            else
            {
                adsHyperlink.Visible = false;
            }

            UpdateGrid();
            // Set after UpdateGrid has set AutoScrollMinSize for the new row count.
            AutoScrollPosition = new Point(0, 0);
            this.Invalidate();

            // Called even with an empty list, so the previous loader is cancelled; the new task
            // then has nothing to do.
            RunDelayedLoad(thumbsToLoad);
        }

        /// <summary>
        /// Sources that are not in the cache are skipped. After the call the cache is keyed by the
        /// new instances, so a later update must pass those and not the old ones.
        /// </summary>
        public void UpdateThumbnails(IEnumerable<IThumbnail> sources, Func<IThumbnail, IThumbnail> updateFunc)
        {
            List<ThumbnailWrapper> thumbsToLoad = new List<ThumbnailWrapper>();
            foreach (var source in sources)
            {
                if (thumbnailsCache.TryGetValue(source, out var wrapper))
                {
                    IThumbnail newThum = updateFunc(source);
                    wrapper.UpdateThumbnail(newThum);
                    thumbnailsCache.Remove(source);
                    // Add throws if updateFunc returns an instance that is already a key of
                    // another wrapper; returning the same instance works because it is removed
                    // first.
                    thumbnailsCache.Add(newThum, wrapper);
                    if (newThum.State == ThumbnailState.Scheduled)
                    {
                        thumbsToLoad.Add(wrapper);
                    }
                }
            }
            // RunDelayedLoad cancels the loader of this list, so the thumbnails still waiting in it
            // go to the new one too.
            thumbsToLoad.AddRange(thumbnails.Where(t => t.Thumbnail.State == ThumbnailState.Scheduled).Except(thumbsToLoad).ToList());
            this.Invalidate();
            RunDelayedLoad(thumbsToLoad);
        }

        public IEnumerable<IThumbnail> SelectedThumbnails()
        {
            // Lazy: the check state is read when the caller enumerates, not when this method
            // returns.
            return thumbnails.Where(t => t.IsChecked).Select(t => t.Thumbnail);
        }

        public System.Drawing.Color NoneTextColor { get => this.noneTextColor; set => this.noneTextColor = value; }
        [System.ComponentModel.DefaultValue(typeof(System.Drawing.Size), "96, 96")]
        public System.Drawing.Size ThumbnailSize { get => this.thumbnailSize; set => this.thumbnailSize = value; }
        [System.ComponentModel.DefaultValue(typeof(Padding), "4, 4, 4, 4")]
        public Padding ThumbnailPadding { get => this.thumbnailPadding; set => this.thumbnailPadding = value; }
        public System.Drawing.Color OutlineColor { get => this.outlineColor; set => this.outlineColor = value; }
        public System.Drawing.Color FocusColor { get => this.focusColor; set => this.focusColor = value; }
        [System.ComponentModel.DefaultValue(typeof(Point), "2, 2")]
        public System.Drawing.Point CheckboxOffset { get => this.checkboxOffset; set => this.checkboxOffset = value; }

        [System.ComponentModel.Browsable(false)]
        public bool IsEmpty => thumbnails.Count == 0;

        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.ReadOnly(true)]
        public bool IsSelectionMode
        {
            get
            {
                return isSelectionMode;
            }
            // Any assignment, even of the current value, unchecks every item and moves the focus
            // to the first one.
            set
            {
                isSelectionMode = value;
                foreach (var thumbnail in thumbnails)
                {
                    thumbnail.IsChecked = false;
                }

                if (thumbnails.Count > 0)
                {
                    focusedThumb = thumbnails[0];
                }
                else
                {
                    focusedThumb = null;
                }
                this.Invalidate();
            }
        }

        [System.ComponentModel.DefaultValue(500)]
        public int TooltipInitialDelay { get => toolTip.InitialDelay; set => toolTip.InitialDelay = value; }

        [System.ComponentModel.DefaultValue(10000)]
        public int TooltipHideDelay { get => toolTip.AutoPopDelay; set => toolTip.AutoPopDelay = value; }

        [System.ComponentModel.DefaultValue(false)]
        public bool ShowAds { get => this.showAds; set => this.showAds = value; }
        public Image AdsImage { get => this.adsImage; set => this.adsImage = value; }
        /// <summary>
        /// The URL is also the link's visible text.
        /// </summary>
        public string AdsUrl { get => this.adsUrl; set { this.adsUrl = value; this.adsHyperlink.Text = value; } }
        public string AdsText { get => this.adsText; set => this.adsText = value; }
        [System.ComponentModel.DefaultValue(16)]
        public int AdMargin { get => this.adMargin; set => this.adMargin = value; }

        public event EventHandler<ThumbnailClickedEvertArgs> ThumbnailClicked
        {
            add { Events.AddHandler(OnThumbnailClick, value); }
            remove { Events.RemoveHandler(OnThumbnailClick, value); }
        }
        public event EventHandler AdHyperlinkClicked
        {
            add { Events.AddHandler(OnAdsLinkClick, value); }
            remove { Events.RemoveHandler(OnAdsLinkClick, value); }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.Style |= 0x00800000; // WS_BORDER
                return cp;
            }
        }
        /// <summary>
        /// The tooltip is disposed whatever the value of disposing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            toolTip.Dispose();
            base.Dispose(disposing);
        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The grid runs first so the column count and scroll size match the new width before
            // repainting.
            UpdateGrid();
            UpdateAds();
        }

        /// <summary>
        /// Stacks the empty-text, ad text, ad image and link vertically and centers the block. It
        /// needs adsImage and the window handle; Graphics.FromHwnd creates the handle if it does
        /// not exist yet.
        /// </summary>
        private void UpdateAds()
        {
            if (!showAds)
            {
                return;
            }

            using (Graphics g = Graphics.FromHwnd(this.Handle))
            {
                Size noneTextSize = TextRenderer.MeasureText(g, noneText, this.Font, this.ClientSize);
                Size adTextSize = TextRenderer.MeasureText(g, adsText, this.Font);
                // For example, a 15-pixel empty text, 16 margin, 15-pixel ad text, 100-pixel image
                // and 17-pixel link give a 163-pixel block; in a 400-pixel client it starts at
                // (400-163)/2 = 118.
                int adsBlockHeight = noneTextSize.Height + adMargin + adTextSize.Height + adsImage.Height + adsHyperlink.Height;
                int currPos = this.ClientRectangle.Y + (this.ClientRectangle.Height - adsBlockHeight) / 2;

                // Continuing the example, the empty text sits at y 118, the ad text at 149, the
                // image at 164 and the link at 264. The texts start at the left edge because
                // OnPaint centers them across the client width.
                noneTextPos = new Point(this.ClientRectangle.X, currPos);
                currPos += noneTextSize.Height + adMargin;
                adTextPos = new Point(this.ClientRectangle.X, currPos);
                currPos += adTextSize.Height;
                adImgPos = new Point((this.ClientRectangle.Width - adsImage.Width) / 2, currPos);
                currPos += adsImage.Height;
                adsHyperlink.Location = new Point((this.ClientRectangle.Width - adsHyperlink.Width) / 2, currPos);
            }
        }

        /// <summary>
        /// One row is the image height, the vertical padding and one caption line; 96 + 8 + 13 =
        /// 117 with a 13-pixel font.
        /// </summary>
        private int GridLineHeight => thumbnailSize.Height + thumbnailPadding.Vertical + this.FontHeight;

        /// <summary>
        /// AutoScrollPosition is zero or negative, so subtracting it turns a client point into
        /// content coordinates. The scan returns the first wrapper that hits, or null.
        /// </summary>
        private ThumbnailWrapper FindThumbnail(int x, int y)
        {
            for (int i = 0; i < thumbnails.Count; ++i)
            {
                if (thumbnails[i].HitTest(x - this.AutoScrollPosition.X, y - this.AutoScrollPosition.Y))
                {
                    return thumbnails[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Linear search comparing each wrapper's Item with ==; returns the thumbnail it shows now,
        /// or null when none matches.
        /// </summary>
        public IThumbnail FindThumbnail(StorageItem item)
        {
            foreach(var thumb in thumbnails)
            {
                if (thumb.Thumbnail.Item == item)
                {
                    return thumb.Thumbnail;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives every wrapper a cell in row-major order and sizes the scroll area to fit. A zero
        /// width, for example while minimized, leaves the old layout.
        /// </summary>
        private void UpdateGrid()
        {
            if (this.ClientSize.Width == 0)
            {
                return;
            }

            // At least one column, even when the control is narrower than a cell. For example,
            // width 420 with cells of 96 + 8 = 104 gives 4 columns.
            int gridNrX = Math.Max(1, ClientSize.Width / (thumbnailSize.Width + thumbnailPadding.Horizontal));
            int gridLineHeight = GridLineHeight;
            for (int i = 0; i < thumbnails.Count; ++i)
            {
                thumbnails[i].GridX = i % gridNrX;
                thumbnails[i].GridY = i / gridNrX;

                // With 4 columns the item at index 5 gets GridX 1 and GridY 1, so RealX = 104 + 4
                // = 108 and RealY = 117 + 4 = 121.
                thumbnails[i].RealX = thumbnails[i].GridX * (thumbnailSize.Width + thumbnailPadding.Horizontal) + thumbnailPadding.Left;
                thumbnails[i].RealY = thumbnails[i].GridY * gridLineHeight + thumbnailPadding.Top;
            }

            if (thumbnails.Count > 0)
            {
                // Only the height is set, from the last row; for example, 10 items in 4 columns
                // end at GridY 2, giving 3 × 117 = 351.
                AutoScrollMinSize = new Size(AutoScrollMinSize.Width, (thumbnails[thumbnails.Count - 1].GridY + 1) * gridLineHeight);
            }
            else
            {
                AutoScrollMinSize = new Size(0, 0);
            }
            
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            var thum = FindThumbnail(e.X, e.Y);
            if (thum == null)
            {
                return;
            }
            EventHandler<ThumbnailClickedEvertArgs> thumbnailClicked;
            // Only a left click in selection mode changes checks; any other button, or any click
            // outside selection mode, goes to ThumbnailClicked.
            if (e.Button == MouseButtons.Left && isSelectionMode)
            {
                // Shift-click checks the whole range between the focused item and the clicked one,
                // in either direction, without unchecking others and without moving the focus.
                // focusedThumb is set only from the current list or to null, so IndexOf finds it.
                if ((Control.ModifierKeys & Keys.Shift) != 0 && focusedThumb != null)
                {
                    int i = thumbnails.IndexOf(focusedThumb);
                    int j = thumbnails.IndexOf(thum);
                    if (i > j)
                    {
                        int t = i;
                        i = j;
                        j = t;
                    }
                    for (int k = i; k <= j; ++k)
                    {
                        thumbnails[k].IsChecked = true;
                    }
                }
                else
                {
                    thum.IsChecked = !thum.IsChecked;
                    focusedThumb = thum;
                }
                this.Invalidate();
            }
            else if ((thumbnailClicked = this.Events[OnThumbnailClick] as EventHandler<ThumbnailClickedEvertArgs>) != null)
            {
                thumbnailClicked(this, new ThumbnailClickedEvertArgs(thum.Thumbnail, e.Button, e.Location));
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            var thum = FindThumbnail(e.X, e.Y);
            // Off any cell the tooltip is cleared with an empty string and the hover is reset.
            if (thum == null)
            {
                toolTip.SetToolTip(this, "");
                lastHoveredThumb = null;
                if (isSelectionMode)
                {
                    this.Invalidate();
                }
                return;
            }
            
            // The tooltip text is rebuilt only when the pointer enters another cell, not on every
            // move.
            if (lastHoveredThumb != thum)
            {
                string str = thum.Thumbnail.Name + "\nLocation: " + thum.Thumbnail.Filename;
                var item = thum.Thumbnail.Item;
                if (item != null)
                {
                    if (item.Keywords.Count > 0)
                    {
                        str += "\nKeywords: " + item.KeywordsString;
                    }
                    if (!string.IsNullOrWhiteSpace(item.Notes))
                    {
                        str += "\nNotes:\n" + item.Notes;
                    }
                }
                toolTip.SetToolTip(this, str);
                lastHoveredThumb = thum;
                // Repaints so GetCheckboxState can show the hot checkbox state of the new hovered
                // cell.
                if (isSelectionMode)
                {
                    this.Invalidate();
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (isSelectionMode)
            {
                if (e.KeyCode == Keys.A && (e.Modifiers & Keys.Control) != 0)
                {
                    foreach (var thumbnail in thumbnails)
                    {
                        thumbnail.IsChecked = true;
                    }
                    this.Invalidate();
                }

                if (e.KeyCode == Keys.N && (e.Modifiers & Keys.Control) != 0)
                {
                    foreach (var thumbnail in thumbnails)
                    {
                        thumbnail.IsChecked = false;
                    }
                    this.Invalidate();
                }

                if (e.KeyCode == Keys.I && (e.Modifiers & Keys.Control) != 0)
                {
                    foreach (var thumbnail in thumbnails)
                    {
                        thumbnail.IsChecked = !thumbnail.IsChecked;
                    }
                    this.Invalidate();
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (thumbnails.Count == 0)
            {
                // The ad layout uses the positions last computed by UpdateAds; the ad text is
                // drawn in the same color as the empty text.
                if (showAds)
                {
                    TextRenderer.DrawText(e.Graphics, noneText, this.Font, new Rectangle(noneTextPos, this.ClientSize), noneTextColor, TextFormatFlags.HorizontalCenter);
                    TextRenderer.DrawText(e.Graphics, adsText, this.Font, new Rectangle(adTextPos, this.ClientSize), noneTextColor, TextFormatFlags.HorizontalCenter);
                    e.Graphics.DrawImage(adsImage, new Rectangle(adImgPos, adsImage.Size));
                }
                else
                {
                    TextRenderer.DrawText(e.Graphics, noneText, this.Font, ClientRectangle, noneTextColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                return;
            }

            int fontHeight = this.FontHeight;
            for (int i = 0; i < thumbnails.Count; ++i)
            {
                var thumbnail = thumbnails[i];
                int x = thumbnail.RealX + AutoScrollPosition.X;
                int y = thumbnail.RealY + AutoScrollPosition.Y;
                // Culls cells outside the client area; the test uses the wrapper's Size, which
                // does not include the caption row.
                if (y <= this.ClientSize.Height && y + thumbnail.Size.Height >= 0)
                {
                    thumbnail.Thumbnail.Draw(e.Graphics, new Rectangle(x, y, thumbnailSize.Width, thumbnailSize.Height));

                    Color currentOutLine = outlineColor;
                    if (isSelectionMode && thumbnail == focusedThumb)
                    {
                        currentOutLine = focusColor;
                    }
                    using (Pen p = new Pen(currentOutLine))
                    {
                        // The outline covers the image and the caption line below it; the focus
                        // color is used only in selection mode.
                        e.Graphics.DrawRectangle(p, x, y, thumbnailSize.Width, thumbnailSize.Height + fontHeight);
                    }
                    if (isSelectionMode)
                    {
                         System.Windows.Forms.CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(x + checkboxOffset.X, y + checkboxOffset.Y), GetCheckboxState(thumbnail));
                    }

                    if (Settings.Instance.ShowFormatOverlays)
                    {
                        // A 16×16 format overlay sits in the bottom-right corner of the image
                        // area.
                        e.Graphics.DrawImage(thumbnail.Overlay, x + thumbnailSize.Width - 16, y + thumbnailSize.Height - 16, 16, 16);
                    }
                    // The caption fills one font line under the image and is cut with an ellipsis
                    // when it is wider than the cell.
                    TextRenderer.DrawText(e.Graphics, thumbnail.Thumbnail.Name, this.Font, new Rectangle(x, y + thumbnailSize.Height, thumbnailSize.Width, fontHeight), this.ForeColor, this.BackColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                }
            }
        }

        /// <summary>
        /// Picks the hot variant for the hovered cell and the normal one for the rest, each checked
        /// or unchecked.
        /// </summary>
        private System.Windows.Forms.VisualStyles.CheckBoxState GetCheckboxState(ThumbnailWrapper wrapper)
        {
            if (wrapper == lastHoveredThumb)
            {
                if (!wrapper.IsChecked)
                {
                    return System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedHot;
                }
                else
                {
                    return System.Windows.Forms.VisualStyles.CheckBoxState.CheckedHot;
                }
            }
            else
            {
                if (!wrapper.IsChecked)
                {
                    return System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal;
                }
                else
                {
                    return System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal;
                }
            }
        }

        /// <summary>
        /// Only one loader runs for the control at a time: the previous one is cancelled before a
        /// new token source starts the next.
        /// </summary>
        private void RunDelayedLoad(List<ThumbnailWrapper> thumbs)
        {
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                cts = null;
            }
            cts = new CancellationTokenSource();
            // The token is taken now: a later call replaces and disposes cts before the task may
            // start.
            CancellationToken token = cts.Token;

            // The task is not awaited; its work is reported only through the posts to the UI
            // context.
            _ = Task.Run(() => { DelayedLoader(thumbs, token); });
        }

        /// <summary>
        /// Runs on the thread pool and loads in passes. Each pass calls DelayedLoad on every
        /// wrapper that is still pending, then it waits 250 ms and starts the next pass. A
        /// thumbnail that stays Scheduled keeps the loop going until cancellation.
        /// </summary>
        private void DelayedLoader(List<ThumbnailWrapper> thumbs, CancellationToken token)
        {
            while (thumbs.Count > 0)
            {
                for (int i = 0; i < thumbs.Count; )
                {
                    // Checked before each item, so a replaced list stops after the item being
                    // loaded now.
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    var wrapper = thumbs[i];
                    wrapper.Thumbnail.DelayedLoad();
                    // The index moves on only when the item stays pending, because RemoveAt shifts
                    // the next item into slot i. For example, if the first two of three finish,
                    // the pass removes both and the next pass retries only the third.
                    if (wrapper.Thumbnail.State == ThumbnailState.Scheduled)
                    {
                        i++;
                    }
                    else
                    {
                        thumbs.RemoveAt(i);
                        // Repainting must happen on the UI thread, so the finished wrapper is
                        // posted to the captured context.
                        context.Post(OnThumbnailLoaded, wrapper);
                    }
                }
                System.Threading.Thread.Sleep(250);

                if (token.IsCancellationRequested)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread; it repaints only if the wrapper's cell is inside the client area,
        /// using the same test as OnPaint.
        /// </summary>
        private void OnThumbnailLoaded(object obj)
        {
            ThumbnailWrapper item = (ThumbnailWrapper)obj;
            int y = item.RealY + this.AutoScrollPosition.Y;
            if (y > this.ClientSize.Height || y + item.Size.Height < 0)
            {
                return;
            }
            this.Invalidate();
        }
    }

    /// <summary>
    /// Extension methods over RotateFlipType that look up tables indexed by the enum's numeric
    /// values 0 to 7.
    /// </summary>
    internal static class TransformHelper
    {
        /// <summary>
        /// Rows are indexed by the current orientation and columns by the ThumbnailTransform value,
        /// so a transform value above 3 throws IndexOutOfRangeException. Row 0 lists the same four
        /// values that ToRotateFlipType returns for FlipVertically, FlipHorizontally, RotateCW and
        /// RotateCCW, in that order.
        /// </summary>
        private static readonly RotateFlipType[,] TRANSFORM_MATRIX = new RotateFlipType[,]
        {
            { RotateFlipType.Rotate180FlipX, RotateFlipType.RotateNoneFlipX, RotateFlipType.Rotate90FlipNone,  RotateFlipType.Rotate270FlipNone },
            { RotateFlipType.Rotate270FlipX, RotateFlipType.Rotate90FlipX,  RotateFlipType.Rotate180FlipNone, RotateFlipType.RotateNoneFlipNone },
            { RotateFlipType.RotateNoneFlipX,  RotateFlipType.Rotate180FlipX, RotateFlipType.Rotate270FlipNone, RotateFlipType.Rotate90FlipNone },
            { RotateFlipType.Rotate90FlipX,    RotateFlipType.Rotate270FlipX, RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate180FlipNone },
            { RotateFlipType.Rotate180FlipNone, RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate270FlipX, RotateFlipType.Rotate90FlipX },
            { RotateFlipType.Rotate270FlipNone, RotateFlipType.Rotate90FlipNone, RotateFlipType.RotateNoneFlipX, RotateFlipType.Rotate180FlipX },
            { RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate90FlipX, RotateFlipType.Rotate270FlipX },
            { RotateFlipType.Rotate90FlipNone, RotateFlipType.Rotate270FlipNone, RotateFlipType.Rotate180FlipX,  RotateFlipType.RotateNoneFlipX }
        };
        /// <summary>
        /// Inverse of each orientation: pure rotations swap 90 and 270, and each flipped value is
        /// its own inverse, as every reflection is.
        /// </summary>
        private static readonly RotateFlipType[] REVERSE = new RotateFlipType[]
        {
            RotateFlipType.RotateNoneFlipNone, RotateFlipType.Rotate270FlipNone,
            RotateFlipType.Rotate180FlipNone, RotateFlipType.Rotate90FlipNone,
            RotateFlipType.RotateNoneFlipX, RotateFlipType.Rotate90FlipX,
            RotateFlipType.Rotate180FlipX, RotateFlipType.Rotate270FlipX
        };
        /// <summary>
        /// Each label names both RotateFlipType members that share that numeric value; for example,
        /// index 2 is both Rotate180FlipNone and RotateNoneFlipXY.
        /// </summary>
        private static readonly string[] HUMAN = new string[]
        {
            "0N / 180XY", "90N / 270XY",
            "180N / 0XY", "270N / 90XY",
            "0X / 180Y",  "90X / 270Y",
            "180X / 0Y",  "270X / 90Y"
        };

        public static RotateFlipType Transform(this RotateFlipType orig, ThumbnailTransform transform)
        {
            // Gives the orientation reached by applying transform after orig.
            return TRANSFORM_MATRIX[(int)orig, (int)transform];
        }

        public static RotateFlipType Reverse(this RotateFlipType orig)
        {
            return REVERSE[(int)orig];
        }

        public static RotateFlipType ToRotateFlipType(this ThumbnailTransform transform)
        {
            switch (transform)
            {
                case ThumbnailTransform.FlipVertically: return RotateFlipType.Rotate180FlipX;
                case ThumbnailTransform.FlipHorizontally: return RotateFlipType.RotateNoneFlipX;
                case ThumbnailTransform.RotateCW: return RotateFlipType.Rotate90FlipNone;
                case ThumbnailTransform.RotateCCW: return RotateFlipType.Rotate270FlipNone;
                default: return RotateFlipType.RotateNoneFlipNone;
            }
        }

        public static string ToHumanString(this RotateFlipType orig)
        {
            return HUMAN[(int)orig];
        }

        /// <summary>
        /// RotateFlip that also flips a bitmap that has been drawn on or drawn: libgdiplus (Mono)
        /// keeps a drawing surface for it and ignores a pure flip, which changes only the pixels
        /// behind that surface. Selecting the frame again writes the surface back and drops it.
        /// </summary>
        public static void RotateFlipDrawn(this Image image, RotateFlipType type)
        {
            // For an image with several pages, selecting page 0 also makes the first page the one
            // that RotateFlip changes.
            image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Page, 0);
            image.RotateFlip(type);
        }
    }
}
