/*
 * Shows one auto-hidden docking content as a panel laid against one edge, with a draggable
 * splitter on its inner side. The constructor wraps the content in a tab control of its own, sized
 * from the shared DockingContents, and places the splitter and border on the side opposite the
 * dock edge. Hovering near that side gives the splitter a resize cursor, and a press there starts
 * a captured drag. Mouse moves then resize the panel, and release writes the size back to the
 * shared DockingContents. Leaving the panel raises CloseingPanel unless the tab control has taken
 * focus, and a docking type change in the tab control is forwarded as
 * DockingTypeAutoHiddenToVisible.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Media;
using Fit.Windows.Presentation.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
	/// <summary>
	/// Interaction logic for OverlayPanel.xaml
	/// </summary>
	public partial class OverlayPanel : UserControl
	{
		/// <summary>
		/// True from a press over the resize cursor until mouse up; while it is true, mouse moves
		/// resize the panel instead of updating the cursor.
		/// </summary>
		private bool dragStart;

        /// <summary>
        /// Press point relative to mainPanel; only the Right and Bottom resize cases read it, and
        /// mouse up resets it to the origin.
        /// </summary>
        private Point dragStartPos = new Point(0, 0);

        /// <summary>
        /// Edge the panel is docked to; it picks the margin, the border side, where the separator
        /// sits and which dimension a drag changes. Only Left, Right, Top and Bottom are handled,
        /// and any other value leaves the defaults.
        /// </summary>
        private readonly Dock dock;

        /// <summary>
        /// Shared size holder: its Width and Height seed the inner tab control in the constructor
        /// and receive the dragged size on mouse up, so a panel built later with the same object
        /// opens at that size.
        /// </summary>
        private readonly DockingContents dockingContents;

        private readonly DockingContent dockingContent;

        private readonly DockingAutoHiddenTabPanel autoHiddenTabPanel;

        /// <summary>
        /// Inner tab control that holds the single content; its HasFocused flag decides whether the
        /// panel may close.
        /// </summary>
        private readonly DockingTabControl dockingTabControl = new DockingTabControl(DockingType.AutoHidden){IsOverlayPanel = true};

        /// <summary>
        /// Splitter strip; its Cursor also acts as state, telling mouse down whether the pointer is
        /// over the resize zone.
        /// </summary>
        private readonly ContentControl separator = new ContentControl();

        /// <summary>
        /// When run, it does no work; its completion closes the panel unless cancellation was
        /// requested before DoWork ran.
        /// </summary>
        private readonly BackgroundWorker waitWorker;

        public Dock Dock
        {
            get
            {
                return dock;
            }
        }


        public DockingContents DockingContents
        {
            get
            {
                return dockingContents;
            }
        }


        public DockingContent DockingContent
        {
            get
            {
                return dockingContent;
            }
        }


        public DockingAutoHiddenTabPanel AutoHiddenTabPanel
        {
            get
            {
                return autoHiddenTabPanel;
            }
        }


        public event EventHandler CloseingPanel;
        /// <summary>
        /// Raised with this panel's DockingContents and DockingContent each time the inner tab
        /// control reports a docking type change.
        /// </summary>
        public event EventHandler<DockingTypeChangedEventArgs> DockingTypeAutoHiddenToVisible;

        /// <summary>
        /// 构造覆盖的面板
        /// </summary>
        public OverlayPanel(Dock dock, DockingContents dockingContents, DockingContent dockingContent, DockingAutoHiddenTabPanel autoHiddenTabPanel)
        {
            this.InitializeComponent();
            this.dock = dock;
            this.dockingContents = dockingContents;
            this.dockingContent = dockingContent;
            this.autoHiddenTabPanel = autoHiddenTabPanel;
            this.BorderBrush = SystemColors.ControlLightBrush;
            this.dockingTabControl.DockingTypeChanged += new EventHandler<DockingTypeChangedEventArgs>(dockingTabControl_DockingTypeChanged);
            // Each side reserves SpliterLength on the inner edge of the tab control for the
            // separator and draws a 1-pixel border on that edge. For example, docked Left, the
            // gap, the border and the separator all sit on the right.
            if (this.dock.Equals(Dock.Left))
            {
                this.dockingTabControl.Margin = new Thickness(0, 0, Constants.SpliterLength, 0);
                this.BorderThickness = new Thickness(0, 0, 1, 0);
                this.separator.HorizontalAlignment = HorizontalAlignment.Right;
                this.separator.VerticalAlignment = VerticalAlignment.Stretch;
                this.separator.ContentTemplate = this.Resources["DockingSeparatorVertical"] as DataTemplate;

            }
            else if (this.dock.Equals(Dock.Right))
            {
                this.dockingTabControl.Margin = new Thickness(Constants.SpliterLength, 0, 0, 0);
                this.BorderThickness = new Thickness(1, 0, 0, 0);
                this.separator.HorizontalAlignment = HorizontalAlignment.Left;
                this.separator.VerticalAlignment = VerticalAlignment.Stretch;
                this.separator.ContentTemplate = this.Resources["DockingSeparatorVertical"] as DataTemplate;
            }
            else if (this.dock.Equals(Dock.Top))
            {
                this.dockingTabControl.Margin = new Thickness(0, 0, 0, Constants.SpliterLength);
                this.BorderThickness = new Thickness(0, 0, 0, 1);
                this.separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.separator.VerticalAlignment = VerticalAlignment.Bottom;
                this.separator.ContentTemplate = this.Resources["DockingSeparatorHorizontal"] as DataTemplate;
            }
            else if (this.dock.Equals(Dock.Bottom))
            {
                this.dockingTabControl.Margin = new Thickness(0, Constants.SpliterLength, 0, 0);
                this.BorderThickness = new Thickness(0, 1, 0, 0);
                this.separator.HorizontalAlignment = HorizontalAlignment.Stretch;
                this.separator.VerticalAlignment = VerticalAlignment.Top;
                this.separator.ContentTemplate = this.Resources["DockingSeparatorHorizontal"] as DataTemplate;
            }
            // The inner size starts from the shared holder, and the content joins the inner tab
            // control before both children go into mainPanel. The separator is added second, so it
            // is drawn over the tab control.
            this.dockingTabControl.DockingContents.Height = this.dockingContents.Height;
            this.dockingTabControl.DockingContents.Width = this.dockingContents.Width;
            this.dockingTabControl.DockingContents.Contents.Add(this.dockingContent);
            this.mainPanel.Children.Add(this.dockingTabControl);
            this.mainPanel.Children.Add(this.separator);
            this.waitWorker = new BackgroundWorker();
            this.waitWorker.WorkerSupportsCancellation = true;
            this.waitWorker.RunWorkerCompleted+= new RunWorkerCompletedEventHandler(waitWorker_RunWorkerCompleted);
            this.waitWorker.DoWork+=new DoWorkEventHandler(waitWorker_DoWork);
        }

        private void waitWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancel copies any cancellation requested before the work ran, so RunWorkerCompleted
            // sees Cancelled and skips closing.
            e.Cancel = this.waitWorker.CancellationPending;
        }

        private void waitWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(!e.Cancelled)
            {
                this.CloseOverlayPanel();
            }
        }

        private void dockingTabControl_DockingTypeChanged(object sender, EventArgs e)
        {
            if (this.DockingTypeAutoHiddenToVisible != null)
            {
                this.DockingTypeAutoHiddenToVisible(this, new DockingTypeChangedEventArgs(this.dockingContents,this.dockingContent));
            }
        }

        private void CloseOverlayPanel()
        {
            // Focus inside the inner tab control keeps the panel open; this class only ever sets
            // HasFocused to true.
            if (!this.dockingTabControl.HasFocused)
            {
                if (this.CloseingPanel != null)
                {
                    this.CloseingPanel(this, new EventArgs());
                }
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.dockingTabControl.HasFocused)
            {
                CloseOverlayPanel();
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing Contents releases the content from this panel's tab control before the two
            // hosts are disposed.
            this.dockingTabControl.DockingContents.Contents.Clear();
            this.elemntHost.Dispose();
            this.windowsFormsHost.Dispose();
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // This class never resets the flag, so after any focus inside the panel, mouse leave
            // no longer closes it from here; marking the event handled stops it from bubbling
            // further.
            this.dockingTabControl.HasFocused = true;
            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // From load on, every size change of the panel, drags included, is copied to the inner
            // contents.
            this.SizeChanged+=new SizeChangedEventHandler(OverlayPanel_SizeChanged);
        }

        private void OverlayPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The inner contents follow the panel's actual size; mouse up later copies this size
            // to the shared holder.
            this.dockingTabControl.DockingContents.Width = this.ActualWidth;
            this.dockingTabControl.DockingContents.Height = this.ActualHeight;
        }

        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is relative to mainPanel, and both the resize math and the cursor zone
            // test use it.
            Point point = e.GetPosition(this.mainPanel);
            if (this.dragStart)
            {
                // Truncate drops fractional pixels so the computed size stays whole.
                double width = Math.Truncate(this.ActualWidth);
                double height = Math.Truncate(this.ActualHeight);
                if (this.dock.Equals(Dock.Left))
                {
                    // This simplifies to point.X + SpliterLength / 2, so the splitter's middle
                    // sits under the pointer. For example, a pointer at X 180 with a splitter of 6
                    // gives 183, which is then raised to at least ResizeLimit + SpliterLength.
                    width = width + (point.X - (width - Constants.SpliterLength / 2));
                    this.Width = Math.Truncate(Math.Max(width, (Constants.ResizeLimit + Constants.SpliterLength)));
                }
                else if (this.dock.Equals(Dock.Right))
                {
                    // Docked Right, the width grows by how far the pointer has moved left of the
                    // press point. For example, pressed at X 3 and now at X -17, the current width
                    // grows by 20.
                    width = width + (this.dragStartPos.X - point.X);
                    this.Width = Math.Truncate(Math.Max(width, (Constants.ResizeLimit + Constants.SpliterLength)));
                }
                else if (this.dock.Equals(Dock.Top))
                {
                    // Same as the Left case on the vertical axis: the new height is point.Y +
                    // SpliterLength / 2.
                    height = height + (point.Y - (height - Constants.SpliterLength / 2));
                    this.Height = Math.Truncate(Math.Max(height, (Constants.ResizeLimit + Constants.SpliterLength)));
                }
                else if (this.dock.Equals(Dock.Bottom))
                {
                    // Same as the Right case on the vertical axis: the height grows by how far the
                    // pointer has moved above the press point.
                    height = height + (this.dragStartPos.Y - point.Y);
                    this.Height = Math.Truncate(Math.Max(height, (Constants.ResizeLimit + Constants.SpliterLength)));
                }
                e.Handled = true;
            }
            else
            {
                // The resize zone is the SpliterLength strip on the inner edge: for Left, X from
                // ActualWidth - SpliterLength onward; for Right, X up to SpliterLength. Outside
                // the strip the cursor goes back to null, which means inherited.
                if (this.dock.Equals(Dock.Left))
                {
                    if (point.X >= (this.ActualWidth - Constants.SpliterLength))
                    {
                        this.separator.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        this.separator.Cursor = null;
                    }
                }
                else if (this.dock.Equals(Dock.Right))
                {
                    if (point.X <= Constants.SpliterLength)
                    {
                        this.separator.Cursor = Cursors.SizeWE;
                    }
                    else
                    {
                        this.separator.Cursor = null;
                    }
                }
                else if (this.dock.Equals(Dock.Top))
                {
                    if (point.Y >= (this.ActualHeight - Constants.SpliterLength))
                    {
                        this.separator.Cursor = Cursors.SizeNS;
                    }
                    else
                    {
                        this.separator.Cursor = null;
                    }
                }
                else if (this.dock.Equals(Dock.Bottom))
                {
                    if (point.Y <= Constants.SpliterLength)
                    {
                        this.separator.Cursor = Cursors.SizeNS;
                    }
                    else
                    {
                        this.separator.Cursor = null;
                    }
                }
                e.Handled = true;
            }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                // A drag can start only after a hover has set a resize cursor. Capturing the mouse
                // on the separator keeps mouse events routed through the panel while the pointer
                // is outside it.
                if (this.separator.Cursor == Cursors.SizeWE || this.separator.Cursor == Cursors.SizeNS)
                {
                    this.dragStartPos = e.GetPosition(this.mainPanel);
                    this.separator.CaptureMouse();
                    this.dragStart = true;
                    e.Handled = true;
                }
            }
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.dragStart)
            {
                this.separator.ReleaseMouseCapture();
                this.dragStartPos = new Point(0, 0);
                this.dragStart = false;
                // Copying the final inner size to the shared holder keeps the new size for later
                // panels built from it.
                this.dockingContents.Width = this.dockingTabControl.DockingContents.Width;
                this.dockingContents.Height = this.dockingTabControl.DockingContents.Height;
                e.Handled = true;
            }
        }
    }
}
