/*
 * Enumerations for a panel's docking state and for where dropped content is placed relative to a
 * target.
 */
using System.Windows.Controls;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public enum DockingType
    {
        UnKnown,
        AutoHidden,
        Visible,
        Floating,
        Document
    }

    public enum DropPointType
    {
        Top,
        Bottom,
        Left,
        Right,
        Tab        
    }
}
