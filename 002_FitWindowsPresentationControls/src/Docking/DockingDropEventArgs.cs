/*
 * Drop event data that pairs a FloatingWindow with a DropPoint; both are read-only after
 * construction.
 */
using System;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingDropEventArgs : EventArgs
    {
        public FloatingWindow FloatingWindow { get; private set; }

        public DropPoint DropPoint { get; private set; }

        public DockingDropEventArgs(FloatingWindow floatingWindow,DropPoint dropPoint)
        {
            this.FloatingWindow = floatingWindow;
            this.DropPoint = dropPoint;
        }
    }
}
