/*
 * Event data carrying one DockingContent, set once through the constructor because the setter is
 * private.
 */
using System;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingContentvisibleChangedEventArgs : EventArgs
    {
        public DockingContent DockingContent { get; private set; }
        public DockingContentvisibleChangedEventArgs(DockingContent content)
        {
            this.DockingContent = content;
        }
    }
}
