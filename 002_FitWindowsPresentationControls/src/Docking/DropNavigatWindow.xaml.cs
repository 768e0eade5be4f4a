/*
 * Shows the drag-and-drop docking guide as its own window. The guide has a centre cross of drop
 * points (PanelOverNavi holding TopDock, BottomDock, LeftDock, RightDock and Tab), outer edge
 * tabs, and a preview polygon of where a dragged pane would land. The caller first places the
 * cross with one of the Show methods, which also bind each drop point to its IDropSurface. During
 * the drag it calls NaviPositionHitTest to draw the preview, and GetDropInformation to learn which
 * drop point is under the pointer. Both hit-test methods share the hitResult field, which only
 * DropHitTestFilter writes during a VisualTreeHelper.HitTest walk.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public partial class DropNavigatWindow : Window
    {
        /// <summary>
        /// Holds the result of the hit-test walk. It is cleared before each HitTest call, set by
        /// DropHitTestFilter to the visible DropPoint where the walk stopped, and read right after
        /// the call returns.
        /// </summary>
        private DependencyObject hitResult;
        private readonly DockingManager dockingManager;
        /// <summary>
        /// Only the constructor reads this, to decide once whether the outer edge tabs are shown.
        /// </summary>
        private readonly bool isFloatingWindow;

        public DropNavigatWindow(DockingManager dockingManager, bool isFloatingWindow)
        {
            InitializeComponent();
            this.dockingManager = dockingManager;
            this.isFloatingWindow = isFloatingWindow;
            // A floating-window guide offers only the centre cross. The outer edge tabs are
            // collapsed here, and nothing in this class shows them again.
            if (this.isFloatingWindow)
            {
                this.TopTab.Visibility = Visibility.Collapsed;
                this.LeftTab.Visibility = Visibility.Collapsed;
                this.RightTab.Visibility = Visibility.Collapsed;
                this.BottomTab.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Centres the cross over a docked panel, where position and size give that panel's screen
        /// rectangle. All five centre drop points, Tab included, are bound to dropSurface.
        /// </summary>
        public void ShowDockingPanelDropPoint(Point position, Size size, IDropSurface dropSurface)
        {
            // Hidden, not Collapsed, so the panel keeps the measured ActualWidth and ActualHeight
            // that the centring below reads.
            this.PanelOverNavi.Visibility = Visibility.Hidden;
            // Subtracting the window's Left/Top turns screen coordinates into window coordinates,
            // and half the spare space centres the panel, truncated to whole pixels. For example,
            // X=500, Left=100, Width=300 and a panel 96 wide give 400 + 102 = 502.
            Point panelOverNaviPosition = new Point((int)(position.X - this.Left + (size.Width - this.PanelOverNavi.ActualWidth) / 2),
                (int)(position.Y - this.Top + (size.Height - this.PanelOverNavi.ActualHeight) / 2));
            this.TopDock.DropSurface = dropSurface;
            this.BottomDock.DropSurface = dropSurface;
            this.LeftDock.DropSurface = dropSurface;
            this.RightDock.DropSurface = dropSurface;
            this.Tab.DropSurface = dropSurface;
            this.PanelOverNavi.Margin = new Thickness(panelOverNaviPosition.X, panelOverNaviPosition.Y, 0, 0);
            this.PanelOverNavi.Visibility = Visibility.Visible;
            this.TopDock.Visibility = Visibility.Visible;
            this.BottomDock.Visibility = Visibility.Visible;
            this.LeftDock.Visibility = Visibility.Visible;
            this.RightDock.Visibility = Visibility.Visible;
            this.Tab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Centres the cross over the docking manager's document area. The four edges target its
        /// DocumentDropSurface, while Tab is unbound and collapsed, so tabbing into the document is
        /// not offered here.
        /// </summary>
        public void ShowInnerPanelDropPoint()
        {
            this.PanelOverNavi.Visibility = Visibility.Hidden;
            this.TopDock.DropSurface = this.dockingManager.DocumentDropSurface;
            this.BottomDock.DropSurface = this.dockingManager.DocumentDropSurface;
            this.LeftDock.DropSurface = this.dockingManager.DocumentDropSurface;
            this.RightDock.DropSurface = this.dockingManager.DocumentDropSurface;
            this.Tab.DropSurface = null;
            Point position = this.dockingManager.DocumentPosition;
            Size size = this.dockingManager.DocumentSize;
            position.X -= this.Left;
            position.Y -= this.Top;
            // Uses a fixed 96 for the panel size rather than ActualWidth. For example,
            // DocumentPosition (300,200), a window at (100,50) and size 400x300 give a margin of
            // (200+152, 150+102) = (352, 252).
            this.PanelOverNavi.Margin = new Thickness((int)(position.X + (size.Width - 96) / 2), (int)(position.Y + (size.Height - 96) / 2), 0, 0);
            this.PanelOverNavi.Visibility = Visibility.Visible;
            this.TopDock.Visibility = Visibility.Visible;
            this.BottomDock.Visibility = Visibility.Visible;
            this.LeftDock.Visibility = Visibility.Visible;
            this.RightDock.Visibility = Visibility.Visible;
            this.Tab.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Undoes any Show call. Every centre drop point is unbound and collapsed, along with the
        /// panel and the preview; the outer edge tabs keep their visibility.
        /// </summary>
        public void CollapsedInnerDropPoint()
        {
            this.TopDock.DropSurface = null;
            this.BottomDock.DropSurface = null;
            this.LeftDock.DropSurface = null;
            this.RightDock.DropSurface = null;
            this.Tab.DropSurface = null;
            this.PanelOverNavi.Visibility = Visibility.Collapsed;
            this.TopDock.Visibility = Visibility.Collapsed;
            this.BottomDock.Visibility = Visibility.Collapsed;
            this.LeftDock.Visibility = Visibility.Collapsed;
            this.RightDock.Visibility = Visibility.Collapsed;
            this.Tab.Visibility = Visibility.Collapsed;
            this.previewframe.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Centres the cross within this window's own size rather than over a given rectangle. All
        /// five drop points, Tab included, target dropSurface.
        /// </summary>
        public void ShowFloatingWindowDropPoint(IDropSurface dropSurface)
        {
            this.PanelOverNavi.Visibility = Visibility.Hidden;
            // The same centring as above, but with no window offset because the cross sits in this
            // window's own client area.
            Point panelOverNaviPosition = new Point((int)((this.ActualWidth - this.PanelOverNavi.ActualWidth) / 2),
                (int)((this.ActualHeight - this.PanelOverNavi.ActualHeight) / 2));
            this.TopDock.DropSurface = dropSurface;
            this.BottomDock.DropSurface = dropSurface;
            this.LeftDock.DropSurface = dropSurface;
            this.RightDock.DropSurface = dropSurface;
            this.Tab.DropSurface = dropSurface;
            this.PanelOverNavi.Margin = new Thickness(panelOverNaviPosition.X, panelOverNaviPosition.Y, 0, 0);
            this.PanelOverNavi.Visibility = Visibility.Visible;
            this.TopDock.Visibility = Visibility.Visible;
            this.BottomDock.Visibility = Visibility.Visible;
            this.LeftDock.Visibility = Visibility.Visible;
            this.RightDock.Visibility = Visibility.Visible;
            this.Tab.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Returns whether the hit test at point, in this window's coordinates, finds a visible
        /// drop point. On a hit it draws previewframe where the pane would dock. The preview is
        /// collapsed first, so a miss leaves nothing shown.
        /// </summary>
        public bool NaviPositionHitTest(Point point)
        {
            bool hit = false;
            this.hitResult = null;
            this.previewframe.Visibility = Visibility.Collapsed;
            VisualTreeHelper.HitTest(this,
                new HitTestFilterCallback(DropHitTestFilter),
                new HitTestResultCallback(DropHitTestResult),
                new PointHitTestParameters(point));
            if (this.hitResult != null)
            {
                hit = true;
                DropPoint drop = (DropPoint)this.hitResult;
                // A bound surface is used as a FrameworkElement for its size and screen position.
                // A null surface is handled in the else branch against the whole docking manager.
                FrameworkElement dropSurfaceElement = (FrameworkElement)drop.DropSurface;
                Size previewSize;
                Point previewPosition;
                Point translatePreviewPosition;
                if (dropSurfaceElement != null)
                {
                    this.previewframe.HorizontalAlignment = HorizontalAlignment.Left;
                    this.previewframe.VerticalAlignment = VerticalAlignment.Top;
                    // The preview is worked out in screen coordinates, and this offset turns it
                    // into window coordinates at the margin below.
                    translatePreviewPosition = new Point(this.Left, this.Top);
                    // 根据DropPoint 计算预计位置
                    switch (drop.DropPointType)
                    {
                        case DropPointType.Top:
                            // Beside a document the preview is a strip of the default height;
                            // beside another panel it takes half of that panel's height.
                            if (drop.DropSurface.DockingType.Equals(DockingType.Document))
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth, Constants.DefaultSize.Height);
                            }
                            else
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth, dropSurfaceElement.ActualHeight / 2);
                            }
                            previewPosition = new Point(
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).X,
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).Y);
                            break;
                        case DropPointType.Bottom:
                            if (drop.DropSurface.DockingType.Equals(DockingType.Document))
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth, Constants.DefaultSize.Height);
                            }
                            else
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth, dropSurfaceElement.ActualHeight / 2);
                            }
                            // Pushed down by the unused height so the strip hugs the bottom edge.
                            // For example, a surface at screen (200,100) sized 400x300, not a
                            // document, gives size 400x150 at position (200,250).
                            previewPosition = new Point(
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).X,
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).Y + (dropSurfaceElement.ActualHeight - previewSize.Height));
                            break;
                        case DropPointType.Left:
                            previewPosition = new Point(
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).X,
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).Y);
                            if (drop.DropSurface.DockingType.Equals(DockingType.Document))
                            {
                                previewSize = new Size(Constants.DefaultSize.Width, dropSurfaceElement.ActualHeight);
                            }
                            else
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth / 2, dropSurfaceElement.ActualHeight);
                            }
                            break;
                        case DropPointType.Right:
                            if (drop.DropSurface.DockingType.Equals(DockingType.Document))
                            {
                                previewSize = new Size(Constants.DefaultSize.Width, dropSurfaceElement.ActualHeight);
                            }
                            else
                            {
                                previewSize = new Size(dropSurfaceElement.ActualWidth / 2, dropSurfaceElement.ActualHeight);
                            }
                            // Pushed right by the unused width so the strip hugs the right edge.
                            // For example, the same 400x300 surface at (200,100) gives size
                            // 200x300 at (400,100).
                            previewPosition = new Point(
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).X + (dropSurfaceElement.ActualWidth - previewSize.Width),
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).Y);
                            break;
                        // Tab, and any type not listed above, previews the whole surface.
                        default:
                            previewPosition = new Point(
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).X,
                                dropSurfaceElement.PointToScreen(new Point(0, 0)).Y);
                            previewSize = new Size(dropSurfaceElement.ActualWidth, dropSurfaceElement.ActualHeight);
                            break;
                    }
                }
                else
                {
                    // Here the position stays zero and alignment pushes the strip to the matching
                    // edge. The strip spans the docking manager's full width or height.
                    translatePreviewPosition = new Point(0, 0);
                    switch (drop.DropPointType)
                    {
                        case DropPointType.Top:
                            this.previewframe.HorizontalAlignment = HorizontalAlignment.Left;
                            this.previewframe.VerticalAlignment = VerticalAlignment.Top;
                            previewPosition = new Point(0, 0);
                            previewSize = new Size(dockingManager.ActualWidth, Constants.DefaultSize.Height);
                            break;
                        case DropPointType.Bottom:
                            this.previewframe.HorizontalAlignment = HorizontalAlignment.Left;
                            this.previewframe.VerticalAlignment = VerticalAlignment.Bottom;
                            previewPosition = new Point(0, 0);
                            previewSize = new Size(dockingManager.ActualWidth, Constants.DefaultSize.Height);
                            break;
                        case DropPointType.Left:
                            this.previewframe.HorizontalAlignment = HorizontalAlignment.Left;
                            this.previewframe.VerticalAlignment = VerticalAlignment.Top;
                            previewPosition = new Point(0, 0);
                            previewSize = new Size(Constants.DefaultSize.Width, dockingManager.ActualHeight);
                            break;
                        case DropPointType.Right:
                            this.previewframe.HorizontalAlignment = HorizontalAlignment.Right;
                            this.previewframe.VerticalAlignment = VerticalAlignment.Top;
                            previewPosition = new Point(0, 0);
                            previewSize = new Size(Constants.DefaultSize.Width, dockingManager.ActualHeight);
                            break;
                        // An unlisted type yields an empty preview, and the alignment is left as
                        // it was.
                        default:
                            previewPosition = new Point(0, 0);
                            previewSize = new Size(0, 0);
                            break;
                    }

                }

                this.previewframe.Points.Clear();
                // The Tab preview is the surface outline with a tab notch, where the bottom
                // 20-pixel band only reaches min(60, width/2). For example, 400x300 gives
                // (0,0),(400,0),(400,280),(60,280),(60,300),(0,300).
                if (drop.DropPointType.Equals(DropPointType.Tab))
                {
                    this.previewframe.Points.Add(new Point(0, 0));
                    this.previewframe.Points.Add(new Point(previewSize.Width, 0));
                    this.previewframe.Points.Add(new Point(previewSize.Width, previewSize.Height - 20));
                    this.previewframe.Points.Add(new Point(Math.Min(60, previewSize.Width / 2), previewSize.Height - 20));
                    this.previewframe.Points.Add(new Point(Math.Min(60, previewSize.Width / 2), previewSize.Height));
                    this.previewframe.Points.Add(new Point(0, previewSize.Height));
                }
                else
                {
                    this.previewframe.Points.Add(new Point(0, 0));
                    this.previewframe.Points.Add(new Point(previewSize.Width, 0));
                    this.previewframe.Points.Add(new Point(previewSize.Width, previewSize.Height));
                    this.previewframe.Points.Add(new Point(0, previewSize.Height));
                }
                // The margin is the screen position minus the window offset. It is zero in the
                // edge-tab branch, where alignment does the placing.
                this.previewframe.Margin = new Thickness(previewPosition.X - translatePreviewPosition.X, previewPosition.Y - translatePreviewPosition.Y, 0, 0);
                // An explicit size is needed so the alignment-placed edge-tab strips get their
                // extent.
                this.previewframe.Width = previewSize.Width;
                this.previewframe.Height = previewSize.Height;
                this.previewframe.Visibility = Visibility.Visible;
            }

            return hit;
        }

        /// <summary>
        /// Runs the same hit test as NaviPositionHitTest but only returns the drop point found, or
        /// null. It also collapses the preview.
        /// </summary>
        public DropPoint GetDropInformation(Point point)
        {
            DropPoint dropPoint = null;
            this.hitResult = null;
            this.previewframe.Visibility = Visibility.Collapsed;
            VisualTreeHelper.HitTest(this,
                new HitTestFilterCallback(DropHitTestFilter),
                new HitTestResultCallback(DropHitTestResult),
                new PointHitTestParameters(point));
            if (this.hitResult != null)
            {
                dropPoint = (DropPoint)this.hitResult;
            }
            return dropPoint;
        }

        /// <summary>
        /// Ends the walk at the first reported hit. The chosen drop point is captured by the
        /// filter, not here.
        /// </summary>
        private static HitTestResultBehavior DropHitTestResult(HitTestResult result)
        {
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// Records the first visible DropPoint the walk reaches and stops the whole test there. Any
        /// other visual, including a Hidden or Collapsed DropPoint, is skipped itself while its
        /// children are still tested.
        /// </summary>
        private HitTestFilterBehavior DropHitTestFilter(DependencyObject dependencyObject)
        {
            bool hit = false;
            if (dependencyObject is DropPoint)
            {
                if (((DropPoint)dependencyObject).Visibility.Equals(Visibility.Visible))
                {
                    hit = true;
                    hitResult = dependencyObject;
                }
            }

            if (hit)
            {
                return HitTestFilterBehavior.Stop;
            }
            else
            {
                return HitTestFilterBehavior.ContinueSkipSelf;
            }
        }
    }
}
