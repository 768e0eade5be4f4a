/*
 * Lays out two docking panels side by side or one above the other, with a draggable bar between
 * them, so that the two panels plus the bar add up to the parent panel's size. The constructor
 * records the panels' starting content sizes. The Loaded handler turns those into real panel sizes
 * and then subscribes to the parent's SizeChanged, which the Unloaded handler removes again.
 * Pressing the left button on the bar captures the mouse, each move resizes both panels through
 * SetPanelSize, and releasing the button ends the drag. SetPanelSize also stores the new sizes, so
 * a later Loaded can reuse them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// DockingPanelSpliter.xaml 的交互逻辑
    /// </summary>
    public partial class DockingPanelSpliter : UserControl
    {
        #region member

        /// <summary>
        /// Mouse position, relative to this control, recorded when the left button was pressed;
        /// every move during the drag is measured from it.
        /// </summary>
        private Point currentPosition = new Point();
        /// <summary>
        /// True only between a left-button press on the bar and the next release; mouse moves are
        /// ignored at all other times.
        /// </summary>
        private bool isDrag = false;

        /// <summary>
        /// The panel before the bar (left or top) and the panel after it (right or bottom);
        /// parentPanel is the container whose actual size the two panels and the bar share.
        /// </summary>
        private readonly DockingPanel firstPanel;
        private readonly DockingPanel lastPanel;
        private readonly DockingPanel parentPanel;
        /// <summary>
        /// True gives left and right panels with a vertical bar; false stacks them with a
        /// horizontal bar. Every handler picks its axis from this flag.
        /// </summary>
        private readonly bool isLeftRight;

        /// <summary>
        /// Last known sizes of the two panels. They start as the content sizes, which can be NaN
        /// when no size was set. SetPanelSize overwrites them after each drag step, and
        /// UserControl_Loaded reads them to decide how to split.
        /// </summary>
        private Size firstPanelSize;
        private Size lastPanelSize;

        #endregion member

        #region ctor

        /// <summary>
        /// The caller supplies both panels and their parent. The SizeChanged subscription is left
        /// to UserControl_Loaded, which first splits the parent using its actual size.
        /// </summary>
        public DockingPanelSpliter(bool isLeftRight, DockingPanel firstPanel, DockingPanel lastPanel, DockingPanel parentPanel)
        {
            this.InitializeComponent();

            this.firstPanel = firstPanel;
            this.lastPanel = lastPanel;
            this.isLeftRight = isLeftRight;
            this.parentPanel = parentPanel;
            // These are the requested Width and Height of each panel's contents, not their actual
            // sizes, so they are NaN when unset; Loaded treats NaN as no saved size and splits
            // evenly.
            this.firstPanelSize = new Size(this.firstPanel.DockingTabControl.DockingContents.Width, this.firstPanel.DockingTabControl.DockingContents.Height);
            this.lastPanelSize = new Size(this.lastPanel.DockingTabControl.DockingContents.Width, this.lastPanel.DockingTabControl.DockingContents.Height);
            // Each orientation has its own resource template for drawing the bar; if the key is
            // missing or is not a DataTemplate, the cast yields null.
            if (isLeftRight)
            {
                this.contentControlSeparator.ContentTemplate = this.Resources["DockingSeparatorVertical"] as System.Windows.DataTemplate;
            }
            else
            {
                this.contentControlSeparator.ContentTemplate = this.Resources["DockingSeparatorHorizontal"] as System.Windows.DataTemplate;
            }
        }

        /// <summary>
        /// Keeps the two panels filling the parent when it resizes. Along the split axis, the new
        /// length minus the bar is shared in the panels' current proportions; across the axis, both
        /// panels simply take the new length.
        /// </summary>
        private void parentPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.WidthChanged)
            {
                if (this.isLeftRight)
                {
                    // Example: panels of 200 and 400 in a parent that is now 900 wide give tWidth
                    // = 900 - SpliterLength. The first panel gets one third of that and the last
                    // two thirds, each raised to at least ResizeLimit.
                    var width = firstPanel.ActualWidth + lastPanel.ActualWidth;
                    var tWidth = e.NewSize.Width - Constants.SpliterLength;
                    var firstPer = firstPanel.ActualWidth / width;
                    var lastPer = lastPanel.ActualWidth / width;
                    this.firstPanel.Width = System.Math.Max(tWidth * firstPer, Constants.ResizeLimit);
                    this.lastPanel.Width = System.Math.Max(tWidth * lastPer, Constants.ResizeLimit);
                }
                else
                {
                    // Stacked panels span the full width, so both take the parent's new width
                    // unchanged.
                    this.firstPanel.Width = e.NewSize.Width;
                    this.lastPanel.Width = e.NewSize.Width;
                }
            }

            if (e.HeightChanged)
            {
                if (this.isLeftRight)
                {
                    this.firstPanel.Height = e.NewSize.Height;
                    this.lastPanel.Height = e.NewSize.Height;
                }
                else
                {
                    // Same proportional split as the width branch, applied to heights when the
                    // panels are stacked.
                    var height = firstPanel.ActualHeight + lastPanel.ActualHeight;
                    var tHeight = e.NewSize.Height - Constants.SpliterLength;
                    var firstPer = firstPanel.ActualHeight / height;
                    var lastPer = lastPanel.ActualHeight / height;
                    this.firstPanel.Height = System.Math.Max(tHeight * firstPer, Constants.ResizeLimit);
                    this.lastPanel.Height = System.Math.Max(tHeight * lastPer, Constants.ResizeLimit);
                }
            }
        }

        #endregion ctor

        #region  private method

        /// <summary>
        /// Starts a drag on a left-button press. Capturing the mouse keeps move and up events
        /// arriving here even after the pointer leaves the thin bar, and marking the event handled
        /// keeps other handlers from treating the press.
        /// </summary>
        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                this.isDrag = true;
                this.currentPosition = e.GetPosition(this);
                this.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// While dragging, turns the pointer's offset along the split axis into a length and passes
        /// it to SetPanelSize; movement across that axis is ignored.
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this.isDrag)
            {
                double length;
                if (this.isLeftRight)
                {
                    // A positive length means the pointer moved right (or down) from the press
                    // point, which makes the first panel larger.
                    length = e.GetPosition(this).X - currentPosition.X;
                }
                else
                {
                    length = e.GetPosition(this).Y - currentPosition.Y;
                }
                this.SetPanelSize(length);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Moves the boundary by length. The last panel's size changes by -length, and the first
        /// panel gets whatever the parent has left after the last panel and the bar, so the three
        /// always add up to the parent. If either side would reach ResizeLimit or less, that side
        /// is pinned at ResizeLimit and the other takes the rest. Results are truncated to whole
        /// units.
        /// </summary>
        private void SetPanelSize(double length)
        {
            if (this.isLeftRight)
            {
                // Example: with the first panel at ResizeLimit + 10 and length -25, the sum falls
                // 15 below the limit. The first panel is pinned at ResizeLimit, and the last panel
                // gets the parent width minus ResizeLimit minus the bar.
                if (this.firstPanel.ActualWidth + length <= Constants.ResizeLimit)
                {
                    this.firstPanel.Width = Constants.ResizeLimit;
                    this.lastPanel.Width = System.Math.Truncate(this.parentPanel.ActualWidth - Constants.ResizeLimit - Constants.SpliterLength);
                }
                else if (this.lastPanel.ActualWidth - length <= Constants.ResizeLimit)
                {
                    this.lastPanel.Width = Constants.ResizeLimit;
                    this.firstPanel.Width = System.Math.Truncate(this.parentPanel.ActualWidth - Constants.ResizeLimit - Constants.SpliterLength);
                }
                else
                {
                    // Example: last panel 300 wide, length 20, parent 600. The last panel becomes
                    // 280 and the first becomes 600 - 280 - SpliterLength. The next line reads
                    // lastPanel.Width, the value just set, not the old ActualWidth.
                    this.lastPanel.Width = System.Math.Truncate(this.lastPanel.ActualWidth - length);
                    this.firstPanel.Width = System.Math.Truncate(this.parentPanel.ActualWidth - this.lastPanel.Width - Constants.SpliterLength);
                }
            }
            else
            {
                // Vertical counterpart of the branch above, using heights and the parent's actual
                // height.
                if (this.firstPanel.ActualHeight + length <= Constants.ResizeLimit)
                {
                    this.firstPanel.Height = Constants.ResizeLimit;
                    this.lastPanel.Height = System.Math.Truncate(this.parentPanel.ActualHeight - Constants.ResizeLimit - Constants.SpliterLength);
                }
                else if (this.lastPanel.ActualHeight - length <= Constants.ResizeLimit)
                {
                    this.lastPanel.Height = Constants.ResizeLimit;
                    this.firstPanel.Height = System.Math.Truncate(this.parentPanel.ActualHeight - Constants.ResizeLimit - Constants.SpliterLength);
                }
                else
                {
                    this.lastPanel.Height = System.Math.Truncate(this.lastPanel.ActualHeight - length);
                    this.firstPanel.Height = System.Math.Truncate(this.parentPanel.ActualHeight - this.lastPanel.Height - Constants.SpliterLength);
                }
            }

            // Saved for UserControl_Loaded, which restores these sizes when, together with the
            // bar, they exactly fill the parent.
            this.firstPanelSize = new Size(this.firstPanel.Width, this.firstPanel.Height);
            this.lastPanelSize = new Size(this.lastPanel.Width, this.lastPanel.Height);
        }

        /// <summary>
        /// Ends a drag started by Grid_PreviewMouseDown. A release with no active drag is left
        /// unhandled.
        /// </summary>
        private void Grid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.isDrag)
            {
                this.isDrag = false;
                this.ReleaseMouseCapture();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Removes the SizeChanged subscription made in UserControl_Loaded. A newly created
        /// delegate still removes it, because delegates compare equal when their target and method
        /// match.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            this.parentPanel.SizeChanged -= new SizeChangedEventHandler(parentPanel_SizeChanged);
        }

        /// <summary>
        /// Sets the bar's cursor and thickness for its orientation, chooses the split along that
        /// axis from the saved sizes, stretches both panels across the other axis, and only then
        /// starts following the parent's size changes.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.isLeftRight)
            {
                this.Cursor = Cursors.SizeWE;
                this.Width = Constants.SpliterLength;

                // Splits evenly when either saved size is NaN or both still equal DefaultSize.
                // Double.Equals treats two NaNs as equal, unlike ==, so an unset size is detected
                // here. Example: a parent 601 wide gives first = Truncate(300.5 - SpliterLength /
                // 2), and the last panel gets what remains after the first panel and the bar; each
                // is at least ResizeLimit.
                if (lastPanelSize.Width.Equals(Double.NaN) || firstPanelSize.Width.Equals(Double.NaN) || (lastPanelSize.Width.Equals(Constants.DefaultSize.Width) && firstPanelSize.Width.Equals(Constants.DefaultSize.Width)))
                {
                    this.firstPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth / 2 - Constants.SpliterLength / 2, Constants.ResizeLimit));
                    this.lastPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth - this.firstPanel.Width - Constants.SpliterLength, Constants.ResizeLimit));
                }
                else
                {
                    // If the saved sizes plus the bar exactly fill the parent, they are used as
                    // they are. Otherwise the smaller saved side is kept, at least ResizeLimit,
                    // and the larger side absorbs the difference.
                    if (this.parentPanel.ActualWidth.Equals(lastPanelSize.Width + firstPanelSize.Width + Constants.SpliterLength))
                    {
                        this.firstPanel.Width = firstPanelSize.Width;
                        this.lastPanel.Width = lastPanelSize.Width;
                    }
                    else if (lastPanelSize.Width > firstPanelSize.Width && firstPanelSize.Width < this.parentPanel.ActualWidth)
                    {
                        // Example: saved sizes of 150 and 500 with the parent now 800. The first
                        // panel keeps 150 and the last gets 800 - SpliterLength - 150.
                        this.firstPanel.Width = System.Math.Truncate(System.Math.Max(firstPanelSize.Width, Constants.ResizeLimit));
                        this.lastPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth - Constants.SpliterLength - this.firstPanel.Width, Constants.ResizeLimit));
                    }
                    else if (firstPanelSize.Width > lastPanelSize.Width && lastPanelSize.Width < this.parentPanel.ActualWidth)
                    {
                        this.lastPanel.Width = System.Math.Truncate(System.Math.Max(lastPanelSize.Width, Constants.ResizeLimit));
                        this.firstPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth - Constants.SpliterLength - this.lastPanel.Width, Constants.ResizeLimit));
                    }
                    else
                    {
                        // Reached when the two saved widths are equal, or when the smaller one is
                        // not less than the parent's width.
                        this.firstPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth / 2 - Constants.SpliterLength / 2, Constants.ResizeLimit));
                        this.lastPanel.Width = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualWidth - this.firstPanel.Width - Constants.SpliterLength, Constants.ResizeLimit));
                    }
                }
                // In a side-by-side split both panels take the parent's height here.
                this.firstPanel.Height = System.Math.Truncate(this.parentPanel.ActualHeight);
                this.lastPanel.Height = System.Math.Truncate(this.parentPanel.ActualHeight);
            }
            else
            {
                this.Cursor = Cursors.SizeNS;
                this.Height = Constants.SpliterLength;

                // Same decision as the side-by-side branch, applied to heights.
                if (lastPanelSize.Height.Equals(Double.NaN) || firstPanelSize.Height.Equals(Double.NaN) || (lastPanelSize.Height.Equals(Constants.DefaultSize.Height) && firstPanelSize.Height.Equals(Constants.DefaultSize.Height)))
                {
                    this.firstPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight / 2 - Constants.SpliterLength / 2, Constants.ResizeLimit));
                    this.lastPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight - this.firstPanel.Height - Constants.SpliterLength, Constants.ResizeLimit));
                }
                else
                {
                    if (this.parentPanel.ActualHeight.Equals(lastPanelSize.Height + firstPanelSize.Height + Constants.SpliterLength))
                    {
                        this.firstPanel.Height = firstPanelSize.Height;
                        this.lastPanel.Height = lastPanelSize.Height;
                    }
                    else if (lastPanelSize.Height > firstPanelSize.Height && firstPanelSize.Height < this.parentPanel.ActualHeight)
                    {
                        this.firstPanel.Height = System.Math.Truncate(System.Math.Max(firstPanelSize.Height, Constants.ResizeLimit));
                        this.lastPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight - Constants.SpliterLength - this.firstPanel.Height, Constants.ResizeLimit));
                    }
                    else if (firstPanelSize.Height > lastPanelSize.Height && lastPanelSize.Height < this.parentPanel.ActualHeight)
                    {
                        this.lastPanel.Height = System.Math.Truncate(System.Math.Max(lastPanelSize.Height, Constants.ResizeLimit));
                        this.firstPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight - Constants.SpliterLength - this.lastPanel.Height, Constants.ResizeLimit));
                    }
                    else
                    {
                        this.firstPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight / 2 - Constants.SpliterLength / 2, Constants.ResizeLimit));
                        this.lastPanel.Height = System.Math.Truncate(System.Math.Max(this.parentPanel.ActualHeight - this.firstPanel.Height - Constants.SpliterLength, Constants.ResizeLimit));
                    }
                }

                // Stacked panels each span the parent's full width.
                this.firstPanel.Width = System.Math.Truncate(this.parentPanel.ActualWidth);
                this.lastPanel.Width = System.Math.Truncate(this.parentPanel.ActualWidth);
            }
            // Subscribed only after the initial sizes are set; UserControl_Unloaded removes this
            // subscription.
            this.parentPanel.SizeChanged += new SizeChangedEventHandler(parentPanel_SizeChanged);
        }

        #endregion  private method
    }
}
