/*
 * Keeps a tree of nested docking panels, where each panel either shows its own tab control with a
 * list of contents or holds child panels separated by a splitter. AddDockingPanel splits a panel
 * in two, AddDockContentList follows a stored dock path down the tree to place contents, and the
 * removal methods collapse empty panels upward until the root raises ClearDockGridPanel. Drag,
 * auto-hide and tab-select events from each tab control are bubbled through every parent panel to
 * the root's subscribers. Each panel's Sequence, DockPath, type and size live in its tab control's
 * DockingContents and are kept in step with the panel's position and actual size.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// 泊靠显示面板
    /// </summary>
    public partial class DockingPanel : DockPanel, IDragPanel
    {
        /// <summary>
        /// Plain CLR value used for dock paths and child lookup; it does not move the panel, which
        /// is why AddDockingPanel also sets the attached DockPanel.Dock property.
        /// </summary>
        private Dock dock;
        /// <summary>
        /// Holds only the splitter most recently created here, and RemoveDockingPanel removes this
        /// one instance.
        /// </summary>
        private DockingPanelSpliter dockingPanelSpliter;
        /// <summary>
        /// Created in the constructor but added to Children only once the panel receives contents,
        /// so a panel that only holds child panels never shows it.
        /// </summary>
        private readonly DockingTabControl dockingTabControl;
        /// <summary>
        /// 【EVENT】清空GridPanel事件
        /// </summary>
        public event EventHandler ClearDockGridPanel;
        /// <summary>
        /// 【EVENT】拖动泊靠变成浮动事件
        /// </summary>
        public event EventHandler<DockingDragFloatingEventArgs> DockingTypeToVisibleToFloating;
        /// <summary>
        /// 【EVENT】变成隐藏事件
        /// </summary>
        public event EventHandler<DockingTypeChangedEventArgs> DockingTypeVisibleToAutoHidden;
        /// <summary>
        /// 【EVENT】Tab选中事件
        /// </summary>
        public event EventHandler<DockingTabSelectChangedArgs> DockingTabSelectChanged;
        /// <summary>
        /// 序列
        /// </summary>
        public int Sequence
        {
            // Read from the shared DockingContents, so the panel and its contents list always
            // report the same sequence.
            get { return dockingTabControl.DockingContents.Sequence; }
        }
        /// <summary>
        /// 当前活动Tab的序列
        /// </summary>
        public int ActiveTabIndex
        {
            // The tab control's SelectedIndex, which WPF reports as -1 when no tab is selected.
            get { return dockingTabControl.DockTabControl.SelectedIndex; }
        }
        /// <summary>
        /// <see cref="DockingTabControl"/> Tab选择控制器
        /// </summary>
        public DockingTabControl DockingTabControl
        {
            get { return dockingTabControl; }
        }
        /// <summary>
        /// 泊靠位子
        /// </summary>
        public Dock Dock
        {
            get { return dock; }
            set { dock =value; }
        }
        /// <summary>
        /// 子DockingPanel
        /// </summary>
        public List<DockingPanel> ChildPanels
        {
            get
            {
                // Builds a fresh list on every call, in Children order and skipping the splitter
                // and tab control, so callers that use ChildPanels[0] or [1] depend on the order
                // panels were added.
                var childpanels = new List<DockingPanel>();
                for (var i = 0; i < this.Children.Count; i++)
                {
                    if(Children[i] is DockingPanel)
                    { childpanels.Add(Children[i] as DockingPanel); }
                }
                return childpanels;
            }
        }
        /// <summary>
        /// Docking出发列表
        /// </summary>
        public List<Dock> DockPath
        {
            // Same list instance as the contents' DockPath, so SetDockPath updates what the
            // contents carry.
            get { return dockingTabControl.DockingContents.DockPath; }
        }
        /// <summary>
        /// 类<see cref="DockingPanel"/>的构造函数
        /// 不创建ContentList
        /// </summary>
        /// <param name="dock">泊靠位置</param>
        /// <param name="sequence">面板序列</param>
        /// <param name="dockingType">状态类型</param>
        public DockingPanel(Dock dock, int sequence, DockingType dockingType)
        {
            // The tab control is built only after InitializeComponent has loaded the XAML;
            // sequence and docking type are stored on its contents, not on the panel.
            InitializeComponent();
            dockingTabControl = new DockingTabControl(dockingType);
            this.Dock = dock;
            dockingTabControl.DockingContents.Sequence = sequence;
            dockingTabControl.DockingContents.DockingType = dockingType;
            dockingTabControl.DockingTabSelectChanged += new EventHandler<DockingTabSelectChangedArgs>(dockingTabControl_DockingTabSelectChanged);
            dockingTabControl.DockingTypeChanged += new EventHandler<DockingTypeChangedEventArgs>(dockingTabControl_DockingTypeChanged);
            dockingTabControl.DragStart += new EventHandler<DockingDragFloatingEventArgs>(dockingTabControl_DragStart);
        }
        /// <summary>
        /// 类<see cref="DockingPanel"/>的构造函数
        /// </summary>
        /// <param name="dockingContents"> <see cref="DockingContents"/> ContentList</param>
        /// <param name="dock">泊靠位置</param>
        /// <param name="sequence">面板序列</param>
        /// <param name="dockingType">状态类型</param>
        public DockingPanel(DockingContents dockingContents, Dock dock, int sequence, DockingType dockingType)
            : this(dock, sequence, dockingType)
        {
            AddContentList(dockingContents);
        }
        /// <summary>
        /// 添加内容集合
        /// </summary>
        /// <param name="dockingContents">新的 ContentList</param>
        public void AddContentList(DockingContents dockingContents)
        {
            DockingPanel dockingPanel;
            // Picks where the contents go: with no child panels this panel takes them; with one
            // child an empty sibling is created first; with two or more the second child receives
            // them.
            if (ChildPanels.Count.Equals(0))
            {
                dockingPanel = this;
            }
            else if (ChildPanels.Count.Equals(1))
            {
                // For example, if the single child is docked Left, the new empty panel is docked
                // Right next to it with a splitter in between.
                dockingPanel = AddEmptyDockingPanel(); 
            }
            else
            {
                dockingPanel = ChildPanels[1];
            }
            foreach (var dockingContent in dockingContents.Contents)
                dockingPanel.dockingTabControl.DockingContents.Contents.Add(dockingContent);
            // Size is copied from the incoming list so the target keeps the dimensions recorded
            // for those contents.
            dockingPanel.dockingTabControl.DockingContents.Height = dockingContents.Height;
            dockingPanel.dockingTabControl.DockingContents.Width = dockingContents.Width;
            // The target panel shows its own tab control once it holds contents.
            if (!dockingContents.Contents.Count.Equals(0) && dockingPanel.Children.IndexOf(dockingPanel.dockingTabControl) == -1)
                dockingPanel.Children.Add(dockingPanel.dockingTabControl);
            // Recomputes this panel's path; before the panel is added to a parent, the path holds
            // only its own Dock.
            SetDockPath();
        }
        /// <summary>
        /// 获得插入位置
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private int GetInsertIndex(int index)
        {
            // Counts entries whose TabIndex is below the requested index and stops at the first
            // that is not, e.g. TabIndexes 0, 2, 5 and index 3 give 2; this relies on the list
            // being ordered by TabIndex.
            var inindex = 0;
            foreach (DockingContent dockingcontent in dockingTabControl.DockingContents.Contents)
            {
                if(dockingcontent.DockingLayout.TabIndex >= index)
                { break; }
                inindex++;
            }
            return inindex;
        }
        /// <summary>
        /// 插入内容
        /// </summary>
        /// <param name="dockingContent">内容项</param>
        public void InsertContent(DockingContent dockingContent)
        {
            int index;
            // A TabIndex inside the current list is used as the position, otherwise the content is
            // appended; with 3 entries and TabIndex 5 it goes to position 3. TabIndex must not be
            // negative, since Insert rejects negative positions.
            if (dockingTabControl.DockingContents.Contents.Count > dockingContent.DockingLayout.TabIndex)
            {
                index = dockingContent.DockingLayout.TabIndex;
            }
            else
            {
                index = dockingTabControl.DockingContents.Contents.Count;
            }
            dockingTabControl.DockingContents.Contents.Insert(index, dockingContent);
            
            if (this.Children.IndexOf(dockingTabControl) == -1)
                this.Children.Add(dockingTabControl);
            SaveLayout();
        }
        /// <summary>
        /// 插入内容
        /// </summary>
        /// <param name="dockingContents">内容</param>
        public void InsertContents(DockingContents dockingContents)
        {
            var index = 0;
            foreach (DockingContent dockingContent in dockingContents.Contents)
            {
                // Each item is checked against the count as it grows, so later items see the ones
                // inserted before them.
                if (dockingTabControl.DockingContents.Contents.Count > dockingContent.DockingLayout.TabIndex)
                {
                    index = dockingContent.DockingLayout.TabIndex;
                }
                else
                {
                    index = dockingTabControl.DockingContents.Contents.Count;
                }
                dockingTabControl.DockingContents.Contents.Insert(index, dockingContent);
      
            }
            if (this.Children.IndexOf(dockingTabControl) == -1)
                this.Children.Add(dockingTabControl);
            // Called after the tab control is attached so the saved layout reflects the new
            // contents.
            SaveLayout();
        }
        /// <summary>
        /// 设置DockingPanel的路径
        /// </summary>
        public void SetDockPath()
        {
            // Builds the path root first: the own Dock is inserted, then each ancestor's Dock is
            // pushed in front, e.g. root Left, child Right, this Top gives Left, Right, Top.
            dockingTabControl.DockingContents.DockPath.Clear();
            dockingTabControl.DockingContents.DockPath.Insert(0, Dock);
            GetDockPath(this);
        }
        /// <summary>
        /// 添加子泊靠面板
        /// </summary>
        /// <param name="adddock">泊靠位置</param>
        /// <param name="dockingContents">内容项集合 允许null</param>
        /// <returns>子泊靠面板</returns>
        public DockingPanel AddDockingPanel(Dock adddock, DockingContents dockingContents)
        {
            // The existing side is the opposite of the requested one, so asking for Left places
            // the current contents Right of the new panel.
            var invdock = adddock;
            if (adddock.Equals(Dock.Left))
            {
                invdock = Dock.Right;
            }
            else if (adddock.Equals(Dock.Right))
            {
                invdock = Dock.Left;
            }
            else if (adddock.Equals(Dock.Top))
            {
                invdock = Dock.Bottom;
            }
            else if (adddock.Equals(Dock.Bottom))
            {
                invdock = Dock.Top;
            }
            DockingPanel addDocking;
            if (dockingContents == null)
            {
                // The new panel inherits this panel's sequence and docking type in both branches.
                addDocking = new DockingPanel(adddock, Sequence, dockingTabControl.DockingContents.DockingType);
            }
            else
            {
                addDocking = new DockingPanel(dockingContents, adddock, dockingTabControl.DockingContents.Sequence, dockingTabControl.DockingContents.DockingType);
            }

            // These subscriptions make events from the child bubble through this panel;
            // RemoveDockingPanel detaches the same handlers.
            addDocking.DockingTypeToVisibleToFloating += new EventHandler<DockingDragFloatingEventArgs>(dockingPanel_DockingTypeToVisibleToFloating);
            addDocking.DockingTypeVisibleToAutoHidden += new EventHandler<DockingTypeChangedEventArgs>(dockingPanel_DockingTypeVisibleToAutoHidden);
            addDocking.DockingTabSelectChanged += new EventHandler<DockingTabSelectChangedArgs>(addDockingPanel_DockingTabSelectChanged);
            DockingPanel dockingPanel = null;
            // If this panel shows contents itself, they move into a new child docked on the
            // opposite side, since after a split this panel only holds children.
            if (dockingTabControl.DockingContents.Contents.Count > 0)
            {
                dockingPanel = new DockingPanel(dockingTabControl.DockingContents, invdock, dockingTabControl.DockingContents.Sequence, dockingTabControl.DockingContents.DockingType);
                dockingPanel.DockingTypeToVisibleToFloating += new EventHandler<DockingDragFloatingEventArgs>(dockingPanel_DockingTypeToVisibleToFloating);
                dockingPanel.DockingTypeVisibleToAutoHidden += new EventHandler<DockingTypeChangedEventArgs>(dockingPanel_DockingTypeVisibleToAutoHidden);
                dockingPanel.DockingTabSelectChanged += new EventHandler<DockingTabSelectChangedArgs>(addDockingPanel_DockingTabSelectChanged);
                // Cleared only after the new child copied the entries in its constructor, so the
                // contents are moved rather than lost.
                dockingTabControl.DockingContents.Contents.Clear();
                this.Children.Clear();
                this.Children.Add(dockingPanel);
                dockingPanel.SetDockPath();
                dockingPanel.SaveLayout();
            }
            else if (ChildPanels.Count.Equals(1))
            {
                // A panel left with one child after a removal reuses that child as the existing
                // side, re-docked opposite the new panel.
                dockingPanel = ChildPanels[0];
                dockingPanel.Dock = invdock;
                dockingPanel.SetDockPath();
                dockingPanel.SaveLayout();
            }

            if (dockingPanel != null)
            {
                // The splitter gets both panels with the left or top one first; true is passed for
                // a Left/Right split and false for Top/Bottom.
                dockingPanel.SetValue(DockProperty, invdock);
                if (invdock.Equals(Dock.Left))
                {
                    dockingPanelSpliter = new DockingPanelSpliter(true, dockingPanel, addDocking, this);
                }
                else if (invdock.Equals(Dock.Right))
                {
                    dockingPanelSpliter = new DockingPanelSpliter(true, addDocking, dockingPanel, this);
                }
                else if (invdock.Equals(Dock.Top))
                {
                    dockingPanelSpliter = new DockingPanelSpliter(false, dockingPanel, addDocking, this);
                }
                else
                {
                    dockingPanelSpliter = new DockingPanelSpliter(false, addDocking, dockingPanel, this);
                }
                dockingPanelSpliter.SetValue(DockProperty, invdock);
                this.Children.Add(dockingPanelSpliter);
            }
            // Added last so it takes the place next to the splitter; its path is computed only
            // after it is in Children, because GetDockPath walks Parent.
            addDocking.SetValue(DockProperty, adddock);
            this.Children.Add(addDocking);
            addDocking.SetDockPath();
            addDocking.SaveLayout();
            return addDocking;
        }
        /// <summary>
        /// 添加内容集合
        /// </summary>
        /// <param name="dockingContents"><see cref="DockingContents"/></param>
        /// <returns>添加<see cref="DockingContents"/>Dock泊靠位置的<see cref="DockingPanel"/> </returns>
        public DockingPanel AddDockContentList(DockingContents dockingContents)
        {
            DockingPanel dockingPanel = this;
            // A one-entry path means the contents belong to this panel itself; an empty path adds
            // nothing and returns this panel.
            if (dockingContents.DockPath.Count.Equals(1))
            {
                dockingPanel.AddContentList(dockingContents);
            }
            // Index 0 is this panel's own Dock, so the walk matches from index 1 against child
            // panels' Dock values, descending one level per step.
            for (var j = 1; j < dockingContents.DockPath.Count; j++)
            {
                var dockTemp = false;
                foreach (var dockingPanelTemp in dockingPanel.ChildPanels)
                {
                    if (dockingPanelTemp.Dock.Equals(dockingContents.DockPath[j]))
                    {
                        dockingPanel = dockingPanelTemp;
                        dockTemp = true;
                        break;
                    }
                }
                // At the last step a missing panel is created with the contents, while an existing
                // one receives them through AddContentList.
                if (j == dockingContents.DockPath.Count - 1)
                {
                    if (!dockTemp)
                    {
                        dockingPanel = dockingPanel.AddDockingPanel(dockingContents.DockPath[j], dockingContents);
                    }
                    else
                    {
                        dockingPanel.AddContentList(dockingContents);
                    }
                }
                else if (!dockTemp)
                {
                    // A missing intermediate level is created with an empty list carrying the
                    // target size and this panel's sequence, so the walk can continue into it.
                    var dockingcontens = new DockingContents();
                    dockingcontens.Sequence = Sequence;
                    dockingcontens.Width = dockingContents.Width;
                    dockingcontens.Height = dockingContents.Height;
                    dockingPanel = dockingPanel.AddDockingPanel(dockingContents.DockPath[j], dockingcontens);
                }
            }
            return dockingPanel;
        }
        /// <summary>
        /// 删除DOCK
        /// </summary>
        /// <param name="dockingContent">内容项</param>
        public void RemoveDockingContent(DockingContent dockingContent)
        {
            var index = dockingTabControl.DockingContents.Contents.IndexOf(dockingContent);
            // Content not held by this panel is ignored.
            if (index == -1)
                return;
            dockingTabControl.DockingContents.Contents.Remove(dockingContent);
            if (dockingTabControl.DockingContents.Contents.Count.Equals(0))
            {
                // Once the last content is gone the panel removes itself from its parent, and the
                // root instead raises ClearDockGridPanel.
                if (Parent is DockingPanel)
                {
                    ((DockingPanel)Parent).RemoveDockingPanel(this);
                }
                else
                {
                    if (ClearDockGridPanel != null)
                        ClearDockGridPanel(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// 删除子DOCKING
        /// </summary>
        /// <param name="panel">泊靠的面板</param>
        public void RemoveDockingPanel(DockingPanel panel)
        {
            var index = Children.IndexOf(panel);
            if (index == -1)
                return;
            // Removing a new delegate detaches the earlier one because delegates to the same
            // method and target compare equal.
            panel.DockingTypeToVisibleToFloating -= new EventHandler<DockingDragFloatingEventArgs>(dockingPanel_DockingTypeToVisibleToFloating);
            panel.DockingTypeVisibleToAutoHidden -= new EventHandler<DockingTypeChangedEventArgs>(dockingPanel_DockingTypeVisibleToAutoHidden);
            panel.DockingTabSelectChanged -= new EventHandler<DockingTabSelectChangedArgs>(addDockingPanel_DockingTabSelectChanged);
            this.Children.Remove(panel);
            // Only the last splitter created by this panel is removed.
            this.Children.Remove(dockingPanelSpliter);
            // With one panel left, its Width and Height are set to NaN, which WPF treats as auto
            // sizing, so it takes the freed space.
            if (ChildPanels.Count.Equals(1))
            {
                ChildPanels[0].Height = Double.NaN;
                ChildPanels[0].Width = Double.NaN;
            }
            else
            {
                
                // Otherwise this panel removes itself from its parent, so the removal cascades
                // upward; at the root ClearDockGridPanel fires only when it holds no contents of
                // its own.
                if (Parent is DockingPanel)
                {
                    ((DockingPanel)Parent).RemoveDockingPanel(this);
                } 
                else
                {
                    if (dockingTabControl.DockingContents.Contents.Count.Equals(0) && ClearDockGridPanel != null)
                        ClearDockGridPanel(this, new EventArgs());
                }
            }
        }
        #region 绑定内部事件
        private void dockingTabControl_DockingTypeChanged(object sender, DockingTypeChangedEventArgs e)
        {
            // The contents are marked AutoHidden and tagged with this panel only when someone
            // listens.
            if (DockingTypeVisibleToAutoHidden != null)
            {
                e.DockingContents.DockingType = DockingType.AutoHidden;
                e.TargetPanel = this;
                DockingTypeVisibleToAutoHidden(sender, e);
            }
        }
        private void dockingTabControl_DockingTabSelectChanged(object sender, DockingTabSelectChangedArgs e)
        {
            if (DockingTabSelectChanged != null)
                DockingTabSelectChanged(sender, e);
        }
        private void dockingTabControl_DragStart(object sender, DockingDragFloatingEventArgs e)
        {
            if (DockingTypeToVisibleToFloating != null)
            {
                // A single dragged tab is sent as a new Floating list copying size, sequence,
                // PainIndex and path but holding only that tab.
                if (e.IsSingleTab)
                {
                    var docking = new DockingContents();//单TAB移动
                    docking.Width = e.DockingContents.Width;
                    docking.Height = e.DockingContents.Height;
                    docking.DockingType = DockingType.Floating;
                    docking.Sequence = e.DockingContents.Sequence;
                    docking.PainIndex = e.DockingContents.PainIndex;
                    foreach (var dock in e.DockingContents.DockPath)
                    {
                        docking.DockPath.Add(dock);
                    }
                    docking.Contents.Add(e.DockingContent);
                    DockingTypeToVisibleToFloating(this, new DockingDragFloatingEventArgs(e.MousePosition, e.WindowPosition, docking, e.DockingContent, true, this));
                    // The temporary list is emptied once handlers return, so they must use its
                    // contents during the call.
                    docking.Contents.Clear();
                }
                else
                {
                    // Dragging the whole group changes the original arguments in place and tags
                    // them with this panel.
                    e.DockingContents.DockingType = DockingType.Floating;
                    e.TargetPanel = this;
                    DockingTypeToVisibleToFloating(this, e);
                }
            }
        }
        #endregion
        /// <summary>
        /// 添加空的泊靠面板
        /// </summary>
        /// <returns></returns>
        private DockingPanel AddEmptyDockingPanel()
        {
            // ReSharper disable TooWideLocalVariableScope
            var invdock = Dock.Left;
            // ReSharper restore TooWideLocalVariableScope
            if (ChildPanels[0].Dock.Equals(Dock.Left))
                invdock = Dock.Right;
            else if (ChildPanels[0].Dock.Equals(Dock.Right))
                invdock = Dock.Left;
            else if (ChildPanels[0].Dock.Equals(Dock.Top))
                invdock = Dock.Bottom;
            else if (ChildPanels[0].Dock.Equals(Dock.Bottom))
                invdock = Dock.Top;
            // Must only be called with at least one child panel; the new empty panel goes on the
            // side opposite the first child.
            return AddDockingPanel(invdock,null);
        }
        /// <summary>
        /// 获得路径
        /// </summary>
        /// <param name="panel"><see cref="DockingPanel"/></param>
        private void GetDockPath(FrameworkElement panel)
        {
            // Recurses up while the parent is a DockingPanel, inserting each ancestor's Dock at
            // the front; it stops at the first non-panel parent.
            if (panel.Parent != null && panel.Parent is DockingPanel)
            {
                var dockingpanel = panel.Parent as DockingPanel;
                if (dockingpanel != null)
                {
                    dockingTabControl.DockingContents.DockPath.Insert(0, dockingpanel.Dock);
                    GetDockPath(dockingpanel);
                }
            }
        }
        /// <summary>
        /// 删除DOCK
        /// </summary>
        public void RemoveDockingPanel()
        {
            // Same removal path as when the last content is removed, but without checking
            // contents.
            if (Parent is DockingPanel)
            {
                ((DockingPanel)Parent).RemoveDockingPanel(this);
            }
            else
            {
                if (ClearDockGridPanel != null)
                    ClearDockGridPanel(this, new EventArgs());
            }
        }
        #region 触发事件
        private void dockingPanel_DockingTypeToVisibleToFloating(object sender, DockingDragFloatingEventArgs e)
        {
            // The original sender is passed up unchanged.
            if (DockingTypeToVisibleToFloating != null)
                DockingTypeToVisibleToFloating(sender, e);
        }
        private void dockingPanel_DockingTypeVisibleToAutoHidden(object sender, DockingTypeChangedEventArgs e)
        {
            // Each level passes itself as sender, so the root's subscribers see the root while
            // TargetPanel still names the originating panel.
            if (DockingTypeVisibleToAutoHidden != null)
                DockingTypeVisibleToAutoHidden(this, e);
        }
        private void addDockingPanel_DockingTabSelectChanged(object sender, DockingTabSelectChangedArgs e)
        {
            if (DockingTabSelectChanged != null)
                DockingTabSelectChanged(sender, e);
        }
        #endregion
        /// <summary>
        /// 载入事件，最后的布局
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DockPanel_Loaded(object sender, RoutedEventArgs e)
        {
            // The actual size is recorded only when the panel shows contents, since panels that
            // only hold children have no list to size.
            if (!dockingTabControl.DockingContents.Contents.Count.Equals(0))
            {
                dockingTabControl.DockingContents.Width = this.ActualWidth;
                dockingTabControl.DockingContents.Height = this.ActualHeight;
            }
            // Subscribed on load and removed on unload, so reloading does not stack handlers.
            SizeChanged += DockingPanel_SizeChanged;
            SaveLayout();
        }

        private void DockPanel_Unloaded(object sender, RoutedEventArgs e)
        {
            this.SizeChanged -= this.DockingPanel_SizeChanged;
        }

        private void DockingPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the stored size in step with the rendered size and re-saves the content layout
            // on every resize.
            if (this.dockingTabControl.DockingContents.Contents.Count > 0)
            {
                this.dockingTabControl.DockingContents.Width = this.ActualWidth;
                this.dockingTabControl.DockingContents.Height = this.ActualHeight;
                this.dockingTabControl.DockingContents.SetContentLayout(new Point(Double.NaN, Double.NaN));
            }
        }

        public void SaveLayout()
        {
            // Passes a point with both coordinates NaN rather than a real location when storing
            // the contents' layout.
            this.dockingTabControl.DockingContents.SetContentLayout(new Point(Double.NaN, Double.NaN));
        }
    }
}
