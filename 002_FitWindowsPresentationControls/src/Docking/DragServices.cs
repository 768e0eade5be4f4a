/*
 * Handles what the user sees while a floating window is dragged over the docking manager.
 * StartDrag places and shows the dragged window, plus a navigator overlay over the manager's inner
 * area. MoveDrag follows the pointer. EndDrag turns the pointer position into a drop point and
 * raises DockingTypeFloatingToVisible. CloseDrag closes the overlays. On every start and move,
 * DropPositionHitTest decides which drop targets to show: a second overlay over another floating
 * window under the pointer, or the drop surface under it inside the manager. EndDrag and the hit
 * test use the overlay that StartDrag creates, so StartDrag must come first.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fit.Windows.Presentation.Controls.Docking
{
    internal class DragServices
    {
        private readonly DockingManager _owner;

        private FloatingWindow _floatingWindow;

        /// <summary>
        /// Pointer position within the dragged window; subtracting it from the screen point keeps
        /// the window at the same spot under the pointer.
        /// </summary>
        private Point _offset;

        /// <summary>
        /// Overlay covering the manager's inner area, and a second overlay created on demand over
        /// another floating window that the pointer is over.
        /// </summary>
        private DropNavigatWindow _dropNavigatWindow;
        private DropNavigatWindow _dropNavigatWindowFloating;

        public FloatingWindow FloatingWindow => _floatingWindow;

        private delegate void MoveFloatingWindow();

        public event EventHandler<DockingDropEventArgs> DockingTypeFloatingToVisible;
        #region ctor

        public DragServices(DockingManager owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// point is a screen position. Any overlay left from an earlier drag is closed before a new
        /// one is made. The overlay is owned by the dragged window, so it stays above that window.
        /// </summary>
        public void StartDrag(FloatingWindow floatWindow, Point point, Point offset)
        {
            _offset = offset;

            _floatingWindow = floatWindow;
            _floatingWindow.Left = point.X - _offset.X;
            _floatingWindow.Top = point.Y - _offset.Y;

            _floatingWindow.Show();

            if (this._dropNavigatWindow != null && this._dropNavigatWindow.IsLoaded)
            {
                this._dropNavigatWindow.Close();
            }
            this._dropNavigatWindow = new DropNavigatWindow(this._owner, false);

            var innerPosition = this._owner.InnerPosition;
            var innerSize = this._owner.InnerSize;

            this._dropNavigatWindow.Owner = floatWindow;
            this._dropNavigatWindow.Width = Math.Truncate(innerSize.Width);
            this._dropNavigatWindow.Height = Math.Truncate(innerSize.Height);
            // The manager's top-left corner in screen units plus InnerPosition places the overlay
            // over the inner area; size and position are truncated to whole units.
            this._dropNavigatWindow.Left = Math.Truncate(this._owner.PointToScreen(new Point(0, 0)).X + innerPosition.X);
            this._dropNavigatWindow.Top = Math.Truncate(this._owner.PointToScreen(new Point(0, 0)).Y + innerPosition.Y);
            this._dropNavigatWindow.Show();

            this.DropPositionHitTest(point);
        }

        /// <summary>
        /// Does nothing once CloseDrag has cleared the window. The window move is queued at Render
        /// priority, while the drop-target hit test runs right away.
        /// </summary>
        public void MoveDrag(Point point)
        {
            if (_floatingWindow == null)
            {
                return;
            }

            _owner.Dispatcher.BeginInvoke(DispatcherPriority.Render, new MoveFloatingWindow(() =>
                                                                           {
                                                                               // Checked again because CloseDrag can clear the
                                                                               // field before the queued move runs.
                                                                               if (_floatingWindow == null)
                                                                               {
                                                                                   return;
                                                                               }

                                                                               _floatingWindow.Left = point.X - _offset.X;
                                                                               _floatingWindow.Top = point.Y - _offset.Y;
                                                                           }));

            this.DropPositionHitTest(point);
        }

        /// <summary>
        /// Does nothing when no handler is attached. The overlay over another floating window is
        /// asked first, if it is shown. If it is not shown or gives no drop point, the main overlay
        /// decides. Both windows stay open until CloseDrag.
        /// </summary>
        public void EndDrag(Point point)
        {
            if (this.DockingTypeFloatingToVisible != null)
            {
                DropPoint dropPoint = null;
                if (this._dropNavigatWindowFloating != null && this._dropNavigatWindowFloating.IsLoaded && this._dropNavigatWindowFloating.IsVisible)
                {
                    dropPoint = this._dropNavigatWindowFloating.GetDropInformation(this._dropNavigatWindowFloating.PointFromScreen(point));
                }
                if (dropPoint == null)
                {
                    dropPoint = this._dropNavigatWindow.GetDropInformation(this._dropNavigatWindow.PointFromScreen(point));
                }
                if (dropPoint != null)
                {
                    this.DockingTypeFloatingToVisible(this, new DockingDropEventArgs(_floatingWindow, dropPoint));
                }
            }
        }

        public void CloseDrag()
        {
            if (this._dropNavigatWindow != null && this._dropNavigatWindow.IsLoaded)
            {
                this._dropNavigatWindow.Close();
            }

            if (this._dropNavigatWindowFloating != null && this._dropNavigatWindowFloating.IsLoaded)
            {
                this._dropNavigatWindowFloating.Close();
            }

            // Clearing the window turns any later MoveDrag, including one already queued, into a
            // no-op.
            _floatingWindow = null;
        }

        #endregion ctor

        #region private method

        /// <summary>
        /// Written both here and by DropHitTestFilter during a hit test; it holds the floating
        /// window or drop surface under the pointer.
        /// </summary>
        private DependencyObject hitResult;
        private void DropPositionHitTest(Point point)
        {
            this.hitResult = null;
            // Rectangle test against each other floating window, in screen units. The first window
            // containing the point wins, and the dragged window itself is skipped.
            foreach (var win in this._owner.FloatingWindows)
            {
                if (!this._floatingWindow.Equals(win))
                {
                    if (win.Left <= point.X && win.Top <= point.Y)
                    {
                        if (win.Left + win.Width >= point.X && win.Top + win.Height >= point.Y)
                        {
                            hitResult = win;
                            break;
                        }
                    }
                }
            }

            // Not over another floating window: its overlay is closed, and the manager's own
            // visual tree is searched for a drop surface.
            if (this.hitResult == null)
            {
                if (this._dropNavigatWindowFloating != null && this._dropNavigatWindowFloating.IsLoaded)
                {
                    this._dropNavigatWindowFloating.Close();
                }

                VisualTreeHelper.HitTest(
                       this._owner,
                       DropHitTestFilter,
                       DropHitTestResult,
                       new PointHitTestParameters(this._owner.PointFromScreen(point)));

                // With no surface, only the manager-wide drop points appear. Otherwise the overlay
                // also shows drop points around the surface's screen rectangle.
                if (this.hitResult == null)
                {
                    this._dropNavigatWindow.ShowInnerPanelDropPoint();
                }
                else
                {
                    var element = this.hitResult as FrameworkElement;
                    this._dropNavigatWindow.ShowDockingPanelDropPoint(new Point(element.PointToScreen(new Point(0, 0)).X, element.PointToScreen(new Point(0, 0)).Y), new Size(element.ActualWidth, element.ActualHeight), this.hitResult as IDropSurface);
                }

                this._dropNavigatWindow.NaviPositionHitTest(this._dropNavigatWindow.PointFromScreen(point));
            }
            else
            {
                // Over another floating window: the search moves into that window's visual tree.
                var wind = hitResult as FloatingWindow;
                this.hitResult = null;

                VisualTreeHelper.HitTest(
                      wind,
                      DropHitTestFilter,
                      DropHitTestResult,
                      new PointHitTestParameters(wind.PointFromScreen(point)));

                // No surface inside that window: its overlay is closed and the pointer is not
                // tested against any drop point.
                if (this.hitResult == null)
                {
                    if (this._dropNavigatWindowFloating != null && this._dropNavigatWindowFloating.IsLoaded)
                    {
                        this._dropNavigatWindowFloating.Close();
                    }

                    this._dropNavigatWindow.ShowInnerPanelDropPoint();

                    return;
                }
                else
                {
                    // The overlay is reused while it is still loaded and created otherwise. It is
                    // owned by the dragged window and sized to the target window's inner area.
                    if (this._dropNavigatWindowFloating == null || !this._dropNavigatWindowFloating.IsLoaded)
                    {
                        this._dropNavigatWindowFloating = new DropNavigatWindow(this._owner, true);
                    }

                    this._dropNavigatWindowFloating.Owner = this._floatingWindow;
                    this._dropNavigatWindowFloating.Width = Math.Truncate(wind.InnerSize.Width);
                    this._dropNavigatWindowFloating.Height = Math.Truncate(wind.InnerSize.Height);
                    this._dropNavigatWindowFloating.Left = Math.Truncate(wind.InnerLocation.X);
                    this._dropNavigatWindowFloating.Top = Math.Truncate(wind.InnerLocation.Y);
                    this._dropNavigatWindowFloating.Show();

                    // The main overlay hides its inner drop points so only the target window's
                    // overlay offers them. The main overlay is still tested when the pointer hits
                    // none of the floating overlay's points.
                    this._dropNavigatWindow.CollapsedInnerDropPoint();

                    var element = this.hitResult as FrameworkElement;
                    this._dropNavigatWindowFloating.ShowDockingPanelDropPoint(new Point(element.PointToScreen(new Point(0, 0)).X, element.PointToScreen(new Point(0, 0)).Y), new Size(element.ActualWidth, element.ActualHeight), this.hitResult as IDropSurface);
                    if (!this._dropNavigatWindowFloating.NaviPositionHitTest(this._dropNavigatWindowFloating.PointFromScreen(point)))
                    {
                        this._dropNavigatWindow.NaviPositionHitTest(this._dropNavigatWindow.PointFromScreen(point));
                    }
                }
            }
        }

        /// <summary>
        /// Ends the walk at the first hit; the surface itself is recorded by the filter, not taken
        /// from this result.
        /// </summary>
        private static HitTestResultBehavior DropHitTestResult(HitTestResult result)
        {
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// Records the first IDropSurface whose DockingType is Visible or Floating and stops the
        /// whole hit test there. Any other element is skipped, but its children are still searched.
        /// </summary>
        private HitTestFilterBehavior DropHitTestFilter(DependencyObject dependencyObject)
        {
            if (dependencyObject is IDropSurface)
            {
                if (((IDropSurface)dependencyObject).DockingType.Equals(DockingType.Visible) || ((IDropSurface)dependencyObject).DockingType.Equals(DockingType.Floating))
                {
                    hitResult = dependencyObject;
                    return HitTestFilterBehavior.Stop;
                }
            }

            return HitTestFilterBehavior.ContinueSkipSelf;
        }

        #endregion private method
    }

}
