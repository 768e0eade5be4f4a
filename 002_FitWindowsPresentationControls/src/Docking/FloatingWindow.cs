/*
 * Hosts a floating DockingPanel tree in its own top-level window and keeps the window in step with
 * that tree. The constructor builds the root panel and subscribes to its tab, drag and clear
 * events. Once the window is loaded, a Win32 message hook takes over caption dragging and passes
 * it to the DockingManager, while location and size changes save the layout. AddDockContentList
 * and FindPanelFromContent walk a DockPath down the panel tree, creating or locating panels.
 * CheckTitleBarvisibility works out the title bars and window title again after each change to the
 * tree.
 */
namespace Fit.Windows.Presentation.Controls.Docking {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using Fit.Windows.Presentation.Controls.Docking;


    /// <summary>
    /// FloatingWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FloatingWindow : Window {
        /// <summary>
        /// Non-client mouse messages; the hook acts on presses and moves only when the hit-test
        /// code in wParam is HTCAPTION.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;//鼠标左键按下
        private const int WM_NCLBUTTONUP = 0xA2;//鼠标左键弹起
        private const int HTCAPTION = 2;
        private const int WM_SIZE = 0x5;
        private const int WM_NCMOUSEMOVE = 160;//鼠标移动
        private const int WM_NCLBUTTONDBLCLK = 0xA3;//双击
        private const int WM_NCRBUTTONDOWN = 0xA4;//右键按下
        private const int WM_NCRBUTTONUP = 0xA5;//右键弹起

        /// <summary>
        /// System command IDs compared against wParam in HookHandler; only SC_CLOSE and values from
        /// SC_SIZE_S to SC_SIZE_E are left unhandled.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;
        private const int SC_SIZE_S = 0xF001;//上
        private const int SC_SIZE_E = 0xF008;//下

        /// <summary>
        /// Screen point of the caption press; it is reset to the origin when the drag is handed off
        /// or the button is released.
        /// </summary>
        private Point startPoint = new Point(0, 0);
        /// <summary>
        /// Starts true and is read and written only through IsHidden; nothing in this class changes
        /// it.
        /// </summary>
        private bool isHidden = true;

        /// <summary>
        /// 是否被隐藏
        /// </summary>
        public bool IsHidden {
            get { return isHidden; }
            set { isHidden = value; }
        }
        private bool isMultiPanel;//是否有子面板
        /// <summary>
        /// 序列号
        /// </summary>
        private readonly int sequence;
        /// <summary>
        /// Set by a left press on the caption and cleared by the first caption mouse move that
        /// starts the managed drag, so StartDrag runs once per press.
        /// </summary>
        private bool isDrag;//是否拖动窗口
        /// <summary>
        /// 面板，resizer等控件排列父面板
        /// </summary>
        private readonly DockingPanel dockingPanel;

        /// <summary>
        /// 不为空时支持窗口拖动，resizer等控件
        /// </summary>
        private readonly DockingManager dockingManager;
        /// <summary>
        /// 内容面板
        /// </summary>
        public DockingPanel DockingPanel {
            get { return dockingPanel; }
        }

        /// <summary>
        /// Hook registration made in Window_Loaded, after the window has a native handle.
        /// </summary>
        private HwndSource _hwndSource;
        private HwndSourceHook _wndProcHandler;

        /// <summary>
        /// 浮动面板的Location
        /// </summary>
        public Point InnerLocation {
            // Screen coordinates of the panel's top-left corner, rather than the window's outer
            // Left/Top.
            get { return dockingPanel.PointToScreen(new Point(0, 0)); }
        }
        /// <summary>
        /// 序列号
        /// </summary>
        public int Sequence {
            get { return sequence; }
        }
        /// <summary>
        /// 浮动面板的size
        /// </summary>
        public Size InnerSize {
            get { return new Size(dockingPanel.ActualWidth, dockingPanel.ActualHeight); }
        }


