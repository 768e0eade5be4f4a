/*
 * Shows a vertical hue bar and turns a point on it into a fully saturated, full-brightness colour.
 * The constructor paints the bar with an HSV spectrum gradient from top to bottom. Mouse presses
 * and drags clamp the pointer's Y to the bar and map it to a hue from 0 to 360. Setting Value goes
 * the other way, turning a hue into a Y position. Both paths end in the private
 * SetSelectedColor(Point), which stores the hue, writes SelectedColor and moves the two arrow
 * markers. Writing SelectedColor from outside snaps it back onto the bar through the change
 * callback, which then raises SelectedChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// ColorPickerBaseColorSlider.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerBaseColorSlider : UserControl
    {
        private readonly LinearGradientBrush pickerBrush;
        /// <summary>
        /// Hue in degrees, 0 to 360, taken back from the RGB colour last written rather than
        /// straight from the pointer position.
        /// </summary>
        private double value;

        public static readonly DependencyProperty SelectedColorProperty =
                                DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPickerBaseColorSlider),
                                                            new PropertyMetadata(Colors.White,
                                                                                 new PropertyChangedCallback(
                                                                                     OnSelectedColorChanged)));

        public event EventHandler<ColorSelectedChangeEventArgs> SelectedChanged;

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var uc = (ColorPickerBaseColorSlider)d;
            // Moves the markers to the new colour's hue before listeners are told of the change.
            // That can set the pure hue colour in its place, so listeners get the colour it holds now.
            uc.SetSelectedColor((Color)e.NewValue);
            if (uc.SelectedChanged != null)
            {
                uc.SelectedChanged(uc, new ColorSelectedChangeEventArgs((Color)e.OldValue, (Color)uc.GetValue(SelectedColorProperty)));
            }
        }

        /// <summary>
        /// Gets or sets the hue value.
        /// </summary>
        public double Value
        {
            get { return value; }
            set
            {
                this.value = value;
                // Moves the markers and recomputes SelectedColor from the new hue; a hue at or
                // below 0 lands at the top of the bar.
                SetPosition();
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public ColorPickerBaseColorSlider()
        {
            InitializeComponent();

            pickerBrush = new LinearGradientBrush();
            pickerBrush.StartPoint = new Point(0.5, 0);
            pickerBrush.EndPoint = new Point(0.5, 1);
            pickerBrush.ColorInterpolationMode = ColorInterpolationMode.SRgbLinearInterpolation;

            var stops = ColorUtilities.GenerateHsvSpectrum();
            // Spaces the stops evenly from 0: with 4 stops the offsets are 0, 0.25, 0.5 and 0.75.
            double stopIncrement = (double)1 / stops.Count;
            int i = 0;
            for (; i < stops.Count; i++)
                pickerBrush.GradientStops.Add(new GradientStop(stops[i], i * stopIncrement));

            // After the loop i equals the stop count, so i - 1 is the last stop; pulling it to 1.0
            // makes the spectrum reach the bottom edge.
            pickerBrush.GradientStops[i - 1].Offset = 1.0;

            borderColorPain.Background = pickerBrush;
        }

        /// <summary>
        /// borderColorPain MouseDown事件
        /// </summary>
        private void borderColorPain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                ValidateMarkerPosition(e.GetPosition(borderColorPain));
                // Capture keeps MouseMove and MouseUp coming to the bar while the pointer is
                // dragged outside it; the clamp in ValidateMarkerPosition keeps the result on the
                // bar.
                borderColorPain.CaptureMouse();
                e.Handled = true;
            }
        }

        /// <summary>
        /// borderColorPain MouseMove事件
        /// </summary>
        private void borderColorPain_MouseMove(object sender, MouseEventArgs e)
        {
            if (borderColorPain.IsMouseCaptured)
            {
                ValidateMarkerPosition(e.GetPosition(borderColorPain));
                e.Handled = true;
            }
        }

        /// <summary>
        /// borderColorPain MouseUp事件
        /// </summary>
        private void borderColorPain_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (borderColorPain.IsMouseCaptured)
            {
                // Capture is released first, and the release point still sets the final colour.
                borderColorPain.ReleaseMouseCapture();
                ValidateMarkerPosition(e.GetPosition(borderColorPain));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Validates the position of the marker.
        /// </summary>
        private void ValidateMarkerPosition(Point pos)
        {
            // Clamps Y to 0..ActualHeight; X is ignored because only the vertical position picks
            // the hue.
            if (pos.Y < 0) pos.Y = 0;
            if (pos.Y > borderColorPain.ActualHeight) pos.Y = borderColorPain.ActualHeight;

            SetSelectedColor(pos);
        }

        /// <summary>
        /// Sets the selected color.
        /// </summary>
        private void SetSelectedColor(Point pos)
        {
            //计算颜色
            var hsv = new HsvColor(1, 1, 1);
            // Y maps linearly to hue: on a bar 200 high, Y = 50 gives 50 / 200 * 360 = 90 degrees,
            // with saturation and value left at 1.
            hsv.H = pos.Y / borderColorPain.ActualHeight * 360;
            var ret = ColorUtilities.ConvertHsvToRgb(hsv.H, hsv.S, hsv.V);
            //保存值
            value = ColorUtilities.ConvertRgbToHsv(ret.R, ret.G, ret.B).H;
            //设置依赖属性
            SetValue(SelectedColorProperty, ret);
            //调整箭头指示
            slidMarkerLeft.Margin = new Thickness(0, pos.Y - 1, -2, 0);
            slidMarkerRight.Margin = new Thickness(-2, pos.Y - 1, 0, 0);
        }

        /// <summary>
        /// Sets the position.
        /// </summary>
        private void SetPosition()
        {
            double heightDifference;
            if (value <= 0)
                heightDifference = 0;
            else
                heightDifference = (borderColorPain.ActualHeight * (value / 360));

            SetSelectedColor(new Point(0, heightDifference));
        }

        /// <summary>
        /// Sets the selected color.
        /// </summary>
        /// <param name="Color">The color.</param>
        public void SetSelectedColor(Color Color)
        {
            // Only the hue is kept; the colour's saturation and brightness are dropped once Value
            // rebuilds the colour.
            Value = ColorUtilities.ConvertRgbToHsv(Color.R, Color.G, Color.B).H;
        }

        /// <summary>
        /// Rescales the marker position by a height ratio without touching Value or SelectedColor:
        /// a top margin of 49 (point 50) with a ratio of 1.5 becomes point 75, margin 74.
        /// </summary>
        internal void ScaleMarkers(double heightDifference)
        {
            heightDifference = (slidMarkerLeft.Margin.Top + 1) * heightDifference;
            slidMarkerLeft.Margin = new Thickness(0, heightDifference - 1, -2, 0);
            slidMarkerRight.Margin = new Thickness(-2, heightDifference - 1, 0, 0);
        }
    }
}
