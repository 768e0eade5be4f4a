/*
 * Defines an image button whose icon, icon size, image angle, image position and text are
 * dependency properties that can be styled and bound. Each property's change callback copies the
 * new value onto the matching member of the inner imageTextContent element, so that element does
 * the actual layout and drawing. WPF only runs these callbacks when a value actually changes, so
 * the registered defaults are never copied across; the inner element keeps its own values until a
 * property is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Media;
using System.Drawing;
using Fit.Windows.Markup;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// 图片按钮
    /// </summary>
    public partial class ImageButton
    {
        #region -- 依赖属性 --

        /// <summary>
        /// The default icon is null, so a new button shows no image until one is assigned.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(Icon), typeof(ImageButton), new PropertyMetadata(null, IconProperyChanged));
        /// <summary>
        /// The default is 16. Nothing coerces or validates this value, so zero or negative sizes go
        /// straight to the inner element.
        /// </summary>
        public static readonly DependencyProperty IconSizeProperty =
            DependencyProperty.Register("IconSize", typeof(int), typeof(ImageButton), new PropertyMetadata(16, IconSizeProperyChanged));
        public static readonly DependencyProperty ImageAngleProperty =
            DependencyProperty.Register("ImageAngle", typeof(double), typeof(ImageButton), new PropertyMetadata(0d, ImageAnglePropertyChange));
        public static readonly DependencyProperty ImagePositionProperty =
            DependencyProperty.Register("ImagePosition", typeof(ImagePositions), typeof(ImageButton), new PropertyMetadata(ImagePositions.Left, ImagePositionPropertyChange));
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ImageButton), new PropertyMetadata(string.Empty, TextPropertyChanged));

        public Icon Icon
        {
            get { return (Icon)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public int IconSize
        {
            get { return (int)GetValue(IconSizeProperty); }
            set { SetValue(IconSizeProperty, value); }
        }

        public double ImageAngle
        {
            get { return (double)GetValue(ImageAngleProperty); }
            set { SetValue(ImageAngleProperty, value); }
        }

        public ImagePositions ImagePosition
        {
            get { return (ImagePositions)GetValue(ImagePositionProperty); }
            set { SetValue(ImagePositionProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        #endregion

        /// <summary>
        /// Hides the inherited Content with a getter only, returning the inner element. The base
        /// Content is still reachable through a base-typed reference.
        /// </summary>
        public new object Content
        {
            get { return imageTextContent; }
        }

        /// <summary>
        /// The callbacks write through imageTextContent, so it must exist before any property
        /// changes.
        /// </summary>
        public ImageButton()
        {
            InitializeComponent();
        }

        #region -- 依赖属性方法 --

        /// <summary>
        /// Each callback casts d to ImageButton and forwards e.NewValue unchanged, e.g. setting
        /// Text to "OK" sets imageTextContent.Text to "OK".
        /// </summary>
        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageButton).imageTextContent.Text = e.NewValue as string;
        }
        private static void ImageAnglePropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageButton).imageTextContent.ImageAngle = (double)e.NewValue;
        }
        private static void ImagePositionPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageButton).imageTextContent.ImagePosition = (ImagePositions)e.NewValue;
        }
        private static void IconSizeProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ImageButton).imageTextContent.IconSize = (int)e.NewValue;
        }
        /// <summary>
        /// A null value clears the inner icon. Otherwise the same Icon object is passed on, not a
        /// copy.
        /// </summary>
        private static void IconProperyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                (d as ImageButton).imageTextContent.Icon = null;
            }
            else
            {
                (d as ImageButton).imageTextContent.Icon = (Icon)e.NewValue;
            }
        }
        #endregion
    }
}
