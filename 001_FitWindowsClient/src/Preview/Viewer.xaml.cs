/*
 * Shows one preview page as a bitmap in a WinForms PictureBox hosted inside WPF, with zoom, scroll
 * bars, hand-drag panning and Ctrl+wheel zoom. The shared state is rate (the zoom factor, -1 until
 * a first zoom), imageWidth/imageHeight (page size times rate) and viewWidth/viewHeight (host
 * size). The zoom paths recompute the image size, call SetScrollBar and repaint; pictureBox_Paint
 * then draws the bitmap shifted by the scroll values and raises ViewRectChanged. Setting
 * CurrentPageData only stores the page; the bitmap is fetched in SetCurrentImageData, which is
 * reached through the SmoothingMode setter or Move with isReset.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Properties;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// Viewer.xamlの相互作用ロジック
    /// </summary>
    public partial class Viewer : System.Windows.Controls.UserControl, IDisposable
    {
        #region ローカル変数

        /// <summary>
        /// Set at the end of Dispose so that a second call does nothing.
        /// </summary>
        private bool disposed = false;
        private ZoomMode initializeZoomMode;
        private readonly System.Windows.Forms.Cursor cursor_OpenHand;
        private readonly System.Windows.Forms.Cursor cursor_ClosedHand;
        private double viewWidth;
        private double viewHeight;
        private double imageWidth;
        private double imageHeight;
        /// <summary>
        /// Margin in pixels kept around the page on each side; also the depth of the top and left
        /// shadow strips drawn in Paint.
        /// </summary>
        private const int offset = 5;
        /// <summary>
        /// ZoomToRate ignores any request outside minRate..maxRate instead of clamping it, while
        /// ZoomIn, ZoomOut and ZoomToViewSize clamp first.
        /// </summary>
        private const double minRate = 0.1;
        private const double maxRate = 4.0;
        /// <summary>
        /// Steps are additive: from 1.0, one ZoomIn gives 1.25 and one ZoomOut gives 0.75.
        /// </summary>
        private const double zoomIncrement = 0.25;
        /// <summary>
        /// True only between a left-button MouseDown that started a drag and the matching MouseUp.
        /// </summary>
        private bool dragStart;
        private System.Windows.Point dragStartPosition;
        /// <summary>
        /// -1.0 marks that no zoom has been applied yet; SetCurrentImageData and InitializeViewSize
        /// test for it to choose the starting zoom.
        /// </summary>
        private double rate = -1.0;
        /// <summary>
        /// Bitmap for the current page; owned here and disposed before each replacement.
        /// </summary>
        private System.Drawing.Image currentImageData;
        private SmoothingMode _SmoothingMode = SmoothingMode.None;
        private PreviewImage previewImage;

        #endregion

        #region プロパティ

        /// <summary>
        /// Assigning a page neither reloads the bitmap nor repaints; the new page appears after
        /// Move with isReset true or a SmoothingMode change.
        /// </summary>
        internal PreviewImage CurrentPageData
        {
            get
            {
                return this.previewImage;
            }
            set
            {
                if (this.previewImage == value)
                {
                    return;
                }
                this.previewImage = value;
            }
        }

        public ZoomMode InitializeZoomMode
        {
            get
            {
                return this.initializeZoomMode;
            }
            set
            {
                this.initializeZoomMode = value;
            }
        }

        public double HorizontalScrollBarValue
        {
            get { return this.horizontalScrollBar.Value; }
        }

        public double HorizontalScrollBarMaximum
        {
            get { return this.horizontalScrollBar.Maximum; }
        }

        public double VerticalScrollBarValue
        {
            get { return this.verticalScrollBar.Value; }
        }

        public double VerticalScrollBarMaximum
        {
            get { return this.verticalScrollBar.Maximum; }
        }

        /// <summary>
        /// -1.0 before the first zoom, otherwise the factor where 1.0 is the page's original size.
        /// </summary>
        public double Rate
        {
            get { return this.rate; }
        }

        public SmoothingMode SmoothingMode
        {
            get
            {
                return this._SmoothingMode;
            }
            set
            {
                // Setting the same value returns early, so no bitmap is fetched again.
                if (this._SmoothingMode == value)
                {
                    return;
                }
                // A change fetches a new bitmap, because GetImage is told whether smoothing is on,
                // and reapplies the current zoom.
                this._SmoothingMode = value;
                this.SetCurrentImageData();
            }
        }

        private bool _IsVisibleZoomPopup = false;
        public bool IsVisibleZoomPopup
        {
            get
            {
                return this._IsVisibleZoomPopup;
            }
            set
            {
                // Focus returns to dmyTextBox once neither popup is open; dmyTextBox carries the
                // mouse wheel handler, so wheel input reaches the viewer again.
                this._IsVisibleZoomPopup = value;
                if (!this.IsVisibleZoomPopup && !this.IsVisiblePageJumpPopup)
                {
                    this.dmyTextBox.Focus();
                }
            }
        }

        private bool _IsVisiblePageJumpPopup = false;
        public bool IsVisiblePageJumpPopup
        {
            get
            {
                return this._IsVisiblePageJumpPopup;
            }
            set
            {
                // Same focus rule as IsVisibleZoomPopup.
                this._IsVisiblePageJumpPopup = value;
                if (!this.IsVisibleZoomPopup && !this.IsVisiblePageJumpPopup)
                {
                    this.dmyTextBox.Focus();
                }
            }
        }

        #endregion

        #region デリゲート

        /// <summary>
        /// ズーム率変更を通知する際に発生します。
        /// </summary>
        public event EventHandler<RateChangedEventArgs> RateChanged;

        /// <summary>
        /// ビュー位置が変更された際に発生します。
        /// </summary>
        public event EventHandler<ViewRectChangedEventArgs> ViewRectChanged;

        #endregion

        #region コンストラクタ

        public Viewer()
        {
            this.InitializeComponent();
            // Both hand cursors are built from embedded resource bytes, are owned by this control
            // and are disposed in Dispose.
            this.cursor_OpenHand = new System.Windows.Forms.Cursor(new MemoryStream(Fit.Windows.Client.Properties.Resources.openhand));
            this.cursor_ClosedHand = new System.Windows.Forms.Cursor(new MemoryStream(Fit.Windows.Client.Properties.Resources.closedhand));
            // The open hand shows while idle; MouseDown swaps in the closed hand only when a drag
            // actually starts.
            this.pictureBox.Cursor = this.cursor_OpenHand;
            // Dispose removes these again before the hosts are torn down.
            this.pictureBox.Paint += this.pictureBox_Paint;
            this.pictureBox.MouseDown += this.pictureBox_MouseDown;
            this.pictureBox.MouseMove += this.pictureBox_MouseMove;
            this.pictureBox.MouseUp += this.pictureBox_MouseUp;
        }

        #endregion

        #region Method

        /// <summary>
        /// スクロールバーの表示状態を更新します。
        /// </summary>
        private void SetScrollBar()
        {
            this.horizontalScrollBar.ViewportSize = this.viewWidth;
            // Scroll range is the image size minus the view's inner width: image 1000 and view 800
            // give 1000 - 790 = 210. When the image fits, the result is not positive and there is
            // nothing to scroll.
            this.horizontalScrollBar.Maximum = (int)this.imageWidth - (this.viewWidth - Viewer.offset * 2);
            if (this.horizontalScrollBar.Maximum > 0)
            {
                // SmallChange is a hundredth of the range and LargeChange one full view; both keep
                // their old values when the range is not positive.
                this.horizontalScrollBar.SmallChange = this.horizontalScrollBar.Maximum / 100;
                this.horizontalScrollBar.LargeChange = this.viewWidth;
            }

            this.verticalScrollBar.ViewportSize = this.viewHeight;
            // Same calculation as the horizontal range, using heights.
            this.verticalScrollBar.Maximum = (int)this.imageHeight - (this.viewHeight - Viewer.offset * 2);
            if (this.verticalScrollBar.Maximum > 0)
            {
                this.verticalScrollBar.SmallChange = this.verticalScrollBar.Maximum / 100;
                this.verticalScrollBar.LargeChange = this.viewHeight;
            }
        }

        //--------------------------------------------------
        // 指定したズーム率で画像を更新します。
        //--------------------------------------------------
        private void SetCurrentImageData()
        {
            if (this.currentImageData != null)
            {
                // The old bitmap is released before a new one is fetched, so only one is held at a
                // time.
                this.currentImageData.Dispose();
                this.currentImageData = null;
            }

            if (this.previewImage != null)
            {
                // Passes true whenever any smoothing mode other than None is chosen; with no page,
                // currentImageData stays null.
                this.currentImageData = this.previewImage.GetImage(this.SmoothingMode != SmoothingMode.None);
            }

            // With no zoom yet, the initial zoom mode decides; otherwise the current rate is
            // applied again to the new bitmap.
            if (this.rate == -1.0)
            {
                this.InitializeViewSize();
            }
            else
            {
                this.ZoomToRate(this.rate);
            }
        }

        /// <summary>
        /// 指定したズーム率で表示を更新します。
        /// </summary>
        /// <param name="ratevalue">ズーム率。</param>
        private void ZoomToRate(double ratevalue)
        {
            // Out-of-range values are dropped without changing anything or raising RateChanged.
            if (ratevalue < Viewer.minRate || ratevalue > Viewer.maxRate)
            {
                return;
            }

            // rate is stored before the bitmap check, so a zoom chosen while no bitmap is loaded
            // is applied later by SetCurrentImageData.
            this.rate = ratevalue;
            if (this.currentImageData == null)
            {
                return;
            }

            // Original page size times the rate: 1000 x 1400 at 0.5 gives 500 x 700.
            this.imageWidth = this.CurrentPageData.OrignalImageWidth * ratevalue;
            this.imageHeight = this.CurrentPageData.OrignalImageHeight * ratevalue;

            this.SetScrollBar();

            this.pictureBox.Refresh();

            // Raised only after a bitmap exists and the view has been repainted.
            if (this.RateChanged != null)
            {
                this.RateChanged(this, new RateChangedEventArgs(this.rate));
            }

            // Focus is pulled back to dmyTextBox unless a popup is open, so wheel zooming keeps
            // working.
            if (!this.dmyTextBox.Focused && !this.IsVisibleZoomPopup && !this.IsVisiblePageJumpPopup)
            {
                this.dmyTextBox.Focus();
            }
        }

        /// <summary>
        /// 指定した位置に表示位置を変更します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public void Move(double x, double y)
        {
            // Keeps the current bitmap and only moves the view.
            this.Move(x, y, false);
        }

        /// <summary>
        /// 指定した位置に表示位置を変更します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public void Move(double x, double y, bool isReset)
        {
            if (isReset)
            {
                // Reloading first rebuilds the scroll ranges, so the positions below are applied
                // to the new ranges.
                this.SetCurrentImageData();
            }

            // NaN leaves that axis where it is; double.Equals treats NaN as equal to NaN, so this
            // test works where == would not.
            if (!x.Equals(double.NaN))
            {
                this.horizontalScrollBar.Value = x;
            }

            if (!y.Equals(double.NaN))
            {
                this.verticalScrollBar.Value = y;
            }

            this.pictureBox.Refresh();
        }

        /// <summary>
        /// ズーム率を一段階上げます。
        /// </summary>
        public void ZoomIn()
        {
            // From 3.9 the sum 4.15 is clamped to 4.0; with rate still -1.0 the sum -0.75 is below
            // minRate and ZoomToRate ignores it.
            double rateValue = this.rate + Viewer.zoomIncrement;
            if (rateValue > Viewer.maxRate)
            {
                rateValue = Viewer.maxRate;
            }

            this.ZoomToRate(rateValue);
        }

        /// <summary>
        /// ズーム率を一段階下げます。
        /// </summary>
        public void ZoomOut()
        {
            // From 0.2 the result -0.05 is clamped to 0.1; from the initial -1.0 it is clamped as
            // well, so a first ZoomOut shows 10%.
            double rateValue = this.rate - Viewer.zoomIncrement;
            if (rateValue < Viewer.minRate)
            {
                rateValue = Viewer.minRate;
            }

            this.ZoomToRate(rateValue);
        }

        /// <summary>
        /// 幅・高さの比率が同じ場合にズーム率をパーセントで指定して表示を更新します。
        /// </summary>
        /// <param name="percent">ズー間率（％）。</param>
        public void ZoomToPercent(double percent)
        {
            // 150 becomes 1.5; values outside 10 to 400 percent are ignored by ZoomToRate.
            this.ZoomToRate(percent / 100.0);
        }

        /// <summary>
        /// Fits the page, pre-scaled by widthRate and heightRate, to the view along whichever axis
        /// is tighter, clamps the result to the zoom range, and rescales the scroll positions x and
        /// y by the change of rate. CurrentPageData is dereferenced without a null check.
        /// </summary>
        public void ZoomToViewSize(double widthRate, double heightRate, double x, double y)
        {
            double imageWidth = this.CurrentPageData.OrignalImageWidth * widthRate;
            double imageHeight = this.CurrentPageData.OrignalImageHeight * heightRate;
            double oldRate = this.rate;
            double rateValue;
            // A larger width ratio means height limits: view 800 x 600, page 1000 x 1000, both
            // rates 1.0 give 790/1000 > 590/1000, so the height branch yields 0.59.
            if ((this.viewWidth - Viewer.offset * 2) / imageWidth > (this.viewHeight - Viewer.offset * 2) / imageHeight)
            {
                // An axis rate of exactly 1.0 keeps the margins; any other value fits to the full
                // view size.
                if (heightRate == 1.0)
                {
                    rateValue = (this.viewHeight - Viewer.offset * 2) / imageHeight;
                }
                else
                {
                    rateValue = this.viewHeight / imageHeight;
                }
            }
            else
            {
                if (widthRate == 1.0)
                {
                    rateValue = (this.viewWidth - Viewer.offset * 2) / imageWidth;
                }
                else
                {
                    rateValue = this.viewWidth / imageWidth;
                }
            }

            if (rateValue > Viewer.maxRate)
            {
                rateValue = Viewer.maxRate;
            }
            else if (rateValue < Viewer.minRate)
            {
                rateValue = Viewer.minRate;
            }

            // The stored size uses the original page size times the new rate, not the pre-scaled
            // size used for the choice.
            this.imageWidth = this.CurrentPageData.OrignalImageWidth * rateValue;
            this.imageHeight = this.CurrentPageData.OrignalImageHeight * rateValue;

            this.rate = rateValue;
            this.SetScrollBar();

            // Positions scale with the rate so the same page point stays at the view edge: x = 100
            // at rate 1.0 becomes 59 at 0.59. Move also repaints.
            this.Move(x / oldRate * rateValue, y / oldRate * rateValue);

            // Raised here because this path sets rate directly instead of going through
            // ZoomToRate.
            if (this.RateChanged != null)
            {
                this.RateChanged(this, new RateChangedEventArgs(this.rate));
            }
        }

        /// <summary>
        /// 等幅表示にします。
        /// </summary>
        public void ZoomToWidth()
        {
            if (this.CurrentPageData == null)
            {
                return;
            }

            // View 800 wide and page 1000 wide gives (800 - 10) / 1000 = 0.79; a result outside
            // 0.1..4.0 is ignored.
            this.ZoomToRate((this.viewWidth - Viewer.offset * 2) / this.CurrentPageData.OrignalImageWidth);
        }

        /// <summary>
        /// 等高表示にします。
        /// </summary>
        public void ZoomToHeight()
        {
            if (this.CurrentPageData == null)
            {
                return;
            }

            this.ZoomToRate((this.viewHeight - Viewer.offset * 2) / this.CurrentPageData.OrignalImageHeight);
        }

        /// <summary>
        /// 画像全体をウィンドウ内に収めて表示します。
        /// </summary>
        public void ZoomExtent()
        {
            if (this.CurrentPageData == null)
            {
                return;
            }

            // Picks the smaller fit ratio: view 800 x 600 and page 1000 x 500 give 590/500 = 1.18
            // against 790/1000 = 0.79, so width limits and ZoomToWidth sets 0.79.
            if ((this.viewHeight - Viewer.offset * 2) / this.CurrentPageData.OrignalImageHeight >
                (this.viewWidth - Viewer.offset * 2) / this.CurrentPageData.OrignalImageWidth)
            {
                this.ZoomToWidth();
            }
            else
            {
                this.ZoomToHeight();
            }
        }

        /// <summary>
        /// フォーカスを設定します。
        /// </summary>
        public void Focus()
        {
            // デフォルトのTabIndexがうまく動作しない問題があるのでこのメソッドを使わない
            this.windowsFormsHost.Focus();
        }

        #endregion

        #region Event

        private void ScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            // Redraws only; the paint handler reads the new scroll values itself.
            this.pictureBox.Refresh();
        }

        private void windowsFormsHost_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // 画像更新
            this.viewWidth = this.windowsFormsHost.ActualWidth;
            // A resize updates the view size and scroll ranges but keeps the zoom rate; the host
            // repaints the picture box itself.
            this.viewHeight = this.windowsFormsHost.ActualHeight;

            this.SetScrollBar();
        }

        private void pictureBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (!this.windowsFormsHost.IsVisible)
            {
                // Nothing is drawn while the host is hidden.
                return;
            }

            // 画像更新
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
            // Plain nearest-neighbour settings for the grey background; the bitmap itself is drawn
            // with the chosen SmoothingMode further down.
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            e.Graphics.Clear(Color.Gray);
            if (this.CurrentPageData != null)
            {
                // Scroll value 0 gives dx = 5, so an unscrolled page starts inside the margin;
                // larger scroll values shift it left or up.
                double dx = (this.horizontalScrollBar.Value - Viewer.offset) * (-1);
                double dy = (this.verticalScrollBar.Value - Viewer.offset) * (-1);
                // Centres a page smaller than the view: view 800 and page 600 give (800 - 10 -
                // 600) / 2 = 95, so the page starts at 5 + 95 = 100.
                int offsetlenx = (int)(viewWidth - Viewer.offset * 2 - imageWidth) / 2;
                // A page wider than the view gives a negative value, which becomes 0 so only
                // scrolling positions it.
                if (offsetlenx < 1)
                {
                    offsetlenx = 0;
                }
                int offsetleny = (int)(viewHeight - Viewer.offset * 2 - imageHeight) / 2;
                if (offsetleny < 1)
                {
                    offsetleny = 0;
                }

                // The page's white backing and its bitmap share this rectangle, so transparent
                // parts of the bitmap show white.
                Rectangle rect = new Rectangle((int)dx + offsetlenx, (int)dy + offsetleny, (int)this.imageWidth, (int)this.imageHeight);
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, rect);
                e.Graphics.SmoothingMode = this.SmoothingMode;
                e.Graphics.InterpolationMode = InterpolationMode.Low;
                // Smoothing also switches to bicubic scaling; otherwise low-quality interpolation
                // is used.
                if (this.SmoothingMode != SmoothingMode.None)
                {
                    e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                }

                e.Graphics.DrawImage(this.currentImageData, rect);
                e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
                // Settings are reset so the shadow strips are drawn without smoothing.
                e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

                // A strip offset pixels deep fades from half-transparent black to clear along the
                // top edge; the next brush does the same down the left edge.
                LinearGradientBrush topShadowBrush = new LinearGradientBrush(new System.Drawing.Point(0, 0), new System.Drawing.Point(0, Viewer.offset), Color.FromArgb(128, Color.Black), Color.Transparent);
                e.Graphics.FillRectangle(topShadowBrush, 0, 0, (float)this.viewWidth, Viewer.offset);
                topShadowBrush.Dispose();

                LinearGradientBrush leftShadowBrush = new LinearGradientBrush(new System.Drawing.Point(0, 0), new System.Drawing.Point(Viewer.offset, 0), Color.FromArgb(128, Color.Black), Color.Transparent);
                e.Graphics.FillRectangle(leftShadowBrush, 0, 0, Viewer.offset, (float)this.viewHeight);
                leftShadowBrush.Dispose();


                if (this.ViewRectChanged != null)
                {
                    // Visible size in image pixels: image 1000, range 210 gives 1000 - 210 + 10 =
                    // 800, the view width. With no scroll range the result is the image size plus
                    // 10.
                    double width = this.imageWidth - this.HorizontalScrollBarMaximum + Viewer.offset * 2;
                    double height = this.imageHeight - this.VerticalScrollBarMaximum + Viewer.offset * 2;
                    this.ViewRectChanged(this, new ViewRectChangedEventArgs(this.horizontalScrollBar.Value, this.verticalScrollBar.Value, width, height, this.Rate));
                }
            }

            e.Dispose();
        }

        private void pictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any button moves focus to dmyTextBox, which carries the wheel handler.
            this.dmyTextBox.Focus();

            if (!e.Button.Equals(System.Windows.Forms.MouseButtons.Left))
            {
                return;
            }

            // No drag starts when the page fits both ways, since neither range is then positive.
            if (this.horizontalScrollBar.Maximum + this.verticalScrollBar.Maximum <= 0)
            {
                return;
            }

            this.dragStart = true;
            this.dragStartPosition = new System.Windows.Point(e.X, e.Y);

            // Capture keeps mouse moves coming while the pointer leaves the picture box during a
            // drag.
            this.pictureBox.Capture = true;
            this.pictureBox.Cursor = this.cursor_ClosedHand;
        }

        private void pictureBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.dragStart)
            {
                return;
            }

            // A move to the same point changes nothing and skips the repaint.
            if (this.dragStartPosition.X == e.X && this.dragStartPosition.Y == e.Y)
            {
                return;
            }

            // The view moves against the mouse: dragging 10 pixels right lowers the scroll value
            // by 10, so the page follows the hand; WPF keeps Value inside the scroll bar's range.
            this.horizontalScrollBar.Value = this.horizontalScrollBar.Value + (this.dragStartPosition.X - e.X);
            this.verticalScrollBar.Value = this.verticalScrollBar.Value + (this.dragStartPosition.Y - e.Y);

            // The start point moves with each step, so every move applies only the difference
            // since the last one.
            this.dragStartPosition = new System.Windows.Point(e.X, e.Y);

            this.pictureBox.Refresh();
        }

        private void pictureBox_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (!this.dragStart)
            {
                return;
            }

            this.dragStart = false;
            // Clears the drag state and restores the idle cursor; a MouseUp without a drag is
            // ignored.
            this.dragStartPosition = new System.Windows.Point();

            this.pictureBox.Capture = false;
            this.pictureBox.Cursor = this.cursor_OpenHand;
        }

        private void pictureBox_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Ctrl held means zoom; a negative delta (wheel turned toward the user) zooms in, a
            // positive one zooms out.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (e.Delta < 0)
                {
                    this.ZoomIn();
                }
                else
                {
                    this.ZoomOut();
                }
            }
            else
            {
                if (e.Delta < 0)
                {
                    // Without Ctrl, each notch scrolls one view height, the vertical LargeChange.
                    this.verticalScrollBar.Value += this.verticalScrollBar.LargeChange;
                }
                else
                {
                    this.verticalScrollBar.Value -= this.verticalScrollBar.LargeChange;
                }
                this.pictureBox.Refresh();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // ビュー初期化
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Runs only at run time, not in the XAML designer, and pulls focus to dmyTextBox
                // afterwards.
                this.InitializeViewSize();

                // フォーカス設定
                this.dmyTextBox.Focus();
            }
        }

        /// <summary>
        /// ビューサイズを初期化します。
        /// </summary>
        public void InitializeViewSize()
        {
            // 倍率固定モードで表示
            if (this.InitializeZoomMode.Equals(ZoomMode.ZoomExtent))
            {
                this.ZoomExtent();
            }
            else if (this.InitializeZoomMode.Equals(ZoomMode.ZoomToWidth))
            {
                this.ZoomToWidth();
            }
            else if (this.InitializeZoomMode.Equals(ZoomMode.ZoomToHeight))
            {
                this.ZoomToHeight();
            }
            else if (this.Rate == -1)
            {
                // Without a fixed fit mode, 100% is applied only when no zoom has been set yet, so
                // an earlier rate survives a page reload.
                this.ZoomToRate(1.0);
            }
        }

        #endregion

        #region IDisposable メンバ
        public void Dispose()
        {
            this.Dispose(true);
        }

        private void Dispose(bool dispose)
        {
            // The disposed flag stops a second run from disposing the cursors and hosts again.
            if (dispose && !this.disposed)
            {
                if (this.cursor_OpenHand != null)
                {
                    this.cursor_OpenHand.Dispose();
                }

                if (this.cursor_ClosedHand != null)
                {
                    this.cursor_ClosedHand.Dispose();
                }

                // Handlers are removed before the hosts are disposed.
                this.pictureBox.Paint -= this.pictureBox_Paint;
                this.pictureBox.MouseDown -= this.pictureBox_MouseDown;
                this.pictureBox.MouseMove -= this.pictureBox_MouseMove;
                this.pictureBox.MouseUp -= this.pictureBox_MouseUp;
                this.dmyTextBox.MouseWheel -= this.pictureBox_MouseWheel;
                this.windowsFormsHost.SizeChanged -= this.windowsFormsHost_SizeChanged;
                this.windowsFormsHost.Dispose();
                this.windowsFormsHostDmy.Dispose();

                this.disposed = true;
                GC.SuppressFinalize(this);
            }
        }

        #endregion
    }

    /// <summary>
    /// ビュー位置変更を通知するイベントの引数
    /// </summary>
    public class ViewPositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 横軸方向（0.0～1.0）を取得を取得します。
        /// </summary>
        public double MoveX { get; private set; }

        /// <summary>
        /// 縦方向（0.0～1.0）を取得を取得します。
        /// </summary>
        public double MoveY { get; private set; }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="x">横方向変化率を取得を取得します。</param>
        /// <param name="y">縦方向変化率を取得を取得します。</param>
        public ViewPositionChangedEventArgs(double x, double y)
        {
            this.MoveX = x;
            this.MoveY = y;
        }
    }

    /// <summary>
    /// ビュー位置変更を通知するイベントの引数
    /// </summary>
    public class ViewRectChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 左位置を取得を取得します。
        /// </summary>
        public double ViewLeft { get; private set; }

        /// <summary>
        /// 上位置を取得を取得します。
        /// </summary>
        public double ViewTop { get; private set; }

        /// <summary>
        /// 幅を取得を取得します。
        /// </summary>
        public double ViewWidth { get; private set; }

        /// <summary>
        /// 高さを取得を取得します。
        /// </summary>
        public double ViewHeight { get; private set; }

        /// <summary>
        /// 拡大倍率を取得を取得します。
        /// </summary>
        public double Rate { get; private set; }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="left">左位置を取得を取得します。</param>
        /// <param name="top">上位置を取得を取得します。</param>
        /// <param name="width">幅を取得を取得します。</param>
        /// <param name="height">高さを取得を取得します。</param>
        public ViewRectChangedEventArgs(double left, double top, double width, double height, double rate)
        {
            // Filled in pictureBox_Paint from the scroll values, the visible size in image pixels
            // and the current rate.
            this.ViewLeft = left;
            this.ViewTop = top;
            this.ViewWidth = width;
            this.ViewHeight = height;
            this.Rate = rate;
        }
    }

    /// <summary>
    /// ビューサイズ変更を通知するイベントの引数
    /// </summary>
    public class ViewSizeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 横軸方向ズーム率を取得を取得します。
        /// </summary>
        public double WidthRate { get; private set; }

        /// <summary>
        /// 縦方向ズーム率を取得を取得します。
        /// </summary>
        public double HeightRate { get; private set; }

        public double CenterX { get; private set; }
        public double CenterY { get; private set; }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="widthRate">横軸方向ズーム率を取得を取得します。</param>
        /// <param name="heightRate">縦方向ズーム率を取得を取得します。</param>
        public ViewSizeChangedEventArgs(double widthRate, double heightRate, double x, double y)
        {
            this.WidthRate = widthRate;
            this.HeightRate = heightRate;
            this.CenterX = x;
            this.CenterY = y;
        }

    }
}
