using System;
using System.Windows.Markup;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// One page of the docking framework: a title and an icon for its tab and the content shown
    /// while the tab is selected. The DockingManager places it from its DockingLayout.
    /// </summary>
    [ContentProperty("Content")]
    public class DockingContent : IDockableContent
    {
        private readonly DockingLayout dockingLayout = new DockingLayout();

        public string Title { get; set; }

        public ImageSource Icon { get; set; }

        /// <summary>
        /// What the tab shows, usually a UIElement.
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// The one layout of this content; the panels write into it where the content stands.
        /// </summary>
        public DockingLayout DockingLayout
        {
            get { return this.dockingLayout; }
        }

        /// <summary>
        /// Kept in DockingLayout.Show so it is saved with the layout. A change is announced with
        /// VisibleChanged; the DockingManager then takes the content out or puts it back.
        /// </summary>
        public bool Visible
        {
            get { return this.dockingLayout.Show; }
            set
            {
                if (this.dockingLayout.Show != value)
                {
                    this.dockingLayout.Show = value;
                    if (this.VisibleChanged != null)
                        this.VisibleChanged(this, new DockingContentvisibleChangedEventArgs(this));
                }
            }
        }

        public event EventHandler<DockingContentvisibleChangedEventArgs> VisibleChanged;

        /// <summary>
        /// A new content is shown.
        /// </summary>
        public DockingContent()
        {
            this.dockingLayout.Show = true;
        }
    }
}
