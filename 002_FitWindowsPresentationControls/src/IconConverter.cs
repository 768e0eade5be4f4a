using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Fit.Windows.Markup
{
    /// <summary>
    /// System.Drawing.Icon を WPF の画像に変換する。
    /// </summary>
    public static class IconConverter
    {
        /// <summary>
        /// アイコンの size x size の画像を固定化した BitmapSource として返す。アイコンが null のときは null。
        /// </summary>
        public static ImageSource GetImageFromIcon(this System.Drawing.Icon icon, int size)
        {
            if (icon == null)
                return null;

            using (var sized = new System.Drawing.Icon(icon, size, size))
            {
                BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(sized.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(size, size));
                source.Freeze();
                return source;
            }
        }
    }
}
