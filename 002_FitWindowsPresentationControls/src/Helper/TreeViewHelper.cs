/*
 * Finds the TreeViewItem under a point, or inside a geometry, of a TreeView. Both HitTest
 * overloads accept only T equal to TreeViewItem. They store the query's screen position and T in
 * fields, clear the previous result, and run a WPF visual hit test. The filter callback does the
 * actual matching: it records each element of exactly type T whose on-screen rectangle contains
 * the stored position, and a later match replaces an earlier one. The fields hold one query at a
 * time, so calls on one instance must not overlap.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;


namespace Fit.Windows.Presentation.Controls.Helper
{
    public class TreeViewHelper: IDisposable
    {
        /// <summary>
        /// Set by Dispose so that repeated calls do nothing; HitTest does not read it.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Last matching element of the current query; it stays at default when nothing matched.
        /// </summary>
        private object hitResult;

        /// <summary>
        /// Query point in screen coordinates, compared in the filters with each candidate's screen
        /// origin.
        /// </summary>
        private Point screenPosition;

        private Type type;

        /// <summary>
        /// The position is in treeView coordinates; for any T other than TreeViewItem the method
        /// returns default without testing.
        /// </summary>
        public T HitTest<T>(TreeView treeView,Point position)
        {
            // convert the position to screen coordinates
            screenPosition = treeView.PointToScreen(position);
            if (typeof(T) != typeof(TreeViewItem))
            {
                return default(T);
            }
            type = typeof(T);
            hitResult = default(T);
            // The filter records matches while skipping each element itself and still walking its
            // children, so a nested item visited after its parent replaces it. DropHitTestResult
            // ends the walk at the first visual reported as hit.
            VisualTreeHelper.HitTest(treeView,new HitTestFilterCallback(DropHitTestFilter),new HitTestResultCallback(DropHitTestResult),new PointHitTestParameters(position));
            // Returns the recorded element, or default(T) when nothing matched.
            return hitResult == (object)default(T) ? default(T) : (T)hitResult;
        }

        public T HitTest<T>(TreeView treeView, Geometry geometry)
        {
            // The top-left corner of the geometry's bounds, taken in treeView coordinates, is the
            // point the filter compares against.
            screenPosition = treeView.PointToScreen(new Point(geometry.Bounds.X,geometry.Bounds.Y));
            if (typeof(T) != typeof(TreeViewItem))
            {
                return default(T);
            }
            type = typeof(T);
            hitResult = default(T);
            VisualTreeHelper.HitTest(treeView, new HitTestFilterCallback(GeometryHitTestFilter), new HitTestResultCallback(GeometryHitTestCallBack), new GeometryHitTestParameters(geometry));
            return hitResult == (object)default(T) ? default(T) : (T)hitResult;
        }

        private static HitTestResultBehavior DropHitTestResult(HitTestResult result)
        {
            return HitTestResultBehavior.Stop;
        }

        private HitTestResultBehavior GeometryHitTestCallBack(HitTestResult result)
        {
            var detail = ((GeometryHitTestResult)result).IntersectionDetail;
            // A hit is kept only if it overlaps the geometry and is a T or a type derived from it;
            // the walk stops after the first reported hit either way.
            if (!detail.Equals(IntersectionDetail.Empty) && type.IsInstanceOfType(result.VisualHit))
            {
                hitResult = result.VisualHit;
            }
            return HitTestResultBehavior.Stop;
        }

        private HitTestFilterBehavior DropHitTestFilter(DependencyObject dependencyObject)
        {
            // Matches the exact type only and uses DesiredSize, with edges included. For example,
            // an item whose origin is at (100,200) with a desired size of 150x20 matches screen
            // points from (100,200) to (250,220).
            if (dependencyObject.GetType().Equals(type))
            {
                var container = (UIElement)dependencyObject;
                // convert the container origin to screen coordinates
                var containerPos = container.PointToScreen(new Point(0, 0));
                // check if the mouse position is inside the limits of the container  
                if (containerPos.X <= screenPosition.X && containerPos.Y <= screenPosition.Y &&
                containerPos.X + container.DesiredSize.Width >= screenPosition.X && containerPos.Y + container.DesiredSize.Height >= screenPosition.Y)
                {
                    hitResult = container;
                }
            }
            // The element itself is not reported to the result callback, but its children are
            // still visited.
            return HitTestFilterBehavior.ContinueSkipSelf;
        }

        private HitTestFilterBehavior GeometryHitTestFilter(DependencyObject dependencyObject)
        {
            if (dependencyObject.GetType().Equals(type))
            {
                var container = (FrameworkElement)dependencyObject;
                var containerPos = container.PointToScreen(new Point(0, 0));
                // This test uses ActualWidth and ActualHeight and has no left-edge check, so any X
                // left of the right edge passes. For example, an item at (100,200) of size 150x20
                // matches X 40, Y 210.
                if (containerPos.Y <= screenPosition.Y &&
                    (containerPos.X + container.ActualWidth) >= screenPosition.X &&
                    (containerPos.Y + container.ActualHeight) >= screenPosition.Y
                    )
                {
                    hitResult = container;
                }
            }
            return HitTestFilterBehavior.ContinueSkipSelf;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Clears the per-query fields and suppresses finalization; HitTest sets type again, so the
        /// helper still answers queries after Dispose.
        /// </summary>
        private void Dispose(bool dispose)
        {
            if (dispose && !disposed)
            {
                hitResult = null;
                type = null;
                GC.SuppressFinalize(this);
                disposed = true;
            }
        }
    }
}
