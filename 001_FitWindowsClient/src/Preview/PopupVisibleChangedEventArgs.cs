using System;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// Carries whether a drop-down popup has just opened (true) or closed (false).
    /// </summary>
    public class PopupVisibleChangedEventArgs : EventArgs
    {
        public Boolean IsVisible { get; private set; }

        public PopupVisibleChangedEventArgs(Boolean isVisible)
        {
            this.IsVisible = isVisible;
        }
    }
}