        /// <summary>
        /// 布置为浮动窗口触发
        /// </summary>
        public event EventHandler<DockingDragFloatingEventArgs> DockingTypeFloatingToFloating;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dock">根面板的dock</param>
        /// <param name="sequence">序列号</param>
        /// <param name="dockingManager">浮动控件所属的DockingManager</param>
        public FloatingWindow(Dock dock, int sequence, DockingManager dockingManager) {

            InitializeComponent();
            this.sequence = sequence;
            dockingPanel = new DockingPanel(dock, sequence, DockingType.Floating);
            // These handlers keep the window in step with its panel: a tab change retitles it, a
            // drag out of it may flatten the tree, and clearing the panel closes the window.
            dockingPanel.DockingTabSelectChanged += new EventHandler<DockingTabSelectChangedArgs>(dockingTabControl_DockingTabSelectChanged);
            dockingPanel.DockingTypeToVisibleToFloating += new EventHandler<DockingDragFloatingEventArgs>(dockingTabControl_DragStart);
            dockingPanel.ClearDockGridPanel += new EventHandler(dockingPanel_ClearDockGridPanel);
            Content = dockingPanel;
            // When this is null, caption presses are not intercepted, so the window moves by the
            // default system drag.
            this.dockingManager = dockingManager;
            dockingPanel.SetDockPath();
        }




        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // The native handle exists only once the window has been created, which is why the
            // hook is added here rather than in the constructor.
            WindowInteropHelper helper = new WindowInteropHelper(this);

            _hwndSource = HwndSource.FromHwnd(helper.Handle);
            _wndProcHandler = new HwndSourceHook(HookHandler);

            _hwndSource.AddHook(_wndProcHandler);

