/*
 * Shows a toggle button that opens a popup navigator with a thumbnail of the current EMF print
 * page, and draws a red rectangle over the part the parent viewer shows. The host passes its
 * viewport and zoom in through SetViewRect, and ratevalue and viewerRate map that viewport onto
 * thumbnail pixels. While no drag is running, moving the mouse over the popup picks a drag mode
 * from what lies under the pointer. A press starts that mode and captures the mouse, and the
 * release ends it. Panning and clicks on the image raise ViewPositionChanged with new viewer
 * coordinates, and dragging the grip raises ViewSizeChanged with the rectangle's size relative to
 * the image.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;

using Fit.Windows.Client.Properties;
using Fit.Windows.Data;

using Point = System.Windows.Point;

namespace Fit.Windows.Client.Preview
{
    public partial class PageViewerButton : IDisposable
    {
        #region IsDropDownOpenProperty

        /// <summary>
        /// The change callback copies the new value to the popup's IsOpen, so setting
        /// IsDropDownOpen opens or closes the navigator.
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register(
            "IsDropDownOpen",
            typeof(Boolean),
            typeof(PageViewerButton),
            new PropertyMetadata(
            false,
            new PropertyChangedCallback(IsDropDownOpenChanged)));

        private static void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PageViewerButton pageViewerButton = (PageViewerButton)d;
            // Guarded so that a change arriving before the popup field is set does nothing.
            if (pageViewerButton.popupNavigation != null)
            {
                pageViewerButton.popupNavigation.IsOpen = (Boolean)e.NewValue;
            }
        }

        public Boolean IsDropDownOpen
        {
            get { return (Boolean)GetValue(IsDropDownOpenProperty); }
            set
            {
                SetValue(IsDropDownOpenProperty, value);
            }
        }

        #endregion

        /// <summary>
        /// Set once Dispose has run, so later calls release nothing twice.
        /// </summary>
        private Boolean disposed;

        /// <summary>
        /// Written by SetMouseMode only while no drag is in progress, so it stays fixed from press
        /// to release and the move and up handlers branch on the same mode.
        /// </summary>
        private DragMode dragMode;

        /// <summary>
        /// True between a press in a recognised mode and the matching end method; while false,
        /// mouse moves only update the hover mode.
        /// </summary>
        private Boolean dragStart = false;

        /// <summary>
        /// Press position in host coordinates for pan and zoom drags. The end methods reset it to
        /// null, and snap clicks never set it.
        /// </summary>
        private Point? startDragPosition = null;

        /// <summary>
        /// Escape is the gesture, and the constructor binds this command to close the drop-down.
        /// </summary>
        private readonly RoutedCommand dropDownCloseCommand =
            new RoutedCommand("DropDownCloseCommand", typeof(PageNumberButton), new InputGestureCollection(new[] { new KeyGesture(Key.Escape) }));

        private Emf data;

        /// <summary>
        /// Assigning the same reference is ignored; any other value decodes the image again and
        /// recomputes the original page size.
        /// </summary>
        public Emf Data
        {
            get { return data; }
            set
            {
                if (data == value)
                {
                    return;
                }

                data = value;
                SetPreviewData();
            }
        }

        /// <summary>
        /// Where the thumbnail sits inside the host. Every paint recomputes it, and the hover and
        /// snap-release hit tests read it.
        /// </summary>
        private Rectangle ImageRect;

        /// <summary>
        /// 親コントロールのビューポートの左の位置
        /// </summary>
        private double viewerLeft;
        /// <summary>
        /// 親コントロールのビューポートの上の位置
        /// </summary>
        private double viewerTop;
        /// <summary>
        /// 親コントロールのビューポートの幅
        /// </summary>
        private double viewerWidth;
        /// <summary>
        /// 親コントロールのビューポートの高さ
        /// </summary>
        private double viewerHeight;
        /// <summary>
        /// パネルのドラック操作が開始された時の左の位置
        /// </summary>
        private double scrollLeft;
        /// <summary>
        /// パネルのドラック操作が開始された時の上の位置
        /// </summary>
        private double scrollTop;
        /// <summary>
        /// 親コントロールのビューポートを表す矩形
        /// </summary>
        private Rectangle navigationRectangle = new Rectangle();
        /// <summary>
        /// 親コントロールのビューポートのサイズ変更グリップを表す矩形
        /// </summary>
        private Rectangle resizeGripRectangle = new Rectangle();
        /// <summary>
        /// OpenHandカーソルオブジェクト
        /// </summary>
        private readonly Cursor cursor_OpenHand;
        /// <summary>
        /// ClosedHandカーソルオブジェクト
        /// </summary>
        private readonly Cursor cursor_ClosedHand;
        /// <summary>
        /// Handカーソルオブジェクト
        /// </summary>
        private readonly Cursor cursor_Hand;
        /// <summary>
        /// Resizeカーソルオブジェクト
        /// </summary>
        private readonly Cursor cursor_Resize;
        /// <summary>
        /// ナビグーション表示用パネルの表示領域の幅
        /// </summary>
        private Double viewWidth = 0;
        /// <summary>
        /// ナビグーション表示用パネルの表示領域の高さ
        /// </summary>
        private Double viewHeight = 0;
        /// <summary>
        /// ナビグーション表示用パネルの画像の幅
        /// </summary>
        private Double imageWidth = 0;
        /// <summary>
        /// ナビグーション表示用パネルの画像の高さ
        /// </summary>
        private Double imageHeight = 0;
        /// <summary>
        /// ナビグーション表示用パネルの画像の拡大/縮小率
        /// </summary>
        private Double ratevalue = 0;
        /// <summary>
        /// ナビグーション表示用の元画像の幅
        /// </summary>
        private Double orignalImageWidth = 0;
        /// <summary>
        /// ナビグーション表示用の元画像の高さ
        /// </summary>
        private Double orignalImageHeight = 0;
        /// <summary>
        /// ナビグーション表示の画像
        /// </summary>
        private System.Drawing.Image drawingImage = null;
        /// <summary>
        /// 表示中の倍率
        /// </summary>
        private Double viewerRate = 1.0f;

        /// <summary>
        /// Carries new viewer left/top in viewer coordinates, i.e. thumbnail offsets divided by
        /// ratevalue and multiplied by viewerRate.
        /// </summary>
        public event EventHandler<ViewPositionChangedEventArgs> ViewPositionChanged;
        public event EventHandler<ViewSizeChangedEventArgs> ViewSizeChanged;

        /// <summary>
        /// The four cursors built here live as long as the control and are disposed in Dispose.
        /// </summary>
        public PageViewerButton()
        {
            this.InitializeComponent();

            // OpenHandカーソルオブジェクトの生成
            this.cursor_OpenHand = new Cursor(new System.IO.MemoryStream(Properties.Resources.openhand));
            // ClosedHandカーソルオブジェクトの生成
            this.cursor_ClosedHand = new Cursor(new System.IO.MemoryStream(Properties.Resources.closedhand));
            // Handカーソルオブジェクトの生成
            this.cursor_Hand = new Cursor(new System.IO.MemoryStream(Properties.Resources.hand));
            // Resizeカーソルオブジェクトの生成
            this.cursor_Resize = new Cursor(new System.IO.MemoryStream(Properties.Resources.resize));

            // Executing the Escape command sets IsDropDownOpen to false, which closes the popup
            // through the property callback.
            this.CommandBindings.Add(new CommandBinding(dropDownCloseCommand, (d, e) => { this.IsDropDownOpen = false; }));
            this.buttonClose.Command = dropDownCloseCommand;
            this.buttonClose.CommandTarget = this;
            this.buttonClose.Icon = Properties.Resources.close;
            this.buttonClose.ToolTip = Properties.Resources.Text_Close;
            // The page-view icon is rendered at 16 pixels and shown at 16x16 as the toggle's
            // content.
            this.toggleButton.Content = new System.Windows.Controls.Image() { Source = Fit.Windows.Markup.IconConverter.GetImageFromIcon(Properties.Resources.pageview, 16), Width = 16, Height = 16 };
            this.toggleButton.ToolTip = Properties.Resources.Text_PageView;

            // Dispose detaches this again before the host is disposed.
            this.navigationView.Paint += new System.Windows.Forms.PaintEventHandler(navigationView_Paint);
        }

        #region 印刷イメージの生成
        /// <summary>
        /// 印刷イメージの生成
        /// </summary>
        private void SetPreviewData()
        {
            // With null data the previous image and page size stay as they are.
            if (data == null)
            {
                return;
            }

            // A read-only stream over the whole PrintData array.
            var memoryStream = new System.IO.MemoryStream(data.PrintData, 0, data.PrintData.Length, false);

            // The old image is disposed before it is replaced so its GDI+ resources are released.
            if (this.drawingImage != null) this.drawingImage.Dispose();

            this.drawingImage = System.Drawing.Image.FromStream(memoryStream);

            // pixcelⅠinch=2.54cm  pixceⅠcm=(2.54/300)inch
            this.orignalImageWidth = ((this.data.Header.XSizeMicronMillimeters / 2.54) / Constants.DpiX);
            // The original size comes from the EMF header, scaled by 2.54 and the DPI constants;
            // Popup_Opened scales this stored size by ratevalue.
            this.orignalImageHeight = ((this.data.Header.YSizeMicronMillimeters / 2.54) / Constants.DpiY);
            memoryStream.Dispose();
        }
        #endregion

        #region マウスカーソルの形の設定
        /// <summary>
        /// マウスカーソルの形の設定
        /// </summary>
        /// <param name="position"></param>
        private void SetMouseMode(Point position)
        {
            // The hit tests run in priority order: the resize grip widened by 3 px; then a 3 px
            // band on each side of the rectangle's edge, with the inner area excluded; then the
            // image; otherwise nothing. Example: for X=10 and Width=40, x from 7 to 12 or from 48
            // to 53 counts as the border band, and x from 13 to 47 counts as inside.
            if (this.resizeGripRectangle.X - 3 <= position.X
                && this.resizeGripRectangle.Y - 3 <= position.Y
                && this.resizeGripRectangle.Width + this.resizeGripRectangle.X + 3 >= position.X
                && this.resizeGripRectangle.Height + this.resizeGripRectangle.Y + 3 >= position.Y)
            {
                Mouse.OverrideCursor = this.cursor_Resize;
                this.dragMode = DragMode.ZoomDrag;
            }
            else
            if (this.navigationRectangle.X - 3 <= position.X
                && this.navigationRectangle.Y - 3 <= position.Y
                && this.navigationRectangle.Width + this.navigationRectangle.X + 3 >= position.X
                && this.navigationRectangle.Height + this.navigationRectangle.Y + 3 >= position.Y
                && !(this.navigationRectangle.X + 3 <= position.X
                && this.navigationRectangle.Y + 3 <= position.Y
                && this.navigationRectangle.Width + this.navigationRectangle.X - 3 >= position.X
                && this.navigationRectangle.Height + this.navigationRectangle.Y - 3 >= position.Y))
            {
                Mouse.OverrideCursor = this.cursor_OpenHand;
                this.dragMode = DragMode.PanDrag;
            }
            else
                if (this.ImageRect.X - 3 <= position.X
                    && this.ImageRect.Y <= position.Y
                    && this.ImageRect.Width + this.ImageRect.X >= position.X
                    && this.ImageRect.Height + this.ImageRect.Y >= position.Y)
                {
                    Mouse.OverrideCursor = this.cursor_Hand;
                    this.dragMode = DragMode.SnapMove;
                }
                else
                {
                    // Outside every area the override is cleared, so the normal cursor returns and
                    // a press starts nothing.
                    Mouse.OverrideCursor = null;
                    this.dragMode = DragMode.None;
                }
        }
        #endregion

        #region スナップ効果またはズーム操作の開始

        /// <summary>
        /// スナップ効果開始
        /// </summary>
        private void SnapMoveStart()
        {
            // Capturing the mouse on the popup keeps move and up events coming here even when the
            // pointer leaves it during the drag.
            this.dragStart = true;
            this.popupNavigation.CaptureMouse();
        }

        /// <summary>
        /// ズーム操作の開始
        /// </summary>
        private void ZoomDragStart()
        {
            this.dragStart = true;
            this.popupNavigation.CaptureMouse();
        }
        #endregion

        #region パン開始
        /// <summary>
        /// パン開始
        /// </summary>
        private void PanDragStart()
        {
            this.dragStart = true;
            this.popupNavigation.CaptureMouse();
            // カーソルの変更
            Mouse.OverrideCursor = this.cursor_ClosedHand;
            // Snapshots the viewer origin at the start, so each move sets the position from the
            // total drag offset rather than adding steps on top of each other.
            this.scrollLeft = this.viewerLeft;
            this.scrollTop = this.viewerTop;
        }
        #endregion

        #region スナップ効果終了
        /// <summary>
        /// スナップ効果終了
        /// </summary>
        private void SnapMoveEnd()
        {
            this.dragStart = false;
            this.popupNavigation.ReleaseMouseCapture();
            this.startDragPosition = null;
        }
        #endregion

        #region ズーム操作の終了
        /// <summary>
        /// ズーム操作の終了
        /// </summary>
        private void ZoomDragEnd()
        {
            this.dragStart = false;
            this.popupNavigation.ReleaseMouseCapture();
            this.startDragPosition = null;
        }
        #endregion

        #region パン終了
        /// <summary>
        /// パン終了
        /// </summary>
        private void PanDragEnd()
        {
            this.dragStart = false;
            this.popupNavigation.ReleaseMouseCapture();
            // Clearing startDragPosition and the override cursor also makes this usable as a
            // general reset, which Popup_Opened and Popup_Closed rely on.
            this.startDragPosition = null;
            // カーソルの変更
            Mouse.OverrideCursor = null;
        }
        #endregion

        #region ビューポートを表す矩形位置の設定

        /// <summary>
        /// ビューポートを表す矩形位置の設定
        /// </summary>
        /// <param name="zoomWidht"></param>
        /// <param name="zoomHeight"></param>
        private void SetNavigationRectangle(double zoomWidht, double zoomHeight)
        {
            // The thumbnail is centred in the view. The cast happens before the division, so view
            // 200 and image 150 give 25; any offset below 1 becomes 0.
            Int32 imageLeft = (Int32)(this.viewWidth - this.imageWidth) / 2;
            if (imageLeft < 1) imageLeft = 0;

            Int32 imageTop = (Int32)(this.viewHeight - this.imageHeight) / 2;
            if (imageTop < 1) imageTop = 0;

            // Viewer coordinates are divided by viewerRate to get page units and multiplied by
            // ratevalue to get thumbnail pixels. Example: viewerLeft 400, viewerRate 2, ratevalue
            // 0.5 gives 100 plus imageLeft. During a grip drag the zoom deltas widen or shrink the
            // rectangle.
            this.navigationRectangle = new Rectangle(
                                                (Int32)(this.viewerLeft * this.ratevalue / viewerRate) + imageLeft,
                                                (Int32)(this.viewerTop * this.ratevalue / viewerRate) + imageTop,
                                                ((Int32)(this.viewerWidth * this.ratevalue / viewerRate)) + ((Int32)zoomWidht),
                                                ((Int32)(this.viewerHeight * this.ratevalue / viewerRate)) + ((Int32)zoomHeight));

            // Clips the rectangle at the image's right edge, then keeps at least 6 px so the grip
            // fits inside. Example: 120 px from the image's left edge with width 50 on an image
            // 150 wide gives 170 ≥ 150, so the width becomes 30.
            if (this.navigationRectangle.Width + (this.navigationRectangle.X - imageLeft) >= this.imageWidth)
                this.navigationRectangle.Width = (Int32)this.imageWidth - (this.navigationRectangle.X - imageLeft);
            if (this.navigationRectangle.Width <= 6)
                this.navigationRectangle.Width = 6;

            if (this.navigationRectangle.Height + (this.navigationRectangle.Y - imageTop) >= this.imageHeight)
                this.navigationRectangle.Height = (Int32)this.imageHeight - (this.navigationRectangle.Y - imageTop);
            if (this.navigationRectangle.Height <= 6)
                this.navigationRectangle.Height = 6;

            // The 5x5 grip sits just inside the bottom-right corner, starting 6 px before the
            // right and bottom edges.
            this.resizeGripRectangle = new Rectangle(this.navigationRectangle.X + this.navigationRectangle.Width - 6,
                                                     this.navigationRectangle.Y + this.navigationRectangle.Height - 6, 5, 5);
        }
        #endregion

        #region Popup_Opened
        /// <summary>
        /// Fits the whole page into the host by taking the smaller of the two scale factors.
        /// Example: view 200x300 and page 400x500 give 300/500=0.6 &gt; 200/400=0.5, so ratevalue
        /// is 0.5 and the thumbnail is 200x250.
        /// </summary>
        private void Popup_Opened(object sender, EventArgs e)
        {
            // Drops any drag state or cursor left from an earlier opening before the sizes are
            // measured again.
            PanDragEnd();
            this.viewWidth = this.windowsFormsHost.ActualWidth;
            this.viewHeight = this.windowsFormsHost.ActualHeight;
            if ((this.viewHeight / this.orignalImageHeight) > (this.viewWidth / this.orignalImageWidth))
            {
                this.ratevalue = this.viewWidth / this.orignalImageWidth;
            }
            else
            {
                this.ratevalue = this.viewHeight / this.orignalImageHeight;
            }
            this.imageWidth = this.orignalImageWidth * this.ratevalue;
            this.imageHeight = this.orignalImageHeight * this.ratevalue;
            SetNavigationRectangle(0, 0);
            // Moves keyboard focus to an element inside the popup.
            this.dmyTextBox.Focus();
        }
        #endregion

        #region Popup_Closed
        /// <summary>
        /// Ends any drag. When the popup closes while the pointer is over the toggle button,
        /// IsDropDownOpen is left as it is.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            PanDragEnd();
            if (this.toggleButton.IsMouseOver == false)
                this.IsDropDownOpen = false;
        }
        #endregion

        #region navigationView_Paint
        /// <summary>
        /// Paints a gray background, the page on a white area, a red frame inset by 1 px so its 2
        /// px stroke stays inside the navigation rectangle, and the red grip. The centring matches
        /// SetNavigationRectangle so the drawing and the hit tests line up.
        /// </summary>
        private void navigationView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Console.WriteLine("Paint");
            if (this.windowsFormsHost.IsVisible == false) return;
            //レンダリング速度をスピードにすることで画像を縮小時に不正に表示されることを抑止する
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;

            e.Graphics.Clear(System.Drawing.Color.Gray);

            if (this.drawingImage != null)
            {
                Int32 imageLeft= (Int32)(this.viewWidth - this.imageWidth) / 2;
                if (imageLeft < 1) imageLeft = 0;

                Int32 imageTop = (Int32)(this.viewHeight - this.imageHeight) / 2;
                if (imageTop < 1) imageTop = 0;
                this.ImageRect = new Rectangle(imageLeft, imageTop, (Int32)this.imageWidth, (Int32)this.imageHeight);
                e.Graphics.FillRectangle(System.Drawing.Brushes.White, this.ImageRect);
                e.Graphics.DrawImage(this.drawingImage, this.ImageRect);

                Rectangle rect = new Rectangle(navigationRectangle.X + 1, navigationRectangle.Y + 1, navigationRectangle.Width - 2, navigationRectangle.Height - 2);
                Pen pen = new Pen(Color.Red, 2);
                e.Graphics.DrawRectangle(pen, rect);
                pen.Dispose();

                Rectangle resizeRect = new Rectangle(resizeGripRectangle.X, resizeGripRectangle.Y, 5, 5);
                e.Graphics.FillRectangle(System.Drawing.Brushes.Red, resizeRect);
            }
            e.Dispose();
        }
        #endregion

        #region PreviewMouseDown
        /// <summary>
        /// Acts on the mode chosen by the last hover. A snap records no start point because only
        /// the release position matters.
        /// </summary>
        private void popupNavigation_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.dragMode == DragMode.PanDrag)
            {
                this.startDragPosition = e.GetPosition(this.windowsFormsHost);
                PanDragStart();
            }
            else if (this.dragMode == DragMode.ZoomDrag)
            {
                this.startDragPosition = e.GetPosition(this.windowsFormsHost);
                ZoomDragStart();
            }
            else if (this.dragMode == DragMode.SnapMove)
            {
                SnapMoveStart();
            }
        }
        #endregion

        #region PreviewMouseMove
        /// <summary>
        /// A pan converts the thumbnail drag offset back to viewer coordinates. Example: 10 px
        /// right with ratevalue 0.5 and viewerRate 2 gives 40 plus scrollLeft. A grip drag only
        /// resizes and redraws the rectangle; the size is reported on release.
        /// </summary>
        private void popupNavigation_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == false)
            {
                SetMouseMode(e.GetPosition(this.windowsFormsHost));
                return;
            }

            if (this.dragMode == DragMode.PanDrag)
            {
                Point posDrag = e.GetPosition(this.windowsFormsHost);
                if (this.ViewPositionChanged == null) return;
                Point startDrag = this.startDragPosition.Value;
                double diffWidht = posDrag.X - startDrag.X;
                double diffHeight = posDrag.Y - startDrag.Y;
                this.ViewPositionChanged(this, new ViewPositionChangedEventArgs((diffWidht / this.ratevalue) * viewerRate + this.scrollLeft,
                                                                                (diffHeight / this.ratevalue) * viewerRate + this.scrollTop));
            }
            else if (this.dragMode == DragMode.ZoomDrag)
            {
                Point posDrag = e.GetPosition(this.windowsFormsHost);
                if (this.ViewPositionChanged == null) return;
                Point startDrag = this.startDragPosition.Value;
                double diffWidht = posDrag.X - startDrag.X;
                double diffHeight = posDrag.Y - startDrag.Y;
                SetNavigationRectangle(diffWidht, diffHeight);
                this.navigationView.Refresh();
            }
        }
        #endregion

        #region PreviewMouseUp
        /// <summary>
        /// On release a zoom reports the rectangle's size relative to the image, e.g. 75 px of a
        /// 150 px image gives 0.5, together with the current viewer origin.
        /// </summary>
        private void popupNavigation_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (dragStart == true)
            {
                if (this.dragMode == DragMode.PanDrag)
                {
                    PanDragEnd();
                }
                else if (this.dragMode == DragMode.ZoomDrag)
                {
                    double rateWidth = this.navigationRectangle.Width / this.imageWidth;
                    double rateHeight = this.navigationRectangle.Height / this.imageHeight;
                    double wleft = this.viewerLeft;
                    double wtop = this.viewerTop;

                    ZoomDragEnd();

                    if (this.ViewSizeChanged != null)
                        this.ViewSizeChanged(this, new ViewSizeChangedEventArgs(rateWidth, rateHeight, wleft, wtop));
                }
                else if (this.dragMode == DragMode.SnapMove)
                {
                    // A snap moves the viewport so the rectangle's centre lands on the release
                    // point. Example: centre at 100, click at 130, ratevalue 0.5, viewerRate 1
                    // moves it 60 viewer units from scrollLeft. Releases outside the image only
                    // end the snap.
                    this.scrollLeft = this.viewerLeft;
                    this.scrollTop = this.viewerTop;
                    Point posDrag = e.GetPosition(this.windowsFormsHost);
                    if (this.ViewPositionChanged == null) return;

                    if (this.ImageRect.X <= posDrag.X
                    && this.ImageRect.Y <= posDrag.Y
                    && this.ImageRect.Width + this.ImageRect.X >= posDrag.X
                    && this.ImageRect.Height + this.ImageRect.Y >= posDrag.Y)
                    {
                        double moveWidth = this.navigationRectangle.X + (this.navigationRectangle.Width / 2);
                        double moveHeight = this.navigationRectangle.Y + (this.navigationRectangle.Height / 2);
                        this.ViewPositionChanged(this, new ViewPositionChangedEventArgs(((posDrag.X - moveWidth) / this.ratevalue) * viewerRate + this.scrollLeft, ((posDrag.Y - moveHeight) / this.ratevalue) * viewerRate + this.scrollTop));
                    }
                    SnapMoveEnd();
                }
            }
        }
        #endregion

        #region PreviewMouseLeave
        /// <summary>
        /// Mouse.OverrideCursor applies to the whole application, so it is cleared when the pointer
        /// leaves the popup.
        /// </summary>
        private void popupNavigation_MouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
        #endregion

        #region SetViewRect
        /// <summary>
        /// Called by the host to report its viewport in its own zoomed coordinates and its zoom
        /// rate. The rectangle is recomputed without drag deltas and the thumbnail repainted.
        /// </summary>
        public void SetViewRect(Double left, Double top, Double width, Double height, Double rate)
        {
            this.viewerLeft = left;
            this.viewerTop = top;
            this.viewerWidth = width;
            this.viewerHeight = height;
            this.viewerRate = rate;
            SetNavigationRectangle(0, 0);
            this.navigationView.Refresh();
        }
        #endregion

        #region IDisposableメンバ

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the image, the cursors and the forms host, and unhooks Paint first. The flag
        /// turns repeated calls into no-ops.
        /// </summary>
        private void Dispose(Boolean dispose)
        {
            if (dispose && !disposed)
            {
                data = null;

                if (this.drawingImage != null) this.drawingImage.Dispose();

                if (this.cursor_OpenHand != null) this.cursor_OpenHand.Dispose();
                if (this.cursor_ClosedHand != null) this.cursor_ClosedHand.Dispose();
                if (this.cursor_Hand != null) this.cursor_Hand.Dispose();
                if (this.cursor_Resize != null) this.cursor_Resize.Dispose();

                // Removal works with a new delegate instance because delegates compare equal by
                // target and method.
                this.navigationView.Paint -= new System.Windows.Forms.PaintEventHandler(navigationView_Paint);
                this.windowsFormsHost.Dispose();

                disposed = true;
                GC.SuppressFinalize(this);
            }
        }
        #endregion
    }
}
