/*
 * Makes every TabItem child of a stack panel share the panel's width equally, recomputing that
 * width whenever children are added or removed and whenever the panel is resized.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingTabPanel : StackPanel
    {
        /// <summary>
        /// 重写事件：显示方式改变事件
        /// </summary>
        /// <param name="visualAdded">添加显示对象</param>
        /// <param name="visualRemoved">移除显示对象</param>
        protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
        {
            base.OnVisualChildrenChanged(visualAdded, visualRemoved);
            int newTabItemsCount = 0;
            // Each child is cast to TabItem; only non-null ones are counted, and that count is the
            // divisor.
            foreach (TabItem tabItem in InternalChildren)
            {
                if (tabItem != null)
                {
                    newTabItemsCount++;
                }
            }
            // Uses the current ActualWidth; the share is truncated, so 301 across 3 tabs gives 100
            // each and the last unit stays empty.
            var width = Math.Truncate(ActualWidth / newTabItemsCount);
            foreach (TabItem tabItem in InternalChildren)
            {
                if (tabItem != null)
                {
                    tabItem.Width = width;
                }
            }
        }

        /// <summary>
        /// 重写事件：大小调整改变显示方式
        /// </summary>
        /// <param name="sizeInfo">新的尺寸信息</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            int newTabItemsCount = 0;
            foreach (TabItem tabItem in InternalChildren)
            {
                if (tabItem != null)
                {
                    newTabItemsCount++;
                }
            }
            // Takes the width from the new size, and the tabs are resized before the base handler
            // runs.
            var width = Math.Truncate(sizeInfo.NewSize.Width / newTabItemsCount);
            foreach (TabItem tabItem in InternalChildren)
            {
                if (tabItem != null)
                {
                    tabItem.Width = width;
                }
            }
            base.OnRenderSizeChanged(sizeInfo);
        }
    }
}
