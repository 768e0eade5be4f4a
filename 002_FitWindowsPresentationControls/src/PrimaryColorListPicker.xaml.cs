/*
 * Shows a fixed grid of ten colour swatches and exposes the chosen one as the SelectedColor
 * dependency property, white by default. The constructor wraps each colour in a ColorPlus and lays
 * it out in the uniform grid through the ColorSelectBorderStyle template. A mouse press or Return
 * on a swatch's border writes its colour to SelectedColor, and the change callback raises
 * SelectionChanged with the old and new colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// PrimaryColorListPicker.xaml 的交互逻辑
    /// </summary>
    public partial class PrimaryColorListPicker : UserControl
    {
        #region 依赖属性
        /// <summary>
        /// 当前选中颜色
        /// </summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public static readonly DependencyProperty SelectedColorProperty =
                                DependencyProperty.Register
                                (
                                        "SelectedColor",
                                        typeof(Color),
                                        typeof(PrimaryColorListPicker),
                                        new PropertyMetadata(Colors.White, OnSelectedColorChanged)
                                );

        /// <summary>
        /// Runs only when the value actually changes, so picking the colour already selected raises
        /// no event.
        /// </summary>
        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = (PrimaryColorListPicker)d;
            if (uc.SelectionChanged != null)
            {
                uc.SelectionChanged(uc, new ColorSelectedChangeEventArgs((Color)e.OldValue, (Color)e.NewValue));
            }
        }

        #endregion

        #region 公开的事件

        /// <summary>
        /// 当颜色选择发生变化时发生
        /// </summary>
        public event EventHandler<ColorSelectedChangeEventArgs> SelectionChanged;

        #endregion

        public PrimaryColorListPicker()
        {
            InitializeComponent();

            CreateColorList();
        }

        /// <summary>
        /// 创建颜色列表
        /// </summary>
        private void CreateColorList()
        {
            // Array order is the order of the swatches in the grid.
            var colors = new[] { Colors.Red, Colors.Orange, Colors.Yellow, Colors.Green, Colors.LimeGreen, 
                Colors.Aqua, Colors.Blue, Colors.Navy, Colors.Purple, Colors.Black };
            foreach (var c in colors)
            {
                var item = new ContentControl();
                // The wrapper takes no focus, leaving keyboard handling to the Border the key
                // handler expects.
                item.Focusable = false;
                item.ContentTemplate = Resources["ColorSelectBorderStyle"] as DataTemplate;
                // The ColorPlus becomes the content, which the handlers read back as the Border's
                // DataContext.
                item.Content = new ColorPlus(c.ToString(), new SolidColorBrush(c));
                uniformGrid.Children.Add(item);
            }
        }

        /// <summary>
        /// 鼠标按下选取
        /// </summary>
        private void ColorBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse button selects, not only the left one.
            SelectedColor = ((ColorPlus)((Border)sender).DataContext).Brush.Color;
        }

        /// <summary>
        /// Return按下选取
        /// </summary>
        private void ColorBorder_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key.Equals(Key.Return))
            {
                SelectedColor = ((ColorPlus)((Border)sender).DataContext).Brush.Color;
                // Only Return selects; marking it handled stops the key from being processed
                // further.
                e.Handled = true;
            }
        }
    }
}
