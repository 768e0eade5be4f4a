/*
 * Contracts between the docking parts: content exposes a title, an icon and visibility; a drop
 * surface reports its docking type and panel; a drag panel reports its sequence and active tab,
 * and can remove itself or one content.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public interface IDockableContent
    {
        string Title { get; }
        ImageSource Icon { get; }
        bool Visible { get; set; }
    }

    public interface IDropSurface
    {
        DockingType DockingType { get; }
        DockingPanel DockingPanel { get; }
    }

    public interface IDragPanel
    {
        int Sequence { get; }
        int ActiveTabIndex { get; }
        void RemoveDockingPanel();
        void RemoveDockingContent(DockingContent dockingContent);
    }
}
