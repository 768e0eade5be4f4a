using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// Hub of the docking framework. It lays out, from the outside in, the auto-hide strips of the
    /// four edges, the docked panes and the document area, and it owns the floating windows, the
    /// open fly-out and the drag. Its Contents are placed from their DockingLayout when it loads;
    /// WriteLayout and ReadLayout save and restore that layout as XML.
    /// </summary>
    [ContentProperty("Contents")]
    public class DockingManager : UserControl
    {
        #region Members
        // Passed by ref to the layout XML manager, which reads into them in place.
        private List<DockingContent> dockingContents = new List<DockingContent>();
        private DockIndexManager dockIndexManager = new DockIndexManager();
        private List<ActivateTabIndex> activateTabIndexList = new List<ActivateTabIndex>();
        private readonly DockingLayoutXMLManager dockingLayoutXMLManager;

        private readonly DragServices dragServices;

        /// <summary>
        /// Auto-hide strips outside, innerGrid inside them.
        /// </summary>
        private readonly DockPanel rootPanel = new DockPanel();
        /// <summary>
        /// The area inside the strips: the docked panes and the document, with the fly-out on top.
        /// </summary>
        private readonly Grid innerGrid = new Grid();
        /// <summary>
        /// Docked panes from the outside in, the document panel last so it fills the rest.
        /// </summary>
        private readonly DockPanel innerPanel = new DockPanel();
        private readonly DocumentPanel documentPanel;
        private readonly ContentControl documentHost = new ContentControl();

        private readonly Dictionary<Dock, DockingAutoHiddenTabPanel> autoHiddenTabPanels = new Dictionary<Dock, DockingAutoHiddenTabPanel>();
        private readonly List<DockingPane> dockingPanes = new List<DockingPane>();
        private readonly List<FloatingWindow> floatingWindows = new List<FloatingWindow>();
        private OverlayPanel overlayPanel;

        /// <summary>
        /// Next free sequence for a new pane or floating window; both share one numbering because a
        /// content's layout names either by its Sequence.
        /// </summary>
        private int nextSequence;
        private bool isLayoutApplied;

        private bool isDragging;
        private UIElement dragCaptureElement;
        #endregion

        #region Properties
        /// <summary>
        /// The contents this manager places, in the order the layout file lists them.
        /// </summary>
        public List<DockingContent> Contents
        {
            get { return dockingContents; }
        }

        /// <summary>
        /// What the document area in the middle shows.
        /// </summary>
        public object Document
        {
            get { return documentHost.Content; }
            set { documentHost.Content = value; }
        }

        public IDropSurface DocumentDropSurface
        {
            get { return documentPanel; }
        }

        /// <summary>
        /// Top left of the document area on the screen.
        /// </summary>
        public Point DocumentPosition
        {
            get { return documentPanel.PointToScreen(new Point(0, 0)); }
        }

        public Size DocumentSize
        {
            get { return new Size(documentPanel.ActualWidth, documentPanel.ActualHeight); }
        }

        /// <summary>
        /// Top left of the area inside the auto-hide strips, relative to this manager.
        /// </summary>
        public Point InnerPosition
        {
            get { return innerGrid.TranslatePoint(new Point(0, 0), this); }
        }

        public Size InnerSize
        {
            get { return new Size(innerGrid.ActualWidth, innerGrid.ActualHeight); }
        }

        public IEnumerable<FloatingWindow> FloatingWindows
        {
            get { return floatingWindows; }
        }
        #endregion

        #region Constructors
        public DockingManager()
        {
            documentPanel = new DocumentPanel(this);
            documentPanel.Children.Add(documentHost);

            // Top and bottom strips are added first, so they span the whole width.
            foreach (Dock dock in new[] { Dock.Top, Dock.Bottom, Dock.Left, Dock.Right })
            {
                DockingAutoHiddenTabPanel autoHiddenTabPanel = new DockingAutoHiddenTabPanel(dock);
                DockPanel.SetDock(autoHiddenTabPanel, dock);
                autoHiddenTabPanel.ShowOverlayPanel += new EventHandler<DockingTypeChangedEventArgs>(autoHiddenTabPanel_ShowOverlayPanel);
                autoHiddenTabPanel.AutoHiddenConetntList.CollectionChanged += new NotifyCollectionChangedEventHandler(AutoHiddenConetntList_CollectionChanged);
                autoHiddenTabPanels.Add(dock, autoHiddenTabPanel);
                rootPanel.Children.Add(autoHiddenTabPanel);
            }

            innerPanel.Children.Add(documentPanel);
            innerGrid.Children.Add(innerPanel);
            rootPanel.Children.Add(innerGrid);
            Content = rootPanel;

            dockingLayoutXMLManager = new DockingLayoutXMLManager(ref dockingContents, ref dockIndexManager, ref activateTabIndexList);

            dragServices = new DragServices(this);
            dragServices.DockingTypeFloatingToVisible += new EventHandler<DockingDropEventArgs>(dragServices_DockingTypeFloatingToVisible);

            MouseMove += new MouseEventHandler(Drag_MouseMove);
            MouseUp += new MouseButtonEventHandler(Drag_MouseUp);
            LostMouseCapture += new MouseEventHandler(Drag_LostMouseCapture);
            Loaded += new RoutedEventHandler(DockingManager_Loaded);
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Saves the layout of every content, the order and size of the docked panes and the
        /// selected tabs to an XML file.
        /// </summary>
        public bool WriteLayout(string filepath)
        {
            SaveLayout();
            return dockingLayoutXMLManager.WriteLayout(filepath);
        }

        /// <summary>
        /// Reads a layout written by WriteLayout and, once loaded, rebuilds the panes, strips and
        /// floating windows from it. Returns false, changing nothing, when the file is missing.
        /// </summary>
        public bool ReadLayout(string filepath)
        {
            bool isSucceeded = dockingLayoutXMLManager.ReadLayout(filepath);
            if (isSucceeded && IsLoaded)
                ApplyLayout();
            return isSucceeded;
        }

        /// <summary>
        /// A floating window hands its caption drag over here: it follows the pointer with drop
        /// guides until the button is released.
        /// </summary>
        public void StartDrag(FloatingWindow floatingWindow, Point point, Point offset)
        {
            SetHiddenAnimation();
            dragServices.StartDrag(floatingWindow, point, offset);
            // The button went down on the floating window, so that window takes the mouse.
            BeginDragCapture(floatingWindow);
        }

        /// <summary>
        /// Closes the open fly-out, sliding it back to its strip.
        /// </summary>
        public void SetHiddenAnimation()
        {
            if (overlayPanel == null)
                return;

            OverlayPanel panel = overlayPanel;
            overlayPanel = null;
            panel.CloseingPanel -= new EventHandler(overlayPanel_CloseingPanel);
            panel.DockingTypeAutoHiddenToVisible -= new EventHandler<DockingTypeChangedEventArgs>(overlayPanel_DockingTypeAutoHiddenToVisible);

            bool isLeftRight = panel.Dock.Equals(Dock.Left) || panel.Dock.Equals(Dock.Right);
            DoubleAnimation animation = new DoubleAnimation(isLeftRight ? panel.ActualWidth : panel.ActualHeight, 0, new Duration(TimeSpan.FromMilliseconds(150)));
            animation.Completed += (sender, e) => innerGrid.Children.Remove(panel);
            panel.BeginAnimation(isLeftRight ? WidthProperty : HeightProperty, animation);
        }
        #endregion

        #region Layout
        private void DockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded comes again each time the manager is re-attached; the layout is built once.
            if (!isLayoutApplied)
                ApplyLayout();
        }

        /// <summary>
        /// Takes every content out and places it again from its DockingLayout: docked panes in the
        /// saved order, auto-hidden groups on their strips, floating windows at their place, and
        /// the saved tabs selected. A content never placed goes docked at its DockingLayout.Dock,
        /// sharing one pane with the other new contents of that edge.
        /// </summary>
        private void ApplyLayout()
        {
            isLayoutApplied = true;
            ClearLayout();

            nextSequence = 0;
            foreach (DockingContent content in dockingContents)
            {
                content.VisibleChanged -= new EventHandler<DockingContentvisibleChangedEventArgs>(content_VisibleChanged);
                content.VisibleChanged += new EventHandler<DockingContentvisibleChangedEventArgs>(content_VisibleChanged);
                nextSequence = Math.Max(nextSequence, content.DockingLayout.Sequence + 1);
            }
            foreach (OrderItem item in dockIndexManager)
                nextSequence = Math.Max(nextSequence, item.Sequence + 1);

            Dictionary<Dock, int> newPaneSequences = new Dictionary<Dock, int>();
            Dictionary<Dock, int> newTabCounts = new Dictionary<Dock, int>();
            foreach (DockingContent content in dockingContents)
            {
                DockingLayout layout = content.DockingLayout;
                if (layout.Sequence < 0)
                {
                    if (!newPaneSequences.ContainsKey(layout.Dock))
                    {
                        newPaneSequences.Add(layout.Dock, nextSequence++);
                        newTabCounts.Add(layout.Dock, 0);
                    }
                    layout.Sequence = newPaneSequences[layout.Dock];
                    // Tabs keep the order of Contents.
                    layout.TabIndex = newTabCounts[layout.Dock]++;
                    if (layout.DockPath.Count.Equals(0))
                        layout.DockPath.Add(layout.Dock);
                }
                if (!layout.DockingType.Equals(DockingType.AutoHidden) && !layout.DockingType.Equals(DockingType.Floating))
                    layout.DockingType = DockingType.Visible;
            }

            List<DockingContent> shown = dockingContents.Where(content => content.Visible).ToList();

            // Docked panes, outermost first; panes the index does not know go innermost.
            List<int> paneSequences = shown.Where(content => content.DockingLayout.DockingType.Equals(DockingType.Visible))
                .Select(content => content.DockingLayout.Sequence).Distinct()
                .OrderBy(sequence => dockIndexManager[sequence] == null ? int.MaxValue : dockIndexManager[sequence].Order)
                .ThenBy(sequence => sequence).ToList();
            foreach (int sequence in paneSequences)
            {
                List<DockingContent> paneContents = shown.Where(content => content.DockingLayout.DockingType.Equals(DockingType.Visible) && content.DockingLayout.Sequence == sequence)
                    .OrderBy(content => content.DockingLayout.TabIndex).ToList();
                OrderItem item = dockIndexManager[sequence];
                DockingPane pane = CreateDockingPane(GetRootDock(paneContents[0].DockingLayout), sequence,
                    item == null ? Constants.DefaultSize : item.Size, innerPanel.Children.IndexOf(documentPanel));
                foreach (DockingContent content in paneContents)
                    pane.AddDockContent(content);
            }

            // Auto-hidden groups, by edge and group index.
            foreach (IGrouping<Dock, DockingContent> edge in shown.Where(content => content.DockingLayout.DockingType.Equals(DockingType.AutoHidden))
                .GroupBy(content => GetRootDock(content.DockingLayout)))
            {
                foreach (IGrouping<int, DockingContent> groupContents in edge.GroupBy(content => content.DockingLayout.TabGroupIndex).OrderBy(group => group.Key))
                {
                    DockingContents group = CreateContents(DockingType.AutoHidden, groupContents.First().DockingLayout);
                    foreach (DockingContent content in groupContents.OrderBy(content => content.DockingLayout.TabIndex))
                        group.Contents.Add(content);
                    autoHiddenTabPanels[edge.Key].AutoHiddenConetntList.Add(group);
                }
            }

            // Floating windows, one per sequence, each panel rebuilt along its dock path.
            foreach (IGrouping<int, DockingContent> windowContents in shown.Where(content => content.DockingLayout.DockingType.Equals(DockingType.Floating))
                .GroupBy(content => content.DockingLayout.Sequence))
            {
                DockingLayout first = windowContents.First().DockingLayout;
                FloatingWindow window = CreateFloatingWindow(GetRootDock(first), windowContents.Key);
                SetFloatingWindowBounds(window, first.Location, first.Size);
                foreach (IGrouping<string, DockingContent> panelContents in windowContents.GroupBy(content => String.Join(",", content.DockingLayout.DockPath))
                    .OrderBy(group => group.First().DockingLayout.DockPath.Count))
                {
                    DockingContents group = CreateContents(DockingType.Floating, panelContents.First().DockingLayout);
                    foreach (DockingContent content in panelContents.OrderBy(content => content.DockingLayout.TabIndex))
                        group.Contents.Add(content);
                    window.AddDockContentList(group);
                }
                window.Show();
            }

            // The saved tab of each panel is selected again.
            foreach (ActivateTabIndex activateTabIndex in activateTabIndexList)
            {
                foreach (DockingPanel root in dockingPanes.Where(pane => pane.PaneSequence == activateTabIndex.Sequence).Select(pane => pane.DockingPanel)
                    .Concat(floatingWindows.Where(window => window.Sequence == activateTabIndex.Sequence).Select(window => window.DockingPanel)))
                {
                    DockingPanel panel = FindPanel(root, activateTabIndex.DockPath);
                    if (panel != null && activateTabIndex.TabIndex >= 0 && activateTabIndex.TabIndex < panel.DockingTabControl.DockingContents.Contents.Count)
                        panel.DockingTabControl.DockTabControl.SelectedIndex = activateTabIndex.TabIndex;
                }
            }
        }

        /// <summary>
        /// Empties every pane, strip and floating window so each content can be placed again.
        /// </summary>
        private void ClearLayout()
        {
            SetHiddenAnimation();

            foreach (DockingPane pane in dockingPanes)
            {
                foreach (DockingPanel panel in GetAllPanels(pane.DockingPanel))
                    panel.DockingTabControl.DockingContents.Contents.Clear();
                innerPanel.Children.Remove(pane);
            }
            dockingPanes.Clear();

            foreach (FloatingWindow window in floatingWindows.ToList())
            {
                foreach (DockingPanel panel in GetAllPanels(window.DockingPanel))
                    panel.DockingTabControl.DockingContents.Contents.Clear();
                window.Close();
            }

            foreach (DockingAutoHiddenTabPanel autoHiddenTabPanel in autoHiddenTabPanels.Values)
                autoHiddenTabPanel.AutoHiddenConetntList.Clear();
        }

        /// <summary>
        /// Brings the contents' layouts, the pane order and the selected tabs up to date before
        /// they are written.
        /// </summary>
        private void SaveLayout()
        {
            dockIndexManager.Clear();
            activateTabIndexList.Clear();

            int order = 0;
            foreach (DockingPane pane in innerPanel.Children.OfType<DockingPane>())
            {
                OrderItem item = new OrderItem(pane.PaneSequence, order++);
                item.Size = new Size(pane.ActualWidth, pane.ActualHeight);
                dockIndexManager.Add(item);
                foreach (DockingPanel panel in GetAllPanels(pane.DockingPanel))
                    SavePanelLayout(panel, new Point(Double.NaN, Double.NaN));
            }

            foreach (FloatingWindow window in floatingWindows)
            {
                window.SaveLayout();
                // Panels below the root take the window's place too.
                foreach (DockingPanel panel in GetAllPanels(window.DockingPanel))
                    SavePanelLayout(panel, new Point(window.Left, window.Top));
            }

            foreach (DockingAutoHiddenTabPanel autoHiddenTabPanel in autoHiddenTabPanels.Values)
                autoHiddenTabPanel.SaveLayout();
        }

        private void SavePanelLayout(DockingPanel panel, Point location)
        {
            if (panel.DockingTabControl.DockingContents.Contents.Count.Equals(0))
                return;
            panel.DockingTabControl.DockingContents.SetContentLayout(location);
            activateTabIndexList.Add(new ActivateTabIndex(panel.Sequence, panel.ActiveTabIndex, new List<Dock>(panel.DockPath)));
        }
        #endregion

        #region Helpers
        private static Dock GetRootDock(DockingLayout layout)
        {
            return layout.DockPath.Count > 0 ? layout.DockPath[0] : layout.Dock;
        }

        private static Size GetSize(double width, double height)
        {
            return new Size(width > 0 ? width : Constants.DefaultSize.Width, height > 0 ? height : Constants.DefaultSize.Height);
        }

        /// <summary>
        /// An empty group carrying a content's sequence, size and dock path.
        /// </summary>
        private static DockingContents CreateContents(DockingType dockingType, DockingLayout layout)
        {
            Size size = GetSize(layout.Size.Width, layout.Size.Height);
            DockingContents contents = new DockingContents(dockingType) { Sequence = layout.Sequence, Width = size.Width, Height = size.Height };
            foreach (Dock dock in layout.DockPath)
                contents.DockPath.Add(dock);
            if (contents.DockPath.Count.Equals(0))
                contents.DockPath.Add(layout.Dock);
            return contents;
        }

        private static List<DockingPanel> GetAllPanels(DockingPanel root)
        {
            List<DockingPanel> panels = new List<DockingPanel>();
            panels.Add(root);
            for (int index = 0; index < panels.Count; index++)
                panels.AddRange(panels[index].ChildPanels);
            return panels;
        }

        /// <summary>
        /// Follows a dock path from the root (index 0) down the child panels; null when a level is
        /// missing.
        /// </summary>
        private static DockingPanel FindPanel(DockingPanel root, List<Dock> dockPath)
        {
            DockingPanel panel = root;
            for (int index = 1; index < dockPath.Count && panel != null; index++)
                panel = panel.ChildPanels.Find(child => child.Dock.Equals(dockPath[index]));
            return panel;
        }

        /// <summary>
        /// The panel that holds the content, looked up along its layout first; window is the
        /// floating window it is in, or null.
        /// </summary>
        private DockingPanel FindPanelFromContent(DockingContent content, out FloatingWindow window)
        {
            window = null;
            foreach (DockingPane pane in dockingPanes)
            {
                DockingPanel panel = pane.PaneSequence == content.DockingLayout.Sequence ? pane.FindPanelFromContent(content) : null;
                if (panel == null || !panel.DockingTabControl.DockingContents.Contents.Contains(content))
                    panel = GetAllPanels(pane.DockingPanel).Find(held => held.DockingTabControl.DockingContents.Contents.Contains(content));
                if (panel != null)
                    return panel;
            }
            foreach (FloatingWindow floatingWindow in floatingWindows)
            {
                DockingPanel panel = floatingWindow.Sequence == content.DockingLayout.Sequence ? floatingWindow.FindPanelFromContent(content) : null;
                if (panel == null || !panel.DockingTabControl.DockingContents.Contents.Contains(content))
                    panel = GetAllPanels(floatingWindow.DockingPanel).Find(held => held.DockingTabControl.DockingContents.Contents.Contains(content));
                if (panel != null)
                {
                    window = floatingWindow;
                    return panel;
                }
            }
            return null;
        }

        /// <summary>
        /// A pane at the given edge, inserted at index among the inner panel's children (0 is the
        /// outermost, the document panel's index the innermost), sized across its edge.
        /// </summary>
        private DockingPane CreateDockingPane(Dock dock, int sequence, Size size, int index)
        {
            DockingPane pane = new DockingPane(dock, sequence);
            size = GetSize(size.Width, size.Height);
            if (dock.Equals(Dock.Left) || dock.Equals(Dock.Right))
                pane.Width = size.Width;
            else
                pane.Height = size.Height;
            pane.ClearDockingPane += new EventHandler(dockingPane_ClearDockingPane);
            pane.DockingTypeToVisibleToFloating += new EventHandler<DockingDragFloatingEventArgs>(dockingPane_DockingTypeToVisibleToFloating);
            pane.DockingTypeVisibleToAutoHidden += new EventHandler<DockingTypeChangedEventArgs>(dockingPane_DockingTypeVisibleToAutoHidden);
            dockingPanes.Add(pane);
            innerPanel.Children.Insert(index, pane);
            return pane;
        }

        private FloatingWindow CreateFloatingWindow(Dock dock, int sequence)
        {
            FloatingWindow window = new FloatingWindow(dock, sequence, this);
            window.Owner = Window.GetWindow(this);
            window.WindowStyle = WindowStyle.ToolWindow;
            window.ShowInTaskbar = false;
            window.DockingTypeFloatingToFloating += new EventHandler<DockingDragFloatingEventArgs>(floatingWindow_DockingTypeFloatingToFloating);
            window.Closed += new EventHandler(floatingWindow_Closed);
            window.MouseMove += new MouseEventHandler(Drag_MouseMove);
            window.MouseUp += new MouseButtonEventHandler(Drag_MouseUp);
            window.LostMouseCapture += new MouseEventHandler(Drag_LostMouseCapture);
            floatingWindows.Add(window);
            return window;
        }

        /// <summary>
        /// Places the window so its panel area gets the given size.
        /// </summary>
        private static void SetFloatingWindowBounds(FloatingWindow window, Point location, Size size)
        {
            size = GetSize(size.Width, size.Height);
            window.Left = location.X;
            window.Top = location.Y;
            window.Width = size.Width + SystemParameters.ResizeFrameVerticalBorderWidth * 2;
            window.Height = size.Height + SystemParameters.SmallCaptionHeight + SystemParameters.ResizeFrameHorizontalBorderHeight * 2;
        }

        /// <summary>
        /// Takes the dragged contents out of their panel and puts them into a new floating window,
        /// not yet shown.
        /// </summary>
        private FloatingWindow MoveToNewFloatingWindow(DockingDragFloatingEventArgs e)
        {
            SetHiddenAnimation();

            List<DockingContent> moving = e.IsSingleTab ? new List<DockingContent> { e.DockingContent } : e.DockingContents.Contents.ToList();
            Dock dock = e.DockingContents.Dock;
            DockingContents contents = new DockingContents(DockingType.Floating) { Sequence = nextSequence++, Width = e.DockingContents.Width, Height = e.DockingContents.Height };
            contents.DockPath.Add(dock);
            foreach (DockingContent content in moving)
            {
                e.TargetPanel.RemoveDockingContent(content);
                contents.Contents.Add(content);
            }

            FloatingWindow window = CreateFloatingWindow(dock, contents.Sequence);
            SetFloatingWindowBounds(window, e.WindowPosition, new Size(contents.Width, contents.Height));
            window.AddDockContentList(contents);
            return window;
        }

        /// <summary>
        /// Copies of the window's tab groups, with their dock paths re-rooted at dock, after the
        /// contents have been taken out of the window (which then closes).
        /// </summary>
        private List<DockingContents> TakeFloatingContents(FloatingWindow window, Dock dock)
        {
            List<DockingPanel> panels = window.GetPanels(dock);
            List<DockingContents> groups = panels.Select(panel => new DockingContents(panel.DockingTabControl.DockingContents)).ToList();
            for (int index = 0; index < panels.Count; index++)
            {
                foreach (DockingContent content in groups[index].Contents)
                    panels[index].RemoveDockingContent(content);
            }
            if (floatingWindows.Contains(window))
                window.Close();
            return groups;
        }

        private static Dock ToDock(DropPointType dropPointType)
        {
            if (dropPointType.Equals(DropPointType.Top))
                return Dock.Top;
            if (dropPointType.Equals(DropPointType.Bottom))
                return Dock.Bottom;
            if (dropPointType.Equals(DropPointType.Right))
                return Dock.Right;
            return Dock.Left;
        }

        /// <summary>
        /// Where the drag grabbed the new window: the pointer's offset in its header, in the middle
        /// of the caption.
        /// </summary>
        private static Point GetDragOffset(DockingDragFloatingEventArgs e)
        {
            return new Point(e.MousePosition.X + SystemParameters.ResizeFrameVerticalBorderWidth, SystemParameters.SmallCaptionHeight / 2);
        }
        #endregion

        #region Drag
        private void BeginDragCapture(UIElement element)
        {
            isDragging = true;
            dragCaptureElement = element;
            element.CaptureMouse();
        }

        private void EndDragCapture()
        {
            isDragging = false;
            UIElement element = dragCaptureElement;
            dragCaptureElement = null;
            if (element != null)
                element.ReleaseMouseCapture();
        }

        private static Point GetScreenPoint(object sender, MouseEventArgs e)
        {
            return ((Visual)sender).PointToScreen(e.GetPosition((IInputElement)sender));
        }

        private void Drag_MouseMove(object sender, MouseEventArgs e)
        {
            if (!isDragging || sender != dragCaptureElement)
                return;
            dragServices.MoveDrag(GetScreenPoint(sender, e));
            e.Handled = true;
        }

        private void Drag_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!isDragging || sender != dragCaptureElement)
                return;
            Point point = GetScreenPoint(sender, e);
            // Capture goes first: the drop can close the window that holds it.
            EndDragCapture();
            dragServices.EndDrag(point);
            dragServices.CloseDrag();
            e.Handled = true;
        }

        private void Drag_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (!isDragging || sender != dragCaptureElement)
                return;
            isDragging = false;
            dragCaptureElement = null;
            dragServices.CloseDrag();
        }
        #endregion

        #region Events of the panes
        private void dockingPane_ClearDockingPane(object sender, EventArgs e)
        {
            DockingPane pane = (DockingPane)sender;
            pane.ClearDockingPane -= new EventHandler(dockingPane_ClearDockingPane);
            pane.DockingTypeToVisibleToFloating -= new EventHandler<DockingDragFloatingEventArgs>(dockingPane_DockingTypeToVisibleToFloating);
            pane.DockingTypeVisibleToAutoHidden -= new EventHandler<DockingTypeChangedEventArgs>(dockingPane_DockingTypeVisibleToAutoHidden);
            dockingPanes.Remove(pane);
            innerPanel.Children.Remove(pane);
        }

        /// <summary>
        /// A tab or a title bar of a docked panel is dragged out: its contents float in a new
        /// window that follows the pointer.
        /// </summary>
        private void dockingPane_DockingTypeToVisibleToFloating(object sender, DockingDragFloatingEventArgs e)
        {
            FloatingWindow window = MoveToNewFloatingWindow(e);
            dragServices.StartDrag(window, e.WindowPosition, GetDragOffset(e));
            // The button went down in this manager, so it keeps the mouse for the drag.
            BeginDragCapture(this);
        }

        /// <summary>
        /// The pin of a docked panel: its group moves to the strip of its pane's edge.
        /// </summary>
        private void dockingPane_DockingTypeVisibleToAutoHidden(object sender, DockingTypeChangedEventArgs e)
        {
            DockingContents group = new DockingContents(e.DockingContents);
            group.DockingType = DockingType.AutoHidden;
            foreach (DockingContent content in group.Contents)
                e.TargetPanel.RemoveDockingContent(content);
            autoHiddenTabPanels[group.Dock].AutoHiddenConetntList.Add(group);
        }
        #endregion

        #region Events of the floating windows
        /// <summary>
        /// A tab or title bar inside a floating window is dragged: it leaves for a new window,
        /// unless it is all the window holds, in which case the window itself is dragged.
        /// </summary>
        private void floatingWindow_DockingTypeFloatingToFloating(object sender, DockingDragFloatingEventArgs e)
        {
            FloatingWindow source = (FloatingWindow)sender;
            int count = source.GetPanels(source.DockingPanel.Dock).Sum(panel => panel.DockingTabControl.DockingContents.Contents.Count);
            int moving = e.IsSingleTab ? 1 : e.DockingContents.Contents.Count;
            if (count <= moving)
            {
                StartDrag(source, e.WindowPosition, new Point(e.WindowPosition.X - source.Left, e.WindowPosition.Y - source.Top));
                return;
            }

            FloatingWindow window = MoveToNewFloatingWindow(e);
            dragServices.StartDrag(window, e.WindowPosition, GetDragOffset(e));
            BeginDragCapture(source);
        }

        /// <summary>
        /// Contents still in a window the user closed are hidden.
        /// </summary>
        private void floatingWindow_Closed(object sender, EventArgs e)
        {
            FloatingWindow window = (FloatingWindow)sender;
            window.DockingTypeFloatingToFloating -= new EventHandler<DockingDragFloatingEventArgs>(floatingWindow_DockingTypeFloatingToFloating);
            window.Closed -= new EventHandler(floatingWindow_Closed);
            floatingWindows.Remove(window);
            foreach (DockingPanel panel in GetAllPanels(window.DockingPanel))
            {
                foreach (DockingContent content in panel.DockingTabControl.DockingContents.Contents)
                    content.DockingLayout.Show = false;
            }
        }

        /// <summary>
        /// A floating window is dropped on a guide. An edge guide of the manager (no surface) or of
        /// the document makes a new pane there, outermost or innermost, keeping the window's split;
        /// a guide of a panel docks all the window's contents beside it or as its tabs.
        /// </summary>
        private void dragServices_DockingTypeFloatingToVisible(object sender, DockingDropEventArgs e)
        {
            IDropSurface dropSurface = e.DropPoint.DropSurface;
            DropPointType dropPointType = e.DropPoint.DropPointType;

            if (dropSurface == null || dropSurface.DockingPanel == null)
            {
                if (dropPointType.Equals(DropPointType.Tab))
                    return;
                Dock dock = ToDock(dropPointType);
                List<DockingContents> groups = TakeFloatingContents(e.FloatingWindow, dock);
                int index = dropSurface == null ? 0 : innerPanel.Children.IndexOf(documentPanel);
                DockingPane pane = CreateDockingPane(dock, nextSequence++, Constants.DefaultSize, index);
                foreach (DockingContents group in groups)
                {
                    group.DockingType = DockingType.Visible;
                    pane.AddDockContentList(group);
                }
            }
            else
            {
                DockingContents merged = new DockingContents() { Width = e.FloatingWindow.InnerSize.Width, Height = e.FloatingWindow.InnerSize.Height };
                foreach (DockingContents group in TakeFloatingContents(e.FloatingWindow, e.FloatingWindow.DockingPanel.Dock))
                {
                    foreach (DockingContent content in group.Contents)
                        merged.Contents.Add(content);
                }
                if (dropPointType.Equals(DropPointType.Tab))
                    dropSurface.DockingPanel.InsertContents(merged);
                else
                    dropSurface.DockingPanel.AddDockingPanel(ToDock(dropPointType), merged);
                // The target may be inside another floating window, whose title bars follow its
                // split.
                foreach (FloatingWindow window in floatingWindows.ToList())
                    window.CheckTitleBarvisibility();
            }
        }
        #endregion

        #region Events of the auto-hide strips and the fly-out
        private void autoHiddenTabPanel_ShowOverlayPanel(object sender, DockingTypeChangedEventArgs e)
        {
            if (overlayPanel != null && overlayPanel.DockingContent == e.DockingContent)
                return;
            SetHiddenAnimation();

            DockingAutoHiddenTabPanel autoHiddenTabPanel = (DockingAutoHiddenTabPanel)sender;
            Dock dock = autoHiddenTabPanel.Dock;
            OverlayPanel panel = new OverlayPanel(dock, e.DockingContents, e.DockingContent, autoHiddenTabPanel);
            panel.CloseingPanel += new EventHandler(overlayPanel_CloseingPanel);
            panel.DockingTypeAutoHiddenToVisible += new EventHandler<DockingTypeChangedEventArgs>(overlayPanel_DockingTypeAutoHiddenToVisible);

            Size size = GetSize(e.DockingContents.Width, e.DockingContents.Height);
            bool isLeftRight = dock.Equals(Dock.Left) || dock.Equals(Dock.Right);
            if (isLeftRight)
            {
                panel.HorizontalAlignment = dock.Equals(Dock.Left) ? HorizontalAlignment.Left : HorizontalAlignment.Right;
                panel.VerticalAlignment = VerticalAlignment.Stretch;
                panel.Width = Math.Min(size.Width, Math.Max(innerGrid.ActualWidth, Constants.ResizeLimit));
            }
            else
            {
                panel.HorizontalAlignment = HorizontalAlignment.Stretch;
                panel.VerticalAlignment = dock.Equals(Dock.Top) ? VerticalAlignment.Top : VerticalAlignment.Bottom;
                panel.Height = Math.Min(size.Height, Math.Max(innerGrid.ActualHeight, Constants.ResizeLimit));
            }
            innerGrid.Children.Add(panel);
            overlayPanel = panel;

            // Slides out of the strip; the local size holds once the animation stops.
            DoubleAnimation animation = new DoubleAnimation(0, isLeftRight ? panel.Width : panel.Height, new Duration(TimeSpan.FromMilliseconds(150)));
            animation.FillBehavior = FillBehavior.Stop;
            panel.BeginAnimation(isLeftRight ? WidthProperty : HeightProperty, animation);
        }

        private void overlayPanel_CloseingPanel(object sender, EventArgs e)
        {
            if (sender == overlayPanel)
                SetHiddenAnimation();
        }

        /// <summary>
        /// The pin of the fly-out: the group leaves its strip and docks again in its pane, which is
        /// made again at its edge when it is gone.
        /// </summary>
        private void overlayPanel_DockingTypeAutoHiddenToVisible(object sender, DockingTypeChangedEventArgs e)
        {
            OverlayPanel panel = (OverlayPanel)sender;
            SetHiddenAnimation();

            DockingContents group = e.DockingContents;
            panel.AutoHiddenTabPanel.AutoHiddenConetntList.Remove(group);
            group.DockingType = DockingType.Visible;
            DockingPane pane = dockingPanes.Find(held => held.PaneSequence == group.Sequence);
            if (pane == null)
                pane = CreateDockingPane(group.Dock, group.Sequence, new Size(group.Width, group.Height), innerPanel.Children.IndexOf(documentPanel));
            pane.AddDockContentList(group);
        }

        /// <summary>
        /// The fly-out closes when its group has left the strip.
        /// </summary>
        private void AutoHiddenConetntList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (overlayPanel != null && !overlayPanel.AutoHiddenTabPanel.AutoHiddenConetntList.Contains(overlayPanel.DockingContents))
                SetHiddenAnimation();
        }
        #endregion

        #region Visibility of the contents
        private void content_VisibleChanged(object sender, DockingContentvisibleChangedEventArgs e)
        {
            if (e.DockingContent.Visible)
                ShowContent(e.DockingContent);
            else
                HideContent(e.DockingContent);
        }

        /// <summary>
        /// Takes a content out of its panel, strip group or floating window.
        /// </summary>
        private void HideContent(DockingContent content)
        {
            if (overlayPanel != null && overlayPanel.DockingContent == content)
                SetHiddenAnimation();

            foreach (DockingAutoHiddenTabPanel autoHiddenTabPanel in autoHiddenTabPanels.Values)
            {
                DockingContents group = autoHiddenTabPanel.AutoHiddenConetntList.FirstOrDefault(held => held.Contents.Contains(content));
                if (group != null)
                {
                    // The strip drops the group once it is empty.
                    group.Contents.Remove(content);
                    return;
                }
            }

            FloatingWindow window;
            DockingPanel panel = FindPanelFromContent(content, out window);
            if (panel != null)
            {
                panel.RemoveDockingContent(content);
                if (window != null && floatingWindows.Contains(window))
                    window.CheckTitleBarvisibility();
            }
        }

        /// <summary>
        /// Puts a content back where its layout says: its pane, strip or floating window, made
        /// again when it is gone.
        /// </summary>
        private void ShowContent(DockingContent content)
        {
            if (!isLayoutApplied)
                return;

            DockingLayout layout = content.DockingLayout;
            Dock dock = GetRootDock(layout);
            if (layout.Sequence < 0)
                layout.Sequence = nextSequence++;

            if (layout.DockingType.Equals(DockingType.AutoHidden))
            {
                DockingAutoHiddenTabPanel autoHiddenTabPanel = autoHiddenTabPanels[dock];
                DockingContents group = autoHiddenTabPanel.AutoHiddenConetntList.FirstOrDefault(held => held.Sequence == layout.Sequence);
                if (group == null)
                {
                    group = CreateContents(DockingType.AutoHidden, layout);
                    group.Contents.Add(content);
                    autoHiddenTabPanel.AutoHiddenConetntList.Add(group);
                }
                else
                {
                    group.Contents.Add(content);
                    autoHiddenTabPanel.SaveLayout();
                }
            }
            else if (layout.DockingType.Equals(DockingType.Floating))
            {
                FloatingWindow window = floatingWindows.Find(held => held.Sequence == layout.Sequence);
                bool isNew = window == null;
                if (isNew)
                {
                    window = CreateFloatingWindow(dock, layout.Sequence);
                    SetFloatingWindowBounds(window, layout.Location, layout.Size);
                }
                DockingContents group = CreateContents(DockingType.Floating, layout);
                group.Contents.Add(content);
                window.AddDockContentList(group);
                if (isNew)
                    window.Show();
            }
            else
            {
                layout.DockingType = DockingType.Visible;
                DockingPane pane = dockingPanes.Find(held => held.PaneSequence == layout.Sequence);
                if (pane == null)
                {
                    OrderItem item = dockIndexManager[layout.Sequence];
                    pane = CreateDockingPane(dock, layout.Sequence, item == null ? Constants.DefaultSize : item.Size, innerPanel.Children.IndexOf(documentPanel));
                }
                pane.AddDockContent(content);
            }
        }
        #endregion
    }
}
