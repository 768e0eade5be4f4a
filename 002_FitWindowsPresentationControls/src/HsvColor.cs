namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// A colour as hue (0 to 360), saturation (0 to 1) and value (0 to 1).
    /// </summary>
    public struct HsvColor
    {
        public double H { get; set; }

        public double S { get; set; }

        public double V { get; set; }

        public HsvColor(double h, double s, double v)
            : this()
        {
            H = h;
            S = s;
            V = v;
        }
    }
}
