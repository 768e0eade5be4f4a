using System;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// The colour before and after a change of a colour picker's selection.
    /// </summary>
    public class ColorSelectedChangeEventArgs : EventArgs
    {
        public Color OldColor { get; private set; }

        public Color NewColor { get; private set; }

        public ColorSelectedChangeEventArgs(Color oldColor, Color newColor)
        {
            OldColor = oldColor;
            NewColor = newColor;
        }
    }
}
