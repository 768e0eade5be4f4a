/*
 * Shows a set of docked contents as tabs under a title bar with pin and close buttons. The
 * constructor binds the tab control to the contents collection. On every collection change the
 * control hides itself when empty, selects newly added items, and renumbers each content's layout
 * tab index unless it is an overlay panel. Pressing the left button on a header captures the mouse
 * only if DragStart has a subscriber, and moving more than 2 units from the press point raises
 * DragStart. The pin button raises DockingTypeChanged, the close button hides the selected
 * content, and the title brush depends on both docking type and focus.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fit.Windows.Markup;

#endregion

namespace Fit.Windows.Presentation.Controls.Docking
{
	/// <summary>
	///     停靠选项卡控件
	/// </summary>
	public partial class DockingTabControl : UserControl, IDropSurface
	{
		/// <summary>
		/// Set on a left press only when DragStart has subscribers, and cleared on release or once
		/// the drag threshold is crossed.
		/// </summary>
		private bool IsDragMode = false;
		private readonly DockingContents dockingContents;
		private bool hasFocused;
		/// <summary>
		/// Press position in this control's coordinates, the same frame DragStarting measures
		/// against; reset to (0,0) whenever a drag ends.
		/// </summary>
		private Point startDragPoint = new Point(0, 0);

		/// <summary>
		///     初始化
		/// </summary>
		/// <param name="dockingType">类型</param>
		public DockingTabControl(DockingType dockingType)
		{
			InitializeComponent();
			this.IsOverlayPanel = false;
			this.dockingContents = new DockingContents();
			this.dockingContents.DockingType = dockingType;
			this.DockTabControl.ItemsSource = this.dockingContents.Contents;
			this.dockingContents.Contents.CollectionChanged += this.dockingContents_CollectionChanged;
			// Visible shows the unlocked pin and AutoHidden the locked pin, while Floating gets no
			// docking type button at all.
			if (dockingType.Equals(DockingType.Visible))
			{
				this.imageAutoHidden.Source = Properties.Resources.UnLockPin.GetImageFromIcon(16);
			}
			else if (dockingType.Equals(DockingType.AutoHidden))
			{
				this.imageAutoHidden.Source = Properties.Resources.LockPin.GetImageFromIcon(16);
			}
			else if (dockingType.Equals(DockingType.Floating))
			{
				this.buttonDockingType.Visibility = Visibility.Collapsed;
			}

			this.imageClose.Source = Properties.Resources.Close.GetImageFromIcon(16);
			// Must follow the DockingType assignment, because the brush choice reads it.
			this.SetTitleBarBrush();
		}

		/// <summary>
		///     获取或设置停靠是否是面板
		/// </summary>
		public Boolean IsOverlayPanel { get; set; }

		/// <summary>
		///     获取或设置是否已经获得焦点
		/// </summary>
		public Boolean HasFocused
		{
			get { return this.hasFocused; }
			set
			{
				// Repaints only when the value actually changes.
				if (this.hasFocused != value)
				{
					this.hasFocused = value;
					this.SetTitleBarBrush();
				}
			}
		}

		/// <summary>
		///     获取停靠内容
		/// </summary>
		public DockingContents DockingContents
		{
			get { return this.dockingContents; }
		}

		/// <summary>
		///     获取或设置是否显示标题
		/// </summary>
		public Visibility TitleBarVisibility
		{
			get { return this.gridTitle.Visibility; }
			set
			{
				this.gridTitle.Visibility = value;
				// While the title shows, the tab border drops its top edge (1,0,1,1); a hidden
				// title gives a full 1-unit border.
				if (value.Equals(Visibility.Visible))
				{
					this.DockTabControl.BorderThickness = new Thickness(1, 0, 1, 1);
				}
				else
				{
					this.DockTabControl.BorderThickness = new Thickness(1);
				}
			}
		}

		private void dockingContents_CollectionChanged(Object sender,
			System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Hidden rather than Collapsed, so the empty control still keeps its layout space.
			if (this.dockingContents.Contents.Count.Equals(0))
			{
				this.Visibility = Visibility.Hidden;
			}
			else
			{
				this.Visibility = Visibility.Visible;
				// Only Add actions move the selection, and only to the first new item; adding two
				// items at once selects the first of them.
				if (e.Action.Equals(System.Collections.Specialized.NotifyCollectionChangedAction.Add))
				{
					if (e.NewItems.Count > 0)
					{
						this.DockTabControl.SelectedItem = e.NewItems[0];
					}
				}
			}

			if (this.IsOverlayPanel)
			{
				return;
			}

			// Tab indexes follow collection order from 0; after the middle of three contents is
			// removed, the remaining two get 0 and 1.
			Int32 index = 0;
			foreach (DockingContent dockingContent in this.dockingContents.Contents)
			{
				dockingContent.DockingLayout.TabIndex = index;
				index++;
			}
		}

		public event EventHandler<DockingTypeChangedEventArgs> DockingTypeChanged;

		public event EventHandler<DockingTabSelectChangedArgs> DockingTabSelectChanged;

		public event EventHandler<DockingDragFloatingEventArgs> DragStart;

		/// <summary>
		///     标题条鼠标按下事件
		/// </summary>
		private void HeaderPanel_MouseDown(Object sender, MouseButtonEventArgs e)
		{
			if (e.LeftButton.Equals(MouseButtonState.Pressed))
			{
				if (this.DragStart != null)
				{
					this.IsDragMode = true;
					startDragPoint = e.GetPosition(this);
					((FrameworkElement)sender).CaptureMouse();
				}
			}
		}

		/// <summary>
		///     标题条鼠标划动事件
		/// </summary>
		private void HeaderPanel_MouseMove(Object sender, MouseEventArgs e)
		{
			this.DragStarting(false, sender, ref e);
		}

		/// <summary>
		///     标题条鼠标释放事件
		/// </summary>
		private void HeaderPanel_MouseUp(Object sender, MouseButtonEventArgs e)
		{
			// Only an armed drag is cleaned up and marked handled; otherwise the event is left
			// alone.
			if (this.IsDragMode)
			{
				((FrameworkElement)sender).ReleaseMouseCapture();
				this.IsDragMode = false;
				this.startDragPoint = new Point(0, 0);
				e.Handled = true;
			}
		}

		/// <summary>
		///     切换选项卡鼠标划动事件
		/// </summary>
		private void TabItemHeaderPanel_MouseMove(Object sender, MouseEventArgs e)
		{
			this.DragStarting(true, sender, ref e);
		}

		/// <summary>
		/// isSingleTab is true for moves over a tab header and false for the title header, and it
		/// is passed through unchanged in the event args.
		/// </summary>
		private void DragStarting(Boolean isSingleTab, Object sender, ref MouseEventArgs e)
		{
			if (this.IsDragMode)
			{
				if (this.DragStart != null)
				{
					// The threshold is more than 2 units on either axis: a press at (10,10) fires
					// at (12.5,10), but not at (12,12).
					if (e.GetPosition(this).X > startDragPoint.X + 2 || e.GetPosition(this).X < startDragPoint.X - 2 ||
					    e.GetPosition(this).Y > startDragPoint.Y + 2 || e.GetPosition(this).Y < startDragPoint.Y - 2)
					{
						FrameworkElement frameworkElement = (FrameworkElement)sender;
						// Drag state and capture are cleared before the event is raised, so the
						// handler starts with no capture held.
						this.IsDragMode = false;
						this.startDragPoint = new Point(0, 0);
						frameworkElement.ReleaseMouseCapture();

						// The args carry the position relative to the sender, the pointer's screen
						// position, all contents, the selected content and the single-tab flag.
						this.DragStart(this,
							new DockingDragFloatingEventArgs(e.GetPosition(frameworkElement),
								this.PointToScreen(e.GetPosition(this)), this.dockingContents,
								(DockingContent)this.DockTabControl.SelectedItem, isSingleTab));
						this.IsDragMode = false;
						this.startDragPoint = new Point(0, 0);
						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		///     切换停靠类型单击事件
		/// </summary>
		private void buttonDockingType_Click(Object sender, RoutedEventArgs e)
		{
			if (this.DockingTypeChanged != null)
			{
				this.DockingTypeChanged(this, new DockingTypeChangedEventArgs(this.dockingContents, (DockingContent)this.DockTabControl.SelectedItem));
			}
		}

		/// <summary>
		///     DockTabControl 选择更改事件
		/// </summary>
		private void DockTabControl_SelectionChanged(Object sender, SelectionChangedEventArgs e)
		{
			// With no selection, the title text keeps its previous value and no event is raised.
			if (this.DockTabControl.SelectedItem != null)
			{
				this.textTitle.Text = ((DockingContent)this.DockTabControl.SelectedItem).Title;
				if (this.DockingTabSelectChanged != null)
				{
					this.DockingTabSelectChanged(this, new DockingTabSelectChangedArgs(this.textTitle.Text));
				}

				// Marks the routed SelectionChanged as handled, so ancestors do not receive it.
				e.Handled = true;
			}
		}

		/// <summary>
		///     关闭按钮单击事件
		/// </summary>
		/// <param name="sender">Object</param>
		/// <param name="e">RoutedEventArgs</param>
		private void buttonClose_Click(Object sender, RoutedEventArgs e)
		{
			if (this.DockTabControl.SelectedItem != null)
			{
				DockingContent dockingContent = (DockingContent)this.DockTabControl.SelectedItem;
				// Closing only sets Visible to false on the selected content; it does not remove
				// the content from the collection here.
				dockingContent.Visible = false;
			}
		}

		/// <summary>
		///     设置标题条颜色
		/// </summary>
		private void SetTitleBarBrush()
		{
			// Only AutoHidden shows the inactive brush when unfocused; every other type always
			// uses the active brush.
			if (this.dockingContents.DockingType.Equals(DockingType.AutoHidden))
			{
				if (this.hasFocused)
				{
					this.borderTitle.Background = Constants.ActiveTitleBarBackground;
				}
				else
				{
					this.borderTitle.Background = Constants.InActiveTitleBarBackground;
				}
			}
			else
			{
				this.borderTitle.Background = Constants.ActiveTitleBarBackground;
			}

			this.gridTitle.Height = Constants.TitleBarHeight;
		}

		/// <summary>
		///     获取停靠类型
		/// </summary>
		public DockingType DockingType
		{
			get { return this.dockingContents.DockingType; }
		}

		/// <summary>
		///     获取父容器面板
		/// </summary>
		public DockingPanel DockingPanel
		{
			get
			{
				// Returns the parent only when it is a DockingPanel; any other parent, or no
				// parent, gives null.
				if (this.Parent != null)
				{
					if (this.Parent is DockingPanel)
					{
						return (DockingPanel)this.Parent;
					}
					return null;
				}
				return null;
			}
		}
	}
}
