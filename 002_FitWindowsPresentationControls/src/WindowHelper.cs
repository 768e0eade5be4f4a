/*
 * Finds the Window holding an element by walking up its visual parents; returns null when the top
 * of the visual tree is reached without a Window.
 */
using System.Windows;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    public class WindowHelper
    {
        public static Window GetOwnerWindow(DependencyObject element)
        {
            var parentDependencyObject = VisualTreeHelper.GetParent(element);

            if (parentDependencyObject != null)
            {
                if (parentDependencyObject is Window)
                {
                    return (parentDependencyObject as Window);
                }
                else
                {
                    // Recurses one visual level up; the starting element itself is never tested.
                    return GetOwnerWindow(parentDependencyObject);
                }
            }

            return null;
        }
    }
}
