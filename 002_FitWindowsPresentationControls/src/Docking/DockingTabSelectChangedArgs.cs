/*
 * Event data carrying a single title string, fixed at construction.
 */
using System;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingTabSelectChangedArgs : EventArgs
    {
        public string Title { get; private set; }

        public DockingTabSelectChangedArgs(string title)
        {
            this.Title = title;
        }

    }
}
