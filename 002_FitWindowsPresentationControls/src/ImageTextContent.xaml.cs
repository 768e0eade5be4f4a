/*
 * A user control that shows an image, a text, or both inside gridContent, placed by ImagePosition.
 * Source can be set directly, or built from a System.Drawing.Icon at IconSize, which then
 * overwrites Source. A change to Text, Source, ImageAngle or ImagePosition rebuilds the grid
 * children in SetContainer. A change to Source, ImageAngle, ImagePosition or IsEnabled runs
 * RefreshSource, which shows a grey copy at half opacity while disabled. The grey copy is built
 * once per Source change and cached in disabledSource, so it must be ready before RefreshSource
 * reads it. The Image and TextBlock are created once and reused; only their cells, spans and
 * margins change.
 */
using Fit.Windows.Markup;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;

namespace Fit.Windows.Presentation.Controls
{    
    /// <summary>
    /// 带图片的用户控件
    /// </summary>
    public partial class ImageTextContent : UserControl
    {
        /// <summary>
        /// Text starts empty, so a new control shows no text until one is given.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ImageTextContent), new PropertyMetadata(string.Empty, TextPropertyChanged));
        /// <summary>
        /// A new Source first rebuilds the grey copy, then refreshes the image, then relays the
        /// grid. SetContainer sizes the image from Source.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(ImageTextContent), new PropertyMetadata(null, SourcePropertyChanged));
        /// <summary>
        /// ImageAngle and ImagePosition share one callback, which refreshes both the image and the
        /// layout.
        /// </summary>
        public static readonly DependencyProperty ImageAngleProperty = DependencyProperty.Register("ImageAngle", typeof(double), typeof(ImageTextContent), new PropertyMetadata(0.0, ContentRefreshPropertyChanged));
        public static readonly DependencyProperty ImagePositionProperty = DependencyProperty.Register("ImagePosition", typeof(ImagePositions), typeof(ImageTextContent), new PropertyMetadata(ImagePositions.Left, ContentRefreshPropertyChanged));

