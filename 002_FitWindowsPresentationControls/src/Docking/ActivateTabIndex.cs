using System.Collections.Generic;
using System.Windows.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// The selected tab of one panel, found again by the sequence of its pane or floating window
    /// and its dock path.
    /// </summary>
    public class ActivateTabIndex
    {
        public int Sequence { get; set; }

        public int TabIndex { get; set; }

        public List<Dock> DockPath { get; private set; }

        public ActivateTabIndex(int sequence, int tabIndex, List<Dock> dockPath)
        {
            this.Sequence = sequence;
            this.TabIndex = tabIndex;
            this.DockPath = dockPath ?? new List<Dock>();
        }
    }
}
