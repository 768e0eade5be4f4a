using System.Windows;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls.Docking
{
    /// <summary>
    /// Sizes and brushes shared by the docking controls.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Size of a group that has not been measured yet, and of a pane or preview docked beside
        /// the document.
        /// </summary>
        public static readonly Size DefaultSize = new Size(200, 200);

        /// <summary>
        /// Thickness of every splitter and separator; matches the 4-wide separator templates.
        /// </summary>
        public const double SpliterLength = 4;

        /// <summary>
        /// Smallest width or height a splitter or a resize drag leaves to a panel.
        /// </summary>
        public const double ResizeLimit = 40;

        public const double TitleBarHeight = 20;

        public static readonly Brush ActiveTitleBarBackground = SystemColors.ActiveCaptionBrush;

        public static readonly Brush InActiveTitleBarBackground = SystemColors.InactiveCaptionBrush;
    }
}
