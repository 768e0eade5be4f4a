using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// One cell of the colour lists: a name and the brush the cell's template binds as Brush.
    /// </summary>
    public class ColorPlus
    {
        public string Name { get; private set; }

        public SolidColorBrush Brush { get; private set; }

        public ColorPlus(string name, SolidColorBrush brush)
        {
            Name = name;
            Brush = brush;
        }
    }
}
