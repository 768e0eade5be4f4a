/*
 * Toolbar button that lays out an optional image and optional text in the contentPanel grid, with
 * the image on the side named by ImagePosition. Each appearance setter stores its value and calls
 * SetContainer, which clears the grid and adds the parts back with grid positions and margins.
 * Source also builds a greyscale copy and calls SetImage, which the IsEnabledChanged handler calls
 * too, to swap between the normal and the greyed image. Icon and IconSize turn a System.Drawing
 * icon into Source at the chosen size. The tooltip is the text, extended with the command's first
 * shortcut when it opens.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    using Fit.Windows.Markup;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;


    /// <summary>
    /// ImageToolBarButton.xaml 的交互逻辑
    /// </summary>
    public partial class ImageToolBarButton : Button
    {

        #region Text
        /// <summary>
        /// Kept apart from buttonText so it survives while text display is off and can serve as the
        /// tooltip.
        /// </summary>
        private string text = string.Empty;//按钮文本
        /// <summary>
        /// 设置显示按钮文本
        /// </summary>
        public bool IsShowText
        {
            get { return isShowText; }
            // Turning display on copies the stored text into buttonText; SetContainer adds
            // buttonText to the grid only while display is on, so turning it off hides the text.
            set
            {
                isShowText = value;
                if (isShowText)
                {
                    if (isShowText)
                    {
                        buttonText.Text = text;
                    }
                }
                else
                {
                    if (isShowText)
                    {
                        buttonText.Text = string.Empty;
                    }
                }
                SetContainer();
            }
        }
        /// <summary>
        /// 图标文本
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                // The tooltip starts as the plain text; Button_ToolTipOpening rebuilds it with the
                // shortcut each time it opens.
                this.ToolTip = text;
                if (isShowText)
                {
                    buttonText.Text = text;
                }
                SetContainer();
            }
        }
        #endregion Text

        #region Image
        private readonly System.Windows.Controls.Image iconImage = new System.Windows.Controls.Image();
        private ImageSource imageSource;
        /// <summary>
        /// 实际使用的图片源文件
        /// </summary>
        public ImageSource Source
        {
            get { return imageSource; }
            set
            {
                // SetContainer runs first so the image takes the new source's size; then the
                // disabled copy is rebuilt and SetImage picks which one to show.
                imageSource = value;
                SetContainer();
                // The grey copy is built once per source change, not on every enable toggle.
                // GetDisabledImage needs a BitmapSource; any other ImageSource is used as it is.
                disabledImageSource = imageSource is BitmapSource ? GetDisabledImage() : imageSource;
                SetImage();
            }
        }

        private double imageAngle;
        /// <summary>
        /// 图片旋转角度
        /// </summary>
        public double ImageAngle
        {
            get { return imageAngle; }
            set
            {
                // Applied as a LayoutTransform in SetImage, so layout reserves the rotated bounds;
                // at 90 degrees a 16x24 image takes 24x16.
                imageAngle = value;
                SetImage();
            }
        }

        #endregion Image

        private bool isShowText;//是否显示文本
        private Icon icon;//按钮图标
        /// <summary>
        /// Size passed to IconConverter.GetImageFromIcon; changing it regenerates Source only when
        /// an icon is set.
        /// </summary>
        private int iconSize = 16;//图标大小
        private ImagePositions imagePosition = ImagePositions.Left;//图标位置

        readonly TextBlock buttonText = new TextBlock();//按钮文本框
        private ImageSource disabledImageSource;

        /// <summary>
        /// 图标
        /// </summary>
        public Icon Icon
        {
            get { return icon; }
            set
            {
                icon = value;
                // Setting a null icon keeps the current Source.
                if (icon != null)
                    Source = Fit.Windows.Markup.IconConverter.GetImageFromIcon(icon, iconSize);
            }
        }
        /// <summary>
        /// 图标大小
        /// </summary>
        public int IconSize
        {
            get { return iconSize; }
            set
            {
                iconSize = value;
                if (icon != null)
                    Source = Fit.Windows.Markup.IconConverter.GetImageFromIcon(icon, iconSize);
            }
        }
        /// <summary>
        /// 图片在按钮中的位置
        /// </summary>
        public ImagePositions ImagePosition
        {
            get { return imagePosition; }
            set
            {
                imagePosition = value;
                SetContainer();
            }
        }

        public ImageToolBarButton()
        {
            // InitializeComponent comes first because SetContainer fills contentPanel, which the
            // markup creates.
            InitializeComponent();
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler(ImageButton_IsEnabledChanged);

            // The button does not take keyboard focus when clicked.
            this.Focusable = false;
            buttonText.HorizontalAlignment = HorizontalAlignment.Center;
            buttonText.VerticalAlignment = VerticalAlignment.Center;
            buttonText.Margin = new System.Windows.Thickness(2, 0, 2, 0);

            iconImage.HorizontalAlignment = HorizontalAlignment.Center;
            iconImage.VerticalAlignment = VerticalAlignment.Center;
            iconImage.Stretch = Stretch.Uniform;
            SetContainer();
        }

        void ImageButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetImage();
        }

        private void SetImage()
        {
            // When disabled, the greyscale copy shows at half opacity, masked by the original
            // image; Gray32Float has no alpha channel, so the mask brings back the original's
            // transparent areas.
            if (this.IsEnabled)
            {
                iconImage.Source = imageSource;
                iconImage.OpacityMask = null;
                iconImage.Opacity = 1;
            }
            else
            {
                iconImage.Source = disabledImageSource;
                iconImage.OpacityMask = new ImageBrush(imageSource);
                iconImage.Opacity = 0.5;
            }
            // The rotation is rebuilt on each call, so it follows ImageAngle in both states.
            iconImage.LayoutTransform = new RotateTransform(imageAngle);
        }

        private FormatConvertedBitmap GetDisabledImage()
        {
            // BeginInit/EndInit let Source and DestinationFormat be set before conversion; the
            // cast relies on the Source setter calling this only for a BitmapSource.
            var formatConvertedBitmap = new FormatConvertedBitmap();
            formatConvertedBitmap.BeginInit();
            formatConvertedBitmap.Source = (BitmapSource)imageSource;
            formatConvertedBitmap.DestinationFormat = PixelFormats.Gray32Float;
            formatConvertedBitmap.EndInit();
            return formatConvertedBitmap;
        }

        /// <summary>
        /// 设置按钮内部布局
        /// </summary>
        private void SetContainer()
        {
            contentPanel.Children.Clear();
            // The 4-unit gap applies only when both image and text show, on the image side facing
            // the text; e.g. Left gives the image margin (2,2,4,2).
            int margin = 0;
            if (imageSource != null && IsShowText)
            {
                margin = 4;
            }
            if (IsShowText)
            {
                // Positions assume two columns and two rows: Left/Right split the columns with
                // both parts spanning the rows, and Top/Bottom split the rows with both spanning
                // the columns.
                switch (imagePosition)
                {
                    case ImagePositions.Left:
                        buttonText.SetValue(Grid.ColumnProperty, 1);
                        buttonText.SetValue(Grid.ColumnSpanProperty, 1);
                        buttonText.SetValue(Grid.RowProperty, 0);
                        buttonText.SetValue(Grid.RowSpanProperty, 2);

                        iconImage.SetValue(Grid.ColumnProperty, 0);
                        iconImage.SetValue(Grid.ColumnSpanProperty, 1);
                        iconImage.SetValue(Grid.RowProperty, 0);
                        iconImage.SetValue(Grid.RowSpanProperty, 2);
                        if (IsShowText)
                        {
                            iconImage.Margin = new Thickness(2, 2, margin, 2);
                        }
                        break;
                    case ImagePositions.Top:
                        buttonText.SetValue(Grid.ColumnProperty, 0);
                        buttonText.SetValue(Grid.ColumnSpanProperty, 2);
                        buttonText.SetValue(Grid.RowProperty, 1);
                        buttonText.SetValue(Grid.RowSpanProperty, 1);

                        iconImage.SetValue(Grid.ColumnProperty, 0);
                        iconImage.SetValue(Grid.ColumnSpanProperty, 2);
                        iconImage.SetValue(Grid.RowProperty, 0);
                        iconImage.SetValue(Grid.RowSpanProperty, 1);
                        if (IsShowText)
                        {
                            iconImage.Margin = new Thickness(2, 2, 2, margin);
                        }
                        break;
                    case ImagePositions.Right:
                        buttonText.SetValue(Grid.ColumnProperty, 0);
                        buttonText.SetValue(Grid.ColumnSpanProperty, 1);
                        buttonText.SetValue(Grid.RowProperty, 0);
                        buttonText.SetValue(Grid.RowSpanProperty, 2);

                        iconImage.SetValue(Grid.ColumnProperty, 1);
                        iconImage.SetValue(Grid.ColumnSpanProperty, 1);
                        iconImage.SetValue(Grid.RowProperty, 0);
                        iconImage.SetValue(Grid.RowSpanProperty, 2);
                        if (IsShowText)
                        {
                            iconImage.Margin = new Thickness(margin, 2, 2, 2);
                        }
                        break;
                    case ImagePositions.Bottom:
                        buttonText.SetValue(Grid.ColumnProperty, 0);
                        buttonText.SetValue(Grid.ColumnSpanProperty, 2);
                        buttonText.SetValue(Grid.RowProperty, 0);
                        buttonText.SetValue(Grid.RowSpanProperty, 1);

                        iconImage.SetValue(Grid.ColumnProperty, 0);
                        iconImage.SetValue(Grid.ColumnSpanProperty, 2);
                        iconImage.SetValue(Grid.RowProperty, 1);
                        iconImage.SetValue(Grid.RowSpanProperty, 1);
                        if (IsShowText)
                        {
                            iconImage.Margin = new Thickness(2, margin, 2, 2);
                        }
                        break;
                }
                contentPanel.Children.Add(buttonText);
            }
            else
            {
                // Without text the image spans the whole grid with an even margin.
                iconImage.Margin = new Thickness(2);

                iconImage.SetValue(Grid.ColumnProperty, 0);
                iconImage.SetValue(Grid.ColumnSpanProperty, 2);
                iconImage.SetValue(Grid.RowProperty, 0);
                iconImage.SetValue(Grid.RowSpanProperty, 2);
            }
            if (imageSource != null)
            {
                // Sized to the source's own Width and Height, which for an ImageSource are in
                // device-independent units.
                iconImage.Width = imageSource.Width;
                iconImage.Height = imageSource.Height;
                contentPanel.Children.Add(iconImage);
            }
            else
            {
                // With no image, the text takes the whole grid instead of its side cell.
                buttonText.SetValue(Grid.ColumnProperty, 0);
                buttonText.SetValue(Grid.ColumnSpanProperty, 2);
                buttonText.SetValue(Grid.RowProperty, 0);
                buttonText.SetValue(Grid.RowSpanProperty, 2);
            }

        }

        /// <summary>
        /// 鼠标悬停时显示提示信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Button_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Starts from the plain text; a RoutedCommand with gestures appends its first one,
            // e.g. text Save with Ctrl+S gives "Save(Ctrl+S)".
            string str = text;

            if (Command is RoutedCommand)
            {
                RoutedCommand command = (RoutedCommand)Command;

                if (command.InputGestures.Count > 0)
                {
                    KeyGesture gesture = (KeyGesture)command.InputGestures[0];
                    str = string.Format("{0}({1})", text, gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture));
                }
            }

            // Assigning during ToolTipOpening replaces the content of the tooltip that is about to
            // show.
            ToolTip = str;
        }
    }
}
