using System.Windows;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    public class ContentHelper
    {
        /// <summary>
        /// Searches the visual tree below the element depth first and returns the first child of
        /// type T, or null when there is none.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject element) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T found = (child as T) ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