        /// <summary>
        /// 显示的文字
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }
        /// <summary>
        /// 角度
        /// </summary>
        public double ImageAngle
        {
            get { return (double)GetValue(ImageAngleProperty); }
            set { this.SetValue(ImageAngleProperty, value); }
        }
        /// <summary>
        /// 图片位置
        /// </summary>
        public ImagePositions ImagePosition
        {
            get { return (ImagePositions)GetValue(ImagePositionProperty); }
            set { this.SetValue(ImagePositionProperty, value); }
        }        
        /// <summary>
        /// Icon and IconSize share a callback, and IconSize defaults to 16. Changing either one
        /// converts the icon again and replaces any Source set by hand; a null Icon clears Source.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(System.Drawing.Icon), typeof(ImageTextContent), new PropertyMetadata(null, IconPropertiesChanged));
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.Register("IconSize", typeof(int), typeof(ImageTextContent), new PropertyMetadata(16, IconPropertiesChanged));
        public System.Drawing.Icon Icon
        {
            get { return (System.Drawing.Icon)GetValue(IconProperty); }
            set { this.SetValue(IconProperty, value); }
        }
        public int IconSize
        {
            get { return (int)GetValue(IconSizeProperty); }
            set { this.SetValue(IconSizeProperty, value); }
        }
        private static void IconPropertiesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageTextContent itc = (ImageTextContent)d;
            itc.SetIconToImageSource();
        }
        private static void SourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageTextContent itc = (ImageTextContent)d;
            itc.disabledSource = itc.GetDisabledSource();
            itc.RefreshSource();
            itc.SetContainer();
        }
        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageTextContent itc = (ImageTextContent)d;
            // The TextBlock is not bound to Text, so the new string is copied over here by hand.
            itc.textblock.Text = (string)e.NewValue;
            itc.SetContainer();
        }
        private static void ContentRefreshPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ImageTextContent itc = (ImageTextContent)d;
            itc.RefreshSource();
            itc.SetContainer();
        }
        private readonly Image image = new Image();
        private readonly TextBlock textblock = new TextBlock();
        public ImageTextContent()
        {
            InitializeComponent();
            // Enabling or disabling the control swaps between the normal and grey image through
            // RefreshSource.
            this.IsEnabledChanged += ImageButton_IsEnabledChanged;
            Focusable = false;
            textblock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            textblock.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            textblock.Margin = new Thickness(2, 0, 2, 0);
            image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            image.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            image.Stretch = Stretch.Uniform;
            // With no Text and no Source, this first layout leaves gridContent empty.
            SetContainer();
        }
        private void ImageButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the look changes with IsEnabled; the grid layout does not, so SetContainer is
            // not called.
            RefreshSource();
        }
        private void RefreshSource()
        {
            if (IsEnabled)
            {
                image.Source = Source;
                image.OpacityMask = null;
                image.Opacity = 1;
                textblock.Opacity = 1;
            }
            else
            {
                // Gray32Float has no alpha channel. The ImageBrush of the original as OpacityMask
                // puts back its transparent areas on the grey copy.
                image.Source = disabledSource;
                image.OpacityMask = new ImageBrush(Source);
                image.Opacity = 0.5;
                textblock.Opacity = 0.5;
            }
            // The rotation is a LayoutTransform, so the grid measures the rotated bounds. It is
            // set in both the enabled and disabled states.
            image.LayoutTransform = new System.Windows.Media.RotateTransform(ImageAngle);
        }
        private System.Windows.Media.ImageSource GetDisabledSource()
        {
            // Only a bitmap gets a grey copy; null or any other ImageSource is used as it is.
            if (!(Source is BitmapSource))
                return Source;
            // The null palette and 0 alpha threshold are the defaults for a conversion with no
            // palette.
            return new System.Windows.Media.Imaging.FormatConvertedBitmap((BitmapSource)Source, PixelFormats.Gray32Float, null, 0);
        }
        /// <summary>
        /// This stays null until Source first changes. Until then, a disabled control shows no
        /// image.
        /// </summary>
        private System.Windows.Media.ImageSource disabledSource = null;
        private void SetContainer()
        {
            // Clearing first ensures each of the two reused elements is added at most once.
            gridContent.Children.Clear();
            int _margin = 0;
            // The 5-unit gap only appears when both image and text are shown. It goes on the image
            // side facing the text; for example, Left gives the image a right margin of 5.
            if (Source != null && !string.IsNullOrEmpty(Text))
                _margin = 5;
            if (!string.IsNullOrEmpty(Text))
            {
                // Left and Right place image and text side by side, each spanning both rows. Top
                // and Bottom stack them, each spanning both columns.
                switch (ImagePosition)
                {
                    case ImagePositions.Left:
                        {
                            textblock.SetValue(Grid.ColumnProperty, 1);
                            textblock.SetValue(Grid.ColumnSpanProperty, 1);
                            textblock.SetValue(Grid.RowProperty, 0);
                            textblock.SetValue(Grid.RowSpanProperty, 2);
                            image.SetValue(Grid.ColumnProperty, 0);
                            image.SetValue(Grid.ColumnSpanProperty, 1);
                            image.SetValue(Grid.RowProperty, 0);
                            image.SetValue(Grid.RowSpanProperty, 2);
                            image.Margin = new Thickness(2, 2, _margin, 2);
                        }
                        break;
                    case ImagePositions.Top:
                        {
                            textblock.SetValue(Grid.ColumnProperty, 0);
                            textblock.SetValue(Grid.ColumnSpanProperty, 2);
                            textblock.SetValue(Grid.RowProperty, 1);
                            textblock.SetValue(Grid.RowSpanProperty, 1);
                            image.SetValue(Grid.ColumnProperty, 0);
                            image.SetValue(Grid.ColumnSpanProperty, 2);
                            image.SetValue(Grid.RowProperty, 0);
                            image.SetValue(Grid.RowSpanProperty, 1);
                            image.Margin = new Thickness(2, 2, 2, _margin);
                        }
                        break;
                    case ImagePositions.Right:
                        {
                            textblock.SetValue(Grid.ColumnProperty, 0);
                            textblock.SetValue(Grid.ColumnSpanProperty, 1);
                            textblock.SetValue(Grid.RowProperty, 0);
                            textblock.SetValue(Grid.RowSpanProperty, 2);
                            image.SetValue(Grid.ColumnProperty, 1);
                            image.SetValue(Grid.ColumnSpanProperty, 1);
                            image.SetValue(Grid.RowProperty, 0);
                            image.SetValue(Grid.RowSpanProperty, 2);
                            image.Margin = new Thickness(_margin, 2, 2, 2);
                        }
                        break;
                    case ImagePositions.Bottom:
                        {
                            textblock.SetValue(Grid.ColumnProperty, 0);
                            textblock.SetValue(Grid.ColumnSpanProperty, 2);
                            textblock.SetValue(Grid.RowProperty, 0);
                            textblock.SetValue(Grid.RowSpanProperty, 1);
                            image.SetValue(Grid.ColumnProperty, 0);
                            image.SetValue(Grid.ColumnSpanProperty, 2);
                            image.SetValue(Grid.RowProperty, 1);
                            image.SetValue(Grid.RowSpanProperty, 1);
                            image.Margin = new Thickness(2, _margin, 2, 2);
                        }
                        break;
                }
                gridContent.Children.Add(textblock);
            }
            else
            {
                // With no text, the image spans all four cells with an even 2-unit margin.
                image.Margin = new Thickness(2);
                image.SetValue(Grid.ColumnProperty, 0);
                image.SetValue(Grid.ColumnSpanProperty, 2);
                image.SetValue(Grid.RowProperty, 0);
                image.SetValue(Grid.RowSpanProperty, 2);
            }
            if (Source != null)
            {
                // The image is sized to the source's own Width and Height, so it does not grow
                // with the grid.
                image.Width = Source.Width;
                image.Height = Source.Height;
                gridContent.Children.Add(image);
            }
            else
            {
                // With no image, the text spans the whole grid and overrides the placement chosen
                // in the switch.
                textblock.SetValue(Grid.ColumnProperty, 0);
                textblock.SetValue(Grid.ColumnSpanProperty, 2);
                textblock.SetValue(Grid.RowProperty, 0);
                textblock.SetValue(Grid.RowSpanProperty, 2);
            }
        }
        private void SetIconToImageSource()
        {
            if (Icon is null)
            {
                // Setting Source to null runs SourcePropertyChanged, which clears the image and
                // relays the grid.
                Source = null;
                return;
            }
            // Assigning Source starts the same grey-copy, refresh and layout chain as setting it
            // directly.
            Source = IconConverter.GetImageFromIcon(Icon, IconSize);
        }
    }
}
