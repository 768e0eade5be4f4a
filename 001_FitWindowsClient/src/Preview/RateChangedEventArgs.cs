/*
 * Carries one zoom rate for a rate change, fixed when the object is created.
 */
using System;

namespace Fit.Windows.Client.Preview
{
    public class RateChangedEventArgs : EventArgs
    {
        public Double Rate { get; private set; }

        public RateChangedEventArgs(Double rate)
        {
            this.Rate = rate;
        }
    }
}