            // Records the starting position and size, so a layout is stored even if the window
            // never moves.
            SaveLayout();
        }

        private IntPtr HookHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            handled = false;


            switch (msg) {
                case WM_NCLBUTTONDOWN:
                    // Marking the press handled stops the default move loop, which leaves the move
                    // to the DockingManager.
                    if (dockingManager != null && wParam.ToInt32() == HTCAPTION) {
                        isDrag = true;
                        //当前浮动Window的启始位置
                        short xPos = (short)((int)lParam.ToInt64());
                        // lParam packs screen x in the low 16 bits and y in the next 16. The short
                        // casts keep negative values, e.g. 0x00C8FFF6 gives x = -10, y = 200.
                        short yPos = (short)((int)lParam.ToInt64() >> 16);
                        startPoint = new Point(xPos, yPos);

                        handled = true;
                    }
                    break;
                case WM_NCMOUSEMOVE:
                    if (dockingManager != null && wParam.ToInt32() == HTCAPTION) {
                        if (isDrag) {
                            short xPos = (short)((int)lParam.ToInt64());
                            short yPos = (short)((int)lParam.ToInt64() >> 16);

                            // Passes the cursor's screen point and its offset inside the window,
                            // e.g. cursor (300, 120) with Left 250 and Top 100 gives offset (50,
                            // 20).
                            dockingManager.StartDrag(this, new Point(xPos, yPos), new Point(xPos - this.Left, yPos - this.Top));

                            //拖放完成
                            isDrag = false;
                            startPoint = new Point(0, 0);
                        }
                        handled = true;
                    }
                    break;
                case WM_NCLBUTTONUP:
                    // Not marked handled, so default processing goes on; this only resets the drag
                    // state.
                    isDrag = false;
                    startPoint = new Point(0, 0);
                    break;
                // Swallowing double-click and right-button caption messages stops their default
                // non-client behaviour from running.
                case WM_NCLBUTTONDBLCLK:
                    handled = true;
                    break;
                case WM_NCRBUTTONDOWN:
                    handled = true;
                    break;
                case WM_NCRBUTTONUP:
                    handled = true;
                    break;
                case WM_SYSCOMMAND:
                    // Every system command except close and the SC_SIZE_S..SC_SIZE_E range is
                    // marked handled, so system-menu commands such as move, minimize or maximize
                    // do nothing.
                    if (wParam.ToInt32() != SC_CLOSE) {
                        if (!(wParam.ToInt32() >= SC_SIZE_S && wParam.ToInt32() <= SC_SIZE_E)) {
                            handled = true;
                        }
                    }
                    break;
            }


            // Zero in all cases; whether Windows uses it depends on handled.
            return IntPtr.Zero;
        }


        /// <summary>
        /// 判断TitleBar的可见性
        /// </summary>
        public void CheckTitleBarvisibility() {
            // The window title stays empty when the tree is split, because SetTitlevisibility
            // fills title only for Collapsed.
            isMultiPanel = HasMultiPanel(dockingPanel);
            Visibility titleVisibility;
            string title = string.Empty;
            if (isMultiPanel) {
                titleVisibility = Visibility.Visible;
            }
            else {
                titleVisibility = Visibility.Collapsed;
            }
            SetTitlevisibility(dockingPanel, titleVisibility, ref title);
            Title = title;
        }

        /// <summary>
        /// 递归设置面板标题的可见性
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="visibility"></param>
        /// <param name="title"></param>
        private static void SetTitlevisibility(DockingPanel panel, Visibility visibility, ref string title) {
            // Children are visited before the panel itself. With collapsed title bars, the title
            // therefore comes from the last panel with contents in this post-order walk, and the
            // root wins when it holds any.
            foreach (DockingPanel child in panel.ChildPanels) {
                SetTitlevisibility(child, visibility, ref title);
            }

            panel.DockingTabControl.TitleBarVisibility = visibility;

            if (panel.DockingTabControl.DockingContents.Contents.Count > 0 && visibility.Equals(Visibility.Collapsed)) {
                title = ((DockingContent)panel.DockingTabControl.DockTabControl.SelectedItem).Title;
            }
        }

        /// <summary>
        /// 根据父面板判断是否为子面板(这里是递归算法)
        /// </summary>
        /// <param name="panel"></param>
        /// <returns></returns>
        private static bool HasMultiPanel(DockingPanel panel) {
            bool result = false;

            // True as soon as any panel in the tree has exactly two children. A root with one
            // child that has two children returns true through the recursion, while a chain of
            // single children returns false.
            if (panel.ChildPanels.Count.Equals(2)) {
                result = true;
            }
            else {
                foreach (DockingPanel child in panel.ChildPanels) {
                    result = HasMultiPanel(child);
                    if (result)
                        break;
                }
            }
            return result;

        }

        private void dockingTabControl_DockingTabSelectChanged(object sender, DockingTabSelectChangedArgs e) {
            // When the tree is split, each tab strip shows its own title bar, so the window title
            // is cleared; otherwise the selected tab's title becomes the window title.
            isMultiPanel = HasMultiPanel(dockingPanel);
            if (isMultiPanel) {
                Title = string.Empty;
            }
            else {
                Title = e.Title;
            }
        }

        private void dockingTabControl_DragStart(object sender, DockingDragFloatingEventArgs e) {
            // Listeners run before the tree is inspected and possibly flattened.
            if (DockingTypeFloatingToFloating != null) {
                DockingTypeFloatingToFloating(this, e);
            }
            CheckTitleBarvisibility();
            // With no split left but child panels still under the root, and exactly one panel in
            // the tree holding contents, those contents are wrapped in a new DockingContents and
            // inserted into the root, and the root's first child is removed. GetPanels also
            // reassigns the root's own Dock and refreshes dock paths.
            if (!isMultiPanel && dockingPanel.ChildPanels.Count > 0) {
                List<DockingPanel> tabpanels = GetPanels(dockingPanel.Dock);
                DockingContents child;
                if (tabpanels.Count.Equals(1)) {
                    child = new DockingContents(tabpanels[0].DockingTabControl.DockingContents);
                    dockingPanel.InsertContents(child);
                    dockingPanel.RemoveDockingPanel(dockingPanel.ChildPanels[0]);
                }

            }
        }

        /// <summary>
        /// 清除FloatingWindow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dockingPanel_ClearDockGridPanel(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// 位置改变保存布局
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_LocationChanged(object sender, EventArgs e) {
            SaveLayout();
        }
        /// <summary>
        /// 大小改变保存布局
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            SaveLayout();
        }

        private void Window_Closing(object sender, CancelEventArgs e) {

        }

        /// <summary>
        /// (递归算法)获取root下对应Dock集合
        /// </summary>
        /// <param name="panel"></param>
        /// <param name="dock"></param>
        /// <param name="panels"></param>
        private static void GetPanels(DockingPanel panel, Dock dock, ref List<DockingPanel> panels) {
            // Pre-order walk that refreshes each panel's dock path on the way and collects only
            // panels whose tab control holds contents.
            panel.SetDockPath();
            if (panel.DockingTabControl.DockingContents.Contents.Count > 0) {
                panels.Add(panel);
            }
            foreach (DockingPanel child in panel.ChildPanels) {
                GetPanels(child, dock, ref panels);
            }
        }






        /// <summary>
        /// 获取FloatingWindow中存储的DockingContent对应的DockingPanel
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public DockingPanel FindPanelFromContent(DockingContent content) {
            DockingPanel result;

            // DockPath[0] stands for the root, so a one-entry path maps to the root and the lookup
            // starts at index 1; e.g. [Left, Top, Right] picks the root's Top child, then that
            // panel's Right child.
            if (content.DockingLayout.DockPath.Count > 1) {
                DockingPanel panel = dockingPanel;
                for (int i = 1; i < content.DockingLayout.DockPath.Count; i++) {
                    bool find = false;
                    foreach (DockingPanel child in panel.ChildPanels) {
                        if (child.Dock.Equals(content.DockingLayout.DockPath[i])) {
                            panel = child;
                            find = true;
                            break;

                        }
                    }
                    // A missing step yields null rather than the deepest panel reached.
                    if (!find) {
                        panel = null;
                        break;
                    }

                }
                result = panel;
            }
            else {
                result = dockingPanel;
            }
            return result;

        }

        /// <summary>
        /// 存储布局
        /// </summary>
        public void SaveLayout() {
            // Stores the root panel's current size and the window's outer Left/Top into the root's
            // contents.
            dockingPanel.DockingTabControl.DockingContents.Width = dockingPanel.ActualWidth;
            dockingPanel.DockingTabControl.DockingContents.Height = dockingPanel.ActualHeight;
            dockingPanel.DockingTabControl.DockingContents.SetContentLayout(new Point(Left, Top));
        }

        public DockingPanel AddDockContentList(DockingContents dockingContents) {
            DockingPanel panel = dockingPanel;
            // A one-entry path puts the contents straight into the root.
            if (dockingContents.DockPath.Count.Equals(1)) {
                panel.AddContentList(dockingContents);
            }
            else {
                // Walks the path as FindPanelFromContent does but builds missing panels. An
                // intermediate gap gets an empty DockingContents with the root's sequence and the
                // requested size. The last step adds the contents to the matching panel or creates
                // a panel that holds them. After a panel is created, later steps search its
                // children.
                for (int i = 1; i < dockingContents.DockPath.Count; i++) {
                    bool find = false;
                    foreach (DockingPanel child in panel.ChildPanels) {
                        if (child.Dock.Equals(dockingContents.DockPath[i])) {
                            panel = child;
                            find = true;
                            break;
                        }
                    }

                    if (i == (dockingContents.DockPath.Count - 1)) {
                        if (!find) {
                            panel = panel.AddDockingPanel(dockingContents.DockPath[i], dockingContents);
                        }
                        else {
                            panel.AddContentList(dockingContents);
                        }
                    }
                    else if (!find) {
                        DockingContents contents = new DockingContents();
                        contents.Sequence = dockingPanel.Sequence;
                        contents.Width = dockingContents.Width;
                        contents.Height = dockingContents.Height;
                        panel = panel.AddDockingPanel(dockingContents.DockPath[i], contents);
                    }
                }
            }

            // The tree may now have a split, so title bars and the window title are recomputed
            // before the target panel is returned.
            CheckTitleBarvisibility();

            return panel;
        }


        public List<DockingPanel> GetPanels(Dock dock) {
            List<DockingPanel> panels = new List<DockingPanel>();
            // Reassigns the root's Dock before the walk, which also refreshes every panel's dock
            // path.
            dockingPanel.Dock = dock;
            GetPanels(dockingPanel, dock, ref panels);
            return panels;
        }
    }
}
