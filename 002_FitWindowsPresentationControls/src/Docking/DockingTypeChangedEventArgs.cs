/*
 * Event data naming a DockingContents group and a DockingContent, plus an optional IDragPanel
 * target.
 */
using System;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public class DockingTypeChangedEventArgs : EventArgs
    {
        public DockingContents DockingContents { get; private set; }

        public DockingContent DockingContent { get; private set; }

        /// <summary>
        /// Unlike the other two properties, this one is publicly settable; it stays null when the
        /// two-argument constructor is used.
        /// </summary>
        public IDragPanel TargetPanel { get; set; }

        public DockingTypeChangedEventArgs(DockingContents contents, DockingContent content)
        {
            this.DockingContents = contents;
            this.DockingContent = content;
        }

        public DockingTypeChangedEventArgs(DockingContents contents, DockingContent content,IDragPanel targetPanel)
        {
            this.DockingContents = contents;
            this.DockingContent = content;
            this.TargetPanel = targetPanel;
        }
    }
}
