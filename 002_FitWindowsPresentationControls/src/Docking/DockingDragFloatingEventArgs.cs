/*
 * Drag event data that adds the mouse position, the window position and a single-tab flag to the
 * group and content carried by DockingTypeChangedEventArgs, all fixed at construction.
 */
using System.Windows;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingDragFloatingEventArgs : DockingTypeChangedEventArgs
    {
        public Point MousePosition { get; private set; }

        public Point WindowPosition { get; private set; }

        public bool IsSingleTab { get; private set; }

        public DockingDragFloatingEventArgs(Point mousePosition, Point windowPosition,DockingContents contents, DockingContent content,bool isSingletab)
            : base(contents, content)
        {
            this.MousePosition = mousePosition;
            this.WindowPosition = windowPosition;
            this.IsSingleTab = isSingletab;
        }

        /// <summary>
        /// Same as the first overload, but this one also passes targetPanel to the base, which the
        /// first overload leaves null.
        /// </summary>
        public DockingDragFloatingEventArgs(Point mousePosition, Point windowPosition,DockingContents contents, DockingContent content, bool isSingletab,IDragPanel targetPanel)
            : base(contents, content, targetPanel)
        {
            this.MousePosition = mousePosition;
            this.WindowPosition = windowPosition;
            this.IsSingleTab = isSingletab;
        }
    }
}
