/*
 * Acts as the drop surface for documents. It reports the Document docking type and has no docking
 * panel or floating window. Its preview mouse-down handler asks the docking manager passed to its
 * constructor to run its hidden animation.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// DocumentPanel.xaml 的交互逻辑
    /// </summary>
    public partial class DocumentPanel : DockPanel, IDropSurface
    {
        private readonly DockingManager dockingManager;

        public DocumentPanel(DockingManager dockingManager)
        {
            InitializeComponent();

            this.dockingManager = dockingManager;
        }

        /// <summary>
        /// Gets the DockingType
        /// </summary>
        public DockingType DockingType
        {
            get { return Docking.DockingType.Document; }
        }

        /// <summary>
        /// Returns null because this surface is neither a docking panel nor a floating window.
        /// </summary>
        public DockingPanel DockingPanel
        {
            get { return null; }
        }

        public FloatingWindow FloatingWindow
        {
            get { return null; }
        }

        private void DockPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The constructor accepts a null manager, in which case mouse-downs do nothing.
            if (dockingManager != null)
                dockingManager.SetHiddenAnimation();
        }
    }
}
