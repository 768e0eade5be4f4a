/*
 * Panel that paints itself, double-buffered and entirely during WM_PAINT, and repaints the whole
 * control whenever it is resized.
 */
using System.Windows.Forms;

namespace Fit.Windows.Client.Preview
{
    internal class ViewBox : Panel
    {
        #region ViewBox
        public ViewBox()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }
        #endregion
    }
}
