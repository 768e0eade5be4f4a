/*
 * Implements a print preview window that shows one page at a time, loading each page's drawing
 * data off the UI thread and letting the user zoom, move between pages, reload a page, print and
 * close. Pages reach a shared PreviewImageContainer in three ways: from an IPreviewList that loads
 * pages on demand, from IPrintData arrays or bytes parsed at once, or from a stream that a
 * PrintDataParser parses while raising events per page. Moving to a page sets CurrentPage,
 * disables the UI and starts a BackgroundWorker, and its completion handler pushes the page into
 * the viewer and refreshes the toolbar, header and title. The container's PageCount change and the
 * parser's events are brought onto the dispatcher thread before they touch controls, and the
 * routed commands' CanExecute handlers read CurrentPage and PageCount to enable the toolbar
 * buttons.
 */
namespace Fit.Windows.Client
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Controls.Primitives;
    using System.Windows.Markup;
    using Fit.Windows.Client.Preview;
    using Fit.Windows.Client.Properties;
    using Fit.Windows.Data;
    using static Fit.Windows.Data.PrintDataParser;
    using Fit.Windows.Client.Logging;
    using Fit.Windows.Markup;

    /// <summary>
    /// PreviewWindow.xaml に対する相互作用ロジック
    /// </summary>
    public partial class PreviewWindow : Window
    {
        /// <summary>
        /// Holds the page images, the optional on-demand preview list and the current page number;
        /// it is created once in the parameterless constructor and disposed when the window closes.
        /// </summary>
        readonly PreviewImageContainer previewImages;
        /// <summary>
        /// Parser of the data set through the byte and stream overloads of SetPreviewData; it is
        /// null whenever no parse is running, so Window_Closed only aborts a parse still in
        /// progress.
        /// </summary>
        PrintDataParser _DataParser;
        /// <summary>
        /// Runs the loading of one page in the background; only one load can run at a time, because
        /// ChangePageData ignores requests while it is busy.
        /// </summary>
        private readonly BackgroundWorker worker;
        /// <summary>
        /// Set first thing in Window_Closed so that completions arriving after close skip updating
        /// the view and showing messages.
        /// </summary>
        private bool _IsClosed;

        /// <summary>
        /// The 1-based page shown first by Show, ShowDialog and PageCountChanged; it is 1 unless a
        /// constructor supplies another value.
        /// </summary>
        private int firstPageNumber;

        public event EventHandler<PrintEventArgs> PrintExecute;

        /// <summary>
        /// Reads -1 if the container is missing; the setter writes through to the container, which
        /// raises the PageCount change handled in PreviewImages_PropertyChanged.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (this.previewImages == null)
                {
                    return -1;
                }
                return this.previewImages.PageCount;
            }
            set
            {
                if (this.previewImages != null)
                {
                    this.previewImages.PageCount = value;
                }
            }
        }

        /// <summary>
        /// The 1-based page being shown or loaded; it stays 0 until the first ChangePageData, and
        /// the zoom commands stay disabled until then.
        /// </summary>
        public int CurrentPage
        {
            get;
            private set;
        }

        /// <summary>
        /// The print separator follows the button's visibility, and CanPrintExecute enables the
        /// print command only while this is Visible.
        /// </summary>
        public Visibility PrintButtonVisibility
        {
            get
            {
                return this.printButton.Visibility;
            }
            set
            {
                this.printButton.Visibility = this.printSeparator.Visibility = value;
            }
        }

        public ZoomMode InitializeZoomMode
        {
            get
            {
                return this.viewer.InitializeZoomMode;
            }
            private set
            {
                this.viewer.InitializeZoomMode = value;
            }
        }

        /// <summary>
        /// Zoom in percent, e.g. 150 for 1.5 times; 0, the value when no rate was given, makes Show
        /// and PageCountChanged leave the viewer's initial size alone.
        /// </summary>
        public double ZoomRate
        {
            get;
            private set;
        }

        public bool IsAntiAliasing
        {
            get
            {
                return this.toggleAliasing.IsChecked.Value;
            }
            set
            {
                this.toggleAliasing.IsChecked = value;
            }
        }

        public Visibility AntiAliasButtonVisibility
        {
            get
            {
                return this.toggleAliasing.Visibility;
            }
            set
            {
                this.toggleAliasing.Visibility = this.toggleAliasingSeParator.Visibility = value;
            }
        }

        public Visibility CloseButtonVisibility
        {
            get
            {
                return this.closeButton.Visibility;
            }
            set
            {
                this.closeButton.Visibility = value;
            }
        }

        public string DocumentName
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the container's EMF data, so this reflects only the pages added to the container
        /// so far.
        /// </summary>
        public IPrintData[] PrintDatas
        {
            get
            {
                return this.previewImages.GetEmfs();
            }
        }

        /// <summary>
        /// Passed to the container's Dispose when the window closes; the constructor sets it true.
        /// </summary>
        public bool IsDisposePrintImages
        {
            get;
            set;
        }

        /// <summary>
        /// Both resolution properties read and write the static Constants.DpiX and DpiY, so setting
        /// them affects every user of those values, not just this window.
        /// </summary>
        public double ResolutionHorizontal
        {
            get
            {
                return Constants.DpiX;
            }
            set
            {
                Constants.DpiX = value;
            }
        }

        public double ResolutionVertical
        {
            get
            {
                return Constants.DpiY;
            }
            set
            {
                Constants.DpiY = value;
            }
        }

        /// <summary>
        /// Binds every command to its handler, gives the toolbar buttons their commands, icons and
        /// texts, and wires the worker and the container before any data is given; the other
        /// constructors chain to this one.
        /// </summary>
        public PreviewWindow()
        {
            this.InitializeComponent();
            this.Icon = IconConverter.GetImageFromIcon(Properties.Resources.preview, 16);

            #region 各Commandの登録
            // Ctrl + ＋でズームイン
            this.CommandBindings.Add(new CommandBinding(Commands.ZoomIn, this.OnZoomIn, this.CanZoom));

            // Ctrl + －でズームアウト
            this.CommandBindings.Add(new CommandBinding(Commands.ZoomOut, this.OnZoomOut, this.CanZoom));

            // Ctrl + ＊で全体表示
            this.CommandBindings.Add(new CommandBinding(Commands.ZoomExtent, this.OnZoomExtent, this.CanZoom));

            // Ctrl + →で横幅合わせ
            this.CommandBindings.Add(new CommandBinding(Commands.ZoomToWidth, this.OnZoomToWidth, this.CanZoom));

            // Ctrl + ↓で高さ合わせ
            this.CommandBindings.Add(new CommandBinding(Commands.ZoomToHeight, this.OnZoomToHeight, this.CanZoom));

            // Ctrl + Homeで先頭ページ
            this.CommandBindings.Add(new CommandBinding(Commands.MoveToPageFirst, this.OnMoveToPageFirst, this.CanMoveToPageFirst));

            // 後方へのページ送り
            this.CommandBindings.Add(new CommandBinding(Commands.MoveToPagePrevious, this.OnMoveToPagePrevious, this.CanMoveToPagePrevious));

            // 前方へのページ送り
            this.CommandBindings.Add(new CommandBinding(Commands.MoveToPageNext, this.OnMoveToPageNext, this.CanMoveToPageNext));

            // Ctrl + Endで末尾ページ
            this.CommandBindings.Add(new CommandBinding(Commands.MoveToPageLast, this.OnMoveToPageLast, this.CanMoveToPageLast));

            // This binding has no Executed handler and only gates the zoom-rate toggle on CanZoom;
            // the rate itself arrives through zoomRateButton.RateChanged.
            this.CommandBindings.Add(new CommandBinding(Commands.ChangeZoomRate, null, this.CanZoom));
            this.CommandBindings.Add(new CommandBinding(Commands.Print, this.OnPrintExecute, this.CanPrintExecute));
            // Close has no CanExecute handler, so it stays enabled; its button is collapsed by
            // default just below.
            this.CommandBindings.Add(new CommandBinding(Commands.Close, this.OnClose));
            #endregion

            // Defaults that the overloaded constructors may override afterwards: the viewer opens
            // at original size, and printed images are disposed on close.
            this.InitializeZoomMode = ZoomMode.OriginalSize;
            this.CloseButtonVisibility = Visibility.Collapsed;
            this.IsDisposePrintImages = true;

            #region バインド
            this.buttonZoomIn.Command = Commands.ZoomIn;
            this.buttonZoomIn.CommandTarget = this;
            this.buttonZoomOut.Command = Commands.ZoomOut;
            this.buttonZoomOut.CommandTarget = this;
            this.buttonZoomExtent.Command = Commands.ZoomExtent;
            this.buttonZoomExtent.CommandTarget = this;
            this.buttonZoomToWidth.Command = Commands.ZoomToWidth;
            this.buttonZoomToWidth.CommandTarget = this;
            this.buttonZoomToHeight.Command = Commands.ZoomToHeight;
            this.buttonZoomToHeight.CommandTarget = this;
            this.buttonPageFirst.Command = Commands.MoveToPageFirst;
            this.buttonPageFirst.CommandTarget = this;
            this.buttonPagePrevious.Command = Commands.MoveToPagePrevious;
            this.buttonPagePrevious.CommandTarget = this;
            this.buttonPageNext.Command = Commands.MoveToPageNext;
            this.buttonPageNext.CommandTarget = this;
            this.buttonPageLast.Command = Commands.MoveToPageLast;
            this.buttonPageLast.CommandTarget = this;
            this.zoomRateButton.toggleButton.Command = Commands.ChangeZoomRate;
            this.zoomRateButton.toggleButton.CommandTarget = this;
            this.printButton.Command = Commands.Print;
            this.printButton.CommandTarget = this;
            this.closeButton.Command = Commands.Close;
            this.closeButton.CommandTarget = this;
            #endregion

            #region アイコンとテキスト
            this.buttonZoomIn.Icon = Properties.Resources.zoom_in;
            this.buttonZoomIn.Text = Properties.Resources.Text_ZoomIn;
            this.buttonZoomOut.Icon = Properties.Resources.zoom_out;
            this.buttonZoomOut.Text = Properties.Resources.Text_ZoomOut;
            this.buttonZoomExtent.Icon = Properties.Resources.zoom_extent;
            this.buttonZoomExtent.Text = Properties.Resources.Text_ZoomExtent;
            this.buttonZoomToWidth.Icon = Properties.Resources.zoom_width;
            this.buttonZoomToWidth.Text = Properties.Resources.Text_ZoomToWidth;
            this.buttonZoomToHeight.Icon = Properties.Resources.zoom_height;
            this.buttonZoomToHeight.Text = Properties.Resources.Text_ZoomToHeight;
            this.buttonPageFirst.Icon = Properties.Resources.skip_backward;
            this.buttonPageFirst.Text = Properties.Resources.Text_MoveToPageFirst;
            this.buttonPagePrevious.Icon = Properties.Resources.skip_previous;
            this.buttonPagePrevious.Text = Properties.Resources.Text_MoveToPagePrevious;
            this.buttonPageNext.Icon = Properties.Resources.skip_next;
            this.buttonPageNext.Text = Properties.Resources.Text_MoveToPageNext;
            this.buttonPageLast.Icon = Properties.Resources.skip_forward;
            this.buttonPageLast.Text = Properties.Resources.Text_MoveToPageLast;
            this.printButton.Icon = Properties.Resources.print;
            this.printButton.Text = Properties.Resources.Text_Print;
            this.closeButton.Icon = Properties.Resources.close;
            this.closeButton.Text = Properties.Resources.Text_Close;
            // The zoom rate and page number buttons show their values, so only their tooltips name
            // them.
            this.zoomRateButton.toggleButton.ToolTip = Properties.Resources.Text_SpecifyMagnification;
            this.pageNumberbox.toggleButton.ToolTip = Properties.Resources.Text_SpecifyPage;
            this.toggleAliasing.Content = new Image() { Source = IconConverter.GetImageFromIcon(Properties.Resources.anti_aliasing, 16), Width = 16, Height = 16 };
            this.toggleAliasing.ToolTip = Properties.Resources.Text_AntiAliasing;
            this.reloadButton.Icon = Properties.Resources.refresh;
            this.reloadButton.Text = Properties.Resources.Text_Reload;
            #endregion

            #region バックグランド

            // Cancellation is enabled so Window_Closed can cancel a page load in progress.
            worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            worker.DoWork += new DoWorkEventHandler(this.worker_DoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            #endregion

            #region linkPreviewImages
            // The PageCount change from the container drives PageCountChanged, which opens the
            // first page once data exists; the page box, zoom button and viewer events keep page
            // and zoom in sync.
            previewImages = new PreviewImageContainer();
            previewImages.PropertyChanged += this.PreviewImages_PropertyChanged;
            this.zoomRateButton.PopupVisibleChanged += PopupVisibleChanged;
            this.pageNumberbox.PopupVisibleChanged += PopupVisibleChanged;
            this.pageNumberbox.PageNumberChanged += this.pageNumberbox_PageNumberChanged;
            this.viewer.RateChanged += this.viewer_RateChanged;
            this.zoomRateButton.RateChanged += this.zoomRateButton_RateChanged;
            firstPageNumber = 1;
            #endregion
        }

        #region Constructor

        public PreviewWindow(ZoomMode zoomMode)
            : this()
        {
            this.InitializeZoomMode = zoomMode;
        }

        /// <summary>
        /// The rate is in percent and is applied when the window is shown or when the first page
        /// arrives.
        /// </summary>
        public PreviewWindow(Double zoomRate)
            : this()
        {
            this.ZoomRate = zoomRate;
        }
        public PreviewWindow(double zoomRate, IPreviewList<PreviewData> previewList)
            : this(zoomRate)
        {
            previewImages.PreviewList = previewList;
        }
        /// <summary>
        /// The list is set after firstPageNumber, and Show or ShowDialog later opens that page
        /// because the list is present.
        /// </summary>
        public PreviewWindow(double zoomRate, IPreviewList<PreviewData> previewList, int firstPageNumber)
            : this(zoomRate)
        {
            this.firstPageNumber = firstPageNumber;
            previewImages.PreviewList = previewList;
        }
        public PreviewWindow(ZoomMode zoomMode, IPreviewList<PreviewData> previewList)
            : this(zoomMode)
        {
            previewImages.PreviewList = previewList;
        }
        public PreviewWindow(ZoomMode zoomMode, IPreviewList<PreviewData> previewList, int firstPageNumber)
            : this(zoomMode)
        {
            this.firstPageNumber = firstPageNumber;
            previewImages.PreviewList = previewList;
        }
        #endregion

        #region CommandHandler

        #region LastPageCommand

        /// <summary>
        /// Enabled only while the last page is beyond the current one; e.g. with 5 pages and page 5
        /// shown it is disabled.
        /// </summary>
        private void CanMoveToPageLast(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = PageCount > CurrentPage && (this.HasPreviewData(PageCount) || !this.HasPreviewData(PageCount));
            }
            // When this window cannot run the command, routing continues so an outer element can
            // decide; the same pattern is used by every CanExecute handler here.
            e.ContinueRouting = !e.CanExecute;
        }

        #endregion

        #region NextPageCommand

        /// <summary>
        /// Enabled while a page after the current one exists by count, e.g. page 3 of 4 allows
        /// moving to page 4.
        /// </summary>
        private void CanMoveToPageNext(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = PageCount > CurrentPage && (this.HasPreviewData(CurrentPage + 1) || !this.HasPreviewData(CurrentPage + 1));
            }
            e.ContinueRouting = !e.CanExecute;
        }

        #endregion

        #region PreviousPageCommand

        /// <summary>
        /// Enabled only from page 2 upward; on page 1, and while CurrentPage is still 0, it is
        /// disabled.
        /// </summary>
        private void CanMoveToPagePrevious(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = 1 < CurrentPage && (this.HasPreviewData(CurrentPage - 1) || !this.HasPreviewData(CurrentPage - 1));
            }
            e.ContinueRouting = !e.CanExecute;
        }

        #endregion

        #region FirstPageCommand
        private void CanMoveToPageFirst(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = 1 < CurrentPage && (this.HasPreviewData(1) || !this.HasPreviewData(1));
            }
            e.ContinueRouting = !e.CanExecute;
        }
        #endregion

        #region PrintCommand

        /// <summary>
        /// Follows the button's visibility only; whether printing can run also depends on
        /// IsEnabled, checked in OnPrintExecute.
        /// </summary>
        private void CanPrintExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = (this.printButton.Visibility == Visibility.Visible);
            }
            e.ContinueRouting = !e.CanExecute;
        }

        #endregion

        #region LastPageCommand
        private void OnMoveToPageLast(object sender, ExecutedRoutedEventArgs e)
        {
            this.MovePage(PageCount);
        }
        #endregion

        #region NextPageCommand
        private void OnMoveToPageNext(object sender, ExecutedRoutedEventArgs e)
        {
            this.MovePage(CurrentPage + 1);
        }
        #endregion

        #region PreviousPageCommand
        private void OnMoveToPagePrevious(object sender, ExecutedRoutedEventArgs e)
        {
            this.MovePage(CurrentPage - 1);
        }
        #endregion

        #region FirstPageCommand
        private void OnMoveToPageFirst(object sender, ExecutedRoutedEventArgs e)
        {
            this.MovePage(1);
        }
        #endregion

        #region ZoomToHeightCommand
        private void OnZoomToHeight(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewer.ZoomToHeight();
        }
        #endregion

        #region ZoomToWidthCommand
        private void OnZoomToWidth(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewer.ZoomToWidth();
        }
        #endregion

        #region ZoomExtentCommand

        private void OnZoomExtent(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewer.ZoomExtent();
        }
        #endregion

        #region ZoomOutCommand
        private void OnZoomOut(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewer.ZoomOut();
        }
        #endregion

        #region ZoomInCommand
        private void OnZoomIn(object sender, ExecutedRoutedEventArgs e)
        {
            this.viewer.ZoomIn();
        }
        #endregion

        #region CanZoomCommand
        /// <summary>
        /// Zoom needs a page chosen, so it stays disabled while CurrentPage is 0, before the first
        /// ChangePageData.
        /// </summary>
        private void CanZoom(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.IsInitialized)
            {
                e.CanExecute = CurrentPage > 0;
            }
            e.ContinueRouting = !e.CanExecute;
        }
        #endregion

        #region PrintCommand

        /// <summary>
        /// Prints the on-demand preview list if there is one and then raises PrintExecute so the
        /// owner can print too.
        /// </summary>
        private void OnPrintExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The print button is disabled while a stream is being parsed, so a print request
            // during parsing does nothing.
            if (this.printButton.IsEnabled)
            {
                // プレビューデータの印刷処理を行います
                if (previewImages.PreviewList != null)
                {
                    this.previewImages.PreviewList.Print();
                }

                if (this.PrintExecute != null)
                {
                    this.PrintExecute(this, new PrintEventArgs(this));
                }
            }
        }

        #endregion

        private void OnClose(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        /// <summary>
        /// ウィンドウが閉じられた時に CommandBindings のバインディングをクリア
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            // The flag is raised before anything is torn down so late worker or parser callbacks
            // see the window as closed.
            _IsClosed = true;
            if (worker != null)
            {
                if (worker.IsBusy)
                {
                    worker.CancelAsync();
                }
                worker.Dispose();
            }
            if(this._DataParser!=null)

            {
                // Stops a stream parse still running so it does not keep adding pages to a
                // container about to be disposed.
                this._DataParser.AbortParseThread();
            }
                
            // Released before the command bindings and the viewer; the flag decides whether the
            // print images go with it.
            this.previewImages.Dispose(this.IsDisposePrintImages);
            this.CommandBindings.Clear();
            this.viewer.Dispose();
        }

        private void pageNumberbox_PageNumberChanged(object sender, PageNumberChangedEventArgs e)
        {
            MovePage(e.PageNumber);
        }

        private void viewer_RateChanged(object sender, RateChangedEventArgs e)
        {
            // e.Rate is a fraction, e.g. 1.25, which the button shows and ZoomRate keeps as 125
            // percent.
            this.zoomRateButton.ZoomRate = e.Rate;
            this.ZoomRate = this.zoomRateButton.ZoomRate * 100;
        }

        private void zoomRateButton_RateChanged(object sender, RateChangedEventArgs e)
        {
            // Rounds the chosen rate to a whole percent, e.g. 1.256 becomes 125.6, formatted as
            // "126" and parsed back to 126, then applies it.
            this.ZoomRate = double.Parse((e.Rate * 100).ToString("##0"));
            this.viewer.ZoomToPercent(this.ZoomRate);
        }

        #region PreviewImages_PropertyChanged
        private void PreviewImages_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("PageCount"))
            {
                // The container may report from a parser or worker thread, so the update is sent
                // to the dispatcher with Invoke, which waits until PageCountChanged has run.
                if (this.Dispatcher.CheckAccess())
                {
                    this.PageCountChanged();
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherInvokeDelegate(this.PageCountChanged));
                }
            }
        }
        #endregion

        #region chkAntiAliasing_Click

        /// <summary>
        /// アンチエイリアスのチェックボタンがクリック
        /// </summary>
        private void chkAntiAliasing_Click(object sender, RoutedEventArgs e)
        {
            if (this.viewer == null)
            {
                return;
            }

            // The same mapping is reapplied in SetViewData each time a page is shown.
            this.viewer.SmoothingMode = this.toggleAliasing.IsChecked.Value ? SmoothingMode.HighQuality : SmoothingMode.None;
        }
        #endregion

        #region SetViewData
        private void SetViewData()
        {

            // Scrolls the viewer back to its origin so every newly shown page starts at its top
            // left.
            this.viewer.Move(0, 0, true);
           
            this.pageNumberbox.CurrentPageNumber = this.CurrentPage;
            this.pageNumberbox.PageCount = this.PageCount;
            this.textHeader.Text = GetHeaderString();

            // カスタムページタイトルを取得
            string customWindowTitle = string.Empty;
            if (previewImages.PreviewList != null)
            {
                // The list is indexed from 0, so page 3 asks for index 2.
                customWindowTitle = previewImages.PreviewList.GetCustomWindowTitle(this.CurrentPage - 1);
            }

            // カスタムページタイトルが無ければ自動生成
            if (string.IsNullOrEmpty(customWindowTitle))
            {
                // Without a custom title the title is the document name, or the preview resource
                // text, plus the page, e.g. "Report[3]".
                this.Title = string.Format
                (
                    "{0}[{1}]",
                    (!string.IsNullOrEmpty(this.DocumentName) ? this.DocumentName : Properties.Resources.Text_Preview),
                    this.CurrentPage
                );
            }
            else
            {
                this.Title = customWindowTitle;
            }

            this.viewer.SmoothingMode = this.toggleAliasing.IsChecked.Value ? SmoothingMode.HighQuality : SmoothingMode.None;
            this.viewer.ZoomToPercent(this.ZoomRate);
            // CurrentPage has changed, so WPF is asked to run the CanExecute handlers again and
            // update the page and zoom buttons.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Joins the current page's type, paper size, paper name, orientation and print surface,
        /// each with its own format string; with no page data the header is empty.
        /// </summary>
        private string GetHeaderString()
        {
            StringBuilder sb = new StringBuilder();

            if (viewer.CurrentPageData != null)
            {
                sb.Append(viewer.CurrentPageData.GetDataType("{0} / "));
                sb.Append(viewer.CurrentPageData.GetPaperSize("{0} x {1}mm"));
                sb.Append(viewer.CurrentPageData.GetPaperSizeName("  {0}"));
                sb.Append(viewer.CurrentPageData.GetPaperOrientation("  {0}"));
                sb.Append(viewer.CurrentPageData.GetPrintSurface("  {0}"));
            }

            return sb.ToString();
        }
        #endregion

        #region HasPreviewData
        /// <summary>
        /// True when the container already holds drawing data for the 1-based page.
        /// </summary>
        private Boolean HasPreviewData(Int32 pageNumber)
        {
            return (null != previewImages.GetPreviewData(pageNumber));
        }
        /// <summary>
        /// Defaults to true, so a missing list or a page past the list's end counts as having raw
        /// data; e.g. page 5 with a list of 3 items returns true.
        /// </summary>
        private bool HasRawData(int pageNumber)
        {
            bool result = true;

            if (this.previewImages.PreviewList != null &&
                this.previewImages.PreviewList.Count > (pageNumber - 1))
            {
                result = (this.previewImages.PreviewList[pageNumber - 1].RawData != null);
            }

            return result;
        }
        #endregion

        #region MovePage
        /// <summary>
        /// Accepts pages from 0 to PageCount; anything outside is ignored without a message.
        /// </summary>
        private void MovePage(Int32 pageNumber)
        {
            //変更するページが、ページ数を上回っているときは、処理を終了
            if (pageNumber < 0 || pageNumber > PageCount)
            {
                return;
            }

            // Loading itself is asynchronous; this returns before the page is shown.
            ChangePageData(pageNumber);
        }
        #endregion

        #region ChangePageData
        private void ChangePageData(Int32 newPageNumber)
        {
            // A request made while a load is running is dropped, not queued.
            if (worker == null || worker.IsBusy)
            {
                return;
            }

            this.ShowWaitingAnimation();
            Mouse.OverrideCursor = Cursors.Wait;
            this.main.IsEnabled = false;
            // CurrentPage is set before the worker starts because worker_DoWork reads it instead
            // of the worker argument.
            this.CurrentPage = newPageNumber;
            // The UI stays disabled with a wait cursor until worker_RunWorkerCompleted re-enables
            // it.
            worker.RunWorkerAsync(newPageNumber);
        }
        #endregion

        /// <summary>
        /// Runs on a background thread and loads only pages the container lacks, and only when an
        /// on-demand list exists.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // こちらに対象の描画データが読み込まれていなかったら取得する。
            if (previewImages.PreviewList != null && !this.HasPreviewData(this.CurrentPage))
            {
                // The loaded data is stored back into the list at the 0-based index of
                // CurrentPage.
                this.previewImages.PreviewList[this.CurrentPage - 1] = previewImages.PreviewList.LoadData(this.CurrentPage - 1);
            }
            // Reports cancellation so the completion handler sees Cancelled after Window_Closed
            // called CancelAsync.
            e.Cancel = this.worker.CancellationPending;
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cursor, animation and main panel are restored before the cancel check, so the UI
            // is never left locked.
            this.main.IsEnabled = true;
            Mouse.OverrideCursor = null;
            this.HideWaitingAnimation();

            // After cancel or close nothing else is touched, since the viewer may already be
            // disposed.
            if (e.Cancelled || _IsClosed)
            {
                return;
            }
            if (e.Error != null)
            {
                // A load error is shown with the application's main window title as caption, and
                // the page shown is not switched.
                MessageBox.Show(e.Error.Message, System.Windows.Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else if (this.HasRawData(this.CurrentPage))
            {
                // The container is moved to the new page and its data handed to the viewer.
                this.previewImages.CurrentPageNumber = this.CurrentPage;
                this.viewer.CurrentPageData = this.previewImages.CurrentPageData;
            }

            // The header, title and zoom are refreshed even after an error, and the viewer is
            // replaced by the reload panel when the page has no data.
            this.SetViewData();
            this.SwitchControl(this.HasPreviewData(this.CurrentPage));
        }

        /// <summary>
        /// Shows the viewer when the page has data and otherwise the panel whose reload button
        /// tries the load again.
        /// </summary>
        private void SwitchControl(bool isViewerVisible)
        {
            if (isViewerVisible)
            {
                this.viewer.Visibility = System.Windows.Visibility.Visible;
                this.gridReload.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                this.viewer.Visibility = System.Windows.Visibility.Hidden;
                this.gridReload.Visibility = System.Windows.Visibility.Visible;
            }
        }

        #region DispatcherInvokeDelegate
        private delegate void DispatcherInvokeDelegate();

        /// <summary>
        /// Keeps the page box's total in step and opens the first page when the first data arrives,
        /// which for a streamed parse is as soon as the first page has been parsed.
        /// </summary>
        private void PageCountChanged()
        {
            this.pageNumberbox.PageCount = this.previewImages.PageCount;

            // Runs only while no page is shown yet, so later pages arriving do not move the view.
            if (this.CurrentPage < 1 && this.previewImages.PageCount > 0)
            {
                this.ChangePageData( firstPageNumber);
                if (this.ZoomRate > 0)
                {
                    this.viewer.ZoomToPercent(this.ZoomRate);
                }
                else
                {
                    this.viewer.InitializeViewSize();
                }
            }
        }
        #endregion


        /// <summary>
        /// Loads the current page again, which repeats the on-demand load when that page still has
        /// no data.
        /// </summary>
        private void reloadButton_Click(object sender, RoutedEventArgs e)
        {
            this.ChangePageData(this.CurrentPage);
        }

        #region ToolBar_SizeChanged
        private void ToolBar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.pageNumberbox.Refresh();
        }
        #endregion


        #region PopupVisibleChanged
        /// <summary>
        /// Tells the viewer which popup is open, keyed by the type of the button that raised the
        /// event.
        /// </summary>
        private void PopupVisibleChanged(object sender, PopupVisibleChangedEventArgs e)
        {
            if(sender is ZoomRateButton)
            {
                viewer.IsVisibleZoomPopup = e.IsVisible;
            }
            else if (sender is PageNumberButton)
            {
                viewer.IsVisiblePageJumpPopup = e.IsVisible;
            }
        }
        #endregion

        /// <summary>
        /// プレビューウィンドウを表示
        /// </summary>
        public new void Show()
        {
            // Starts loading the first page before the window appears when an on-demand list was
            // given; as this hides Window.Show, it runs only when called through a PreviewWindow
            // reference.
            if (this.previewImages.PreviewList != null)
            {
                this.ChangePageData( firstPageNumber);
            }

            if (this.ZoomRate > 0)
            {
                this.viewer.ZoomToPercent(this.ZoomRate);
            }
            base.Show();
        }

        /// <summary>
        /// プレビューウィンドウをダイアログ表示
        /// </summary>
        public new void ShowDialog()
        {
            // Same preparation as Show, with the window then shown modally.
            if (this.previewImages.PreviewList != null)
            {
                this.ChangePageData(firstPageNumber);
            }

            if (this.ZoomRate > 0)
            {
                this.viewer.ZoomToPercent(this.ZoomRate);
            }
            base.ShowDialog();
        }

        /// <summary>
        /// 描画データとして設定
        /// </summary>
        /// <param name="printDatas">描画データ</param>
        /// <param name="pageNumber">ページ番号</param>
        public void SetPreviewData(IPrintData[] printDatas, int pageNumber)
        {
            // A null or empty array is rejected before anything is added.
            if (printDatas == null || printDatas.Length < 1)
            {
                throw new ArgumentException("printDatas");
            }

            // 正常性チェック
            int ix = 0;
            foreach (IPrintData x in printDatas)
            {
                if (x.DataType != Data.Types.DataType.Emf && x.DataType != Data.Types.DataType.EmfPlus)
                {
                    throw new ArgumentException("Invalid Data type", "printDatas");
                }
                // Pages are numbered from pageNumber upward, e.g. pageNumber 3 with two items
                // gives pages 3 and 4; if a later item has the wrong type, earlier ones stay
                // added.
                this.previewImages.AddPreviewData(new PreviewImage(pageNumber + ix, (Data.Emf) x));
                ix++;
            }
            this.ChangePageData(pageNumber);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// バイナリデータから描画データへ設定
        /// </summary>
        /// <param name="buffer">描画データ</param>
        /// <param name="pageNumber">ページ番号</param>
        public void SetPreviewData(byte[] buffer, int pageNumber)
        {
            // Parses the whole buffer on the calling thread, unlike the stream overload.
            _DataParser = new PrintDataParser(buffer, null);

            try
            {
                foreach (IPrintData prtData in _DataParser.DoParse())
                {
                    if (!(prtData is Data.Emf || prtData is Data.EmfPlus))
                    {
                        throw new ArgumentException("data type");
                    }
                    // Each parsed item takes the next page number, starting at pageNumber.
                    this.previewImages.AddPreviewData(new PreviewImage(pageNumber++, (Data.Emf) prtData));
                }
            }
            finally
            {
                // The parser is closed and cleared even when a bad type throws, so Window_Closed
                // finds no parser to abort.
                _DataParser.Close();
                _DataParser = null;
            }
        }

        public void SetPreviewData(Stream stream, Int32 pageNumber)
        {
            // Uncompressed data is allowed and no logger is used.
            this.SetPreviewData(stream, pageNumber, true);
        }

        public void SetPreviewData(Stream stream, Int32 pageNumber, bool allowNonCompressData)
        {
            // Passes a null logger to the full overload.
            this.SetPreviewData(stream, pageNumber, allowNonCompressData, null);
        }

        public void SetPreviewData(Stream stream, Int32 pageNumber, bool allowNonCompressData, ILogger logger)
        {
            // Marks the window busy on the UI thread first: the waiting animation shows and
            // printing is disabled until DataParseCompleted.
            if (this.Dispatcher.CheckAccess())
            {
                this.DataParseStart();
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherInvokeDelegate(this.DataParseStart));
            }

            try
            {
                _DataParser = new PrintDataParser(stream, logger);
                // Raw data is refused, and uncompressed data is refused when allowNonCompressData
                // is false.
                if (_DataParser.Type == Data.Types.DataType.RawData)
                {
                    throw new InvalidDataException("Not EMF Data");
                }
                if (!allowNonCompressData && !_DataParser.IsCompressData)
                {
                    throw new InvalidDataException("Uncompress Data");
                }

                // Handlers are attached before parsing starts so no page or finish event is
                // missed.
                this._DataParser.Parsed += new EventHandler<PrintDataParsedEventArgs>(this.PreviewDataParsed);
                this._DataParser.ParseFinished += new EventHandler<PrintDataParseFinishedEventArgs>(this.PreviewDataParseFinished);
                this._DataParser.PageNumber = pageNumber;
                // Starts the parse and returns; pages then arrive through PreviewDataParsed and
                // the end through PreviewDataParseFinished.
                this._DataParser.DoParseThread();
            }
            catch (Exception ex)
            {
                // On any failure the parser is closed and the busy state undone without a message
                // box, then the exception is thrown again to the caller.
                if (_DataParser != null)
                {
                    _DataParser.Close();
                }
                if (this.Dispatcher.CheckAccess())
                {
                    this.DataParseCompleted(null);
                }
                else
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherInvokeWithMessageDelegate(this.DataParseCompleted), (string)null);
                }
                throw ex;
            }
        }

        private void PreviewDataParsed(object sender, PrintDataParsedEventArgs e)
        {
            // Stores each parsed page in the container under the page number the parser reports.
            this.previewImages.AddPreviewData(new PreviewImage(e.PageNumber, (Data.Emf) e.PrintData));
            // Runs DataParseAdded on the UI thread and waits for it before the parser continues.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherInvokeDelegate(this.DataParseAdded));
        }

        private void PreviewDataParseFinished(object sender, PrintDataParseFinishedEventArgs e)
        {
            // A parse error is turned into a message shown as information, not thrown.
            string message = null;
            if (e.Exception != null)
            {
                message = e.Exception.Message;
            }

            // The parser closed is the one that raised the event, so it is closed even after
            // _DataParser was replaced or cleared.
            if (sender is PrintDataParser)
            {
                ((PrintDataParser)sender).Close();
            }

            if (this.Dispatcher.CheckAccess())
            {
                this.DataParseCompleted(message);
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new DispatcherInvokeWithMessageDelegate(this.DataParseCompleted), message);
            }
            // Clearing the field tells Window_Closed that no parse is left to abort.
            _DataParser = null;
        }

        public void ShowWaitingAnimation()
        {
            this.circle.Visibility = System.Windows.Visibility.Visible;
        }

        public void HideWaitingAnimation()
        {
            this.circle.Visibility = System.Windows.Visibility.Hidden;
        }

        private delegate void DispatcherInvokeWithMessageDelegate(string message);

        private void DataParseStart()
        {
            this.ShowWaitingAnimation();
            // Printing is disabled while a parse runs and re-enabled in DataParseCompleted.
            this.printButton.IsEnabled = false;
        }

        private void DataParseAdded()
        {
            // PageNumber進行中に、データがaddされ新ページに遷移ボタンが使用不可になった時に、
            // 移動可能になったら、遷移ボタン有効にする
            if (this.previewImages.PageCount > this.previewImages.CurrentPageNumber)
            {
                // E.g. page 2 shown and the count grows from 2 to 3; the next button was disabled,
                // so commands are queried again to enable it.
                if (!buttonPageNext.IsEnabled)
                {
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private void DataParseCompleted(string message)
        {
            // A message is shown only while the window is open; the busy state is undone either
            // way.
            if (!string.IsNullOrEmpty(message))
            {
                if (!this._IsClosed)
                {
                    MessageBox.Show(this, message, Properties.Resources.Text_Infomation, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            this.HideWaitingAnimation();
            this.printButton.IsEnabled = true;
            CommandManager.InvalidateRequerySuggested();
        }

        public void AddCustomButtons(System.Collections.Generic.IList<Button> buttons)
        {
            this.customButtonBar.ItemsSource = buttons;
            // An empty list hides the bar, which keeps its layout space because Hidden is used
            // rather than Collapsed.
            if (buttons.Count > 0)
            {
                this.customButtonBar.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.customButtonBar.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        public void ClearCustomButtons()
        {
            this.customButtonBar.ItemsSource = null;
            this.customButtonBar.Visibility = System.Windows.Visibility.Hidden;
        }

        public void UnRegistPrintCommand()
        {
            // Only the first binding for the print command is removed, after which the command is
            // no longer handled by this window.
            if (this.CommandBindings.Count > 0)
            {
                foreach (CommandBinding commandBinding in this.CommandBindings)
                {
                    if (commandBinding.Command is RoutedUICommand && ((RoutedUICommand) commandBinding.Command).Equals(Commands.Print))
                    {
                        this.CommandBindings.Remove(commandBinding);
                        // The loop stops right after removal so the changed collection is not
                        // enumerated further.
                        break;
                    }
                }
            }
        }
    }
}
