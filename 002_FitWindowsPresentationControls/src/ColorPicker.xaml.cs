using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// The full colour picker of ColorSettingDialog: a saturation/value area over the hue chosen on
    /// the hue bar, the opacity bar when CanOpacity, red/green/blue/opacity inputs and a preview.
    /// Every part shows SelectedColor, and a change in any part sets it.
    /// </summary>
    public partial class ColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorPicker),
            new PropertyMetadata(Colors.White, OnSelectedColorChanged));

        public static readonly DependencyProperty CanOpacityProperty =
            DependencyProperty.Register("CanOpacity", typeof(bool), typeof(ColorPicker),
            new PropertyMetadata(true, OnCanOpacityChanged));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        /// <summary>
        /// Without opacity the bar and the input are hidden and every colour is made opaque.
        /// </summary>
        public bool CanOpacity
        {
            get { return (bool)GetValue(CanOpacityProperty); }
            set { SetValue(CanOpacityProperty, value); }
        }

        /// <summary>
        /// The selected colour as HSV. The hue is kept here because greys have none of their own.
        /// </summary>
        private HsvColor hsv = new HsvColor(0, 0, 1);
        /// <summary>
        /// Set while the parts are being brought in line, so their change events are not taken as
        /// new picks.
        /// </summary>
        private bool isUpdating;

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            if (!picker.isUpdating)
            {
                picker.ShowColor((Color)e.NewValue, null, null);
            }
        }

        private static void OnCanOpacityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            var visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
            picker.alphaSlider.Visibility = visibility;
            picker.textblockOpacity.Visibility = visibility;
            picker.numericOpacity.Visibility = visibility;
            picker.ShowColor(picker.SelectedColor, picker.hsv, null);
        }

        public ColorPicker()
        {
            InitializeComponent();
            textblockRed.Text = Properties.Resources.Text_Red;
            textblockGreen.Text = Properties.Resources.Text_Green;
            textblockBlue.Text = Properties.Resources.Text_Blue;
            textblockOpacity.Text = Properties.Resources.Text_Opacity;
            textblockSelectedColor.Text = Properties.Resources.Text_SelectedColor;

            baseColorSlider.SelectedChanged += baseColorSlider_SelectedChanged;
            alphaSlider.ValueChanged += alphaSlider_ValueChanged;
            numericRed.ValueChanged += numeric_ValueChanged;
            numericGreen.ValueChanged += numeric_ValueChanged;
            numericBlue.ValueChanged += numeric_ValueChanged;
            numericOpacity.ValueChanged += numeric_ValueChanged;

            ShowColor(SelectedColor, null, null);
        }

        /// <summary>
        /// Shows the colour in every part except the one it came from, and stores it in
        /// SelectedColor. hsv is given when the change came from the hue bar or the area, so their
        /// hue stays exact; otherwise it is worked out from the colour, keeping the current hue for
        /// greys.
        /// </summary>
        private void ShowColor(Color color, HsvColor? newHsv, object source)
        {
            if (isUpdating)
            {
                return;
            }
            isUpdating = true;
            try
            {
                if (!CanOpacity)
                {
                    color.A = 255;
                }
                if (newHsv.HasValue)
                {
                    hsv = newHsv.Value;
                }
                else
                {
                    var rgbHsv = ColorUtilities.ConvertRgbToHsv(color.R, color.G, color.B);
                    if (rgbHsv.S == 0 || rgbHsv.V == 0)
                    {
                        rgbHsv.H = hsv.H;
                    }
                    hsv = rgbHsv;
                }

                var hueColor = ColorUtilities.ConvertHsvToRgb(hsv.H, 1, 1);
                borderHue.Background = new SolidColorBrush(hueColor);
                // Before layout the bar has no height to place its markers on; its SizeChanged
                // places them later.
                if (source != baseColorSlider && baseColorSlider.ActualHeight > 0)
                {
                    baseColorSlider.SetSelectedColor(hueColor);
                }
                SetMarker();

                var gradient = new LinearGradientBrush();
                gradient.StartPoint = new Point(0.5, 0);
                gradient.EndPoint = new Point(0.5, 1);
                gradient.GradientStops.Add(new GradientStop(Color.FromArgb(255, color.R, color.G, color.B), 0));
                gradient.GradientStops.Add(new GradientStop(Color.FromArgb(0, color.R, color.G, color.B), 1));
                alphaSlider.GradientBrush = gradient;
                if (source != alphaSlider)
                {
                    alphaSlider.Value = color.A * 100.0 / 255;
                }

                if (source != numericRed)
                    numericRed.Value = color.R;
                if (source != numericGreen)
                    numericGreen.Value = color.G;
                if (source != numericBlue)
                    numericBlue.Value = color.B;
                if (source != numericOpacity)
                    numericOpacity.Value = Math.Round(color.A * 100m / 255);

                borderSelectedColor.Background = new SolidColorBrush(color);
                SelectedColor = color;
            }
            finally
            {
                isUpdating = false;
            }
        }

        /// <summary>
        /// The colour of an HSV pick, with the current opacity.
        /// </summary>
        private void ShowHsv(HsvColor newHsv, object source)
        {
            var color = ColorUtilities.ConvertHsvToRgb(newHsv.H, newHsv.S, newHsv.V);
            color.A = SelectedColor.A;
            ShowColor(color, newHsv, source);
        }

        private void SetMarker()
        {
            Canvas.SetLeft(markerSaturationValue, hsv.S * gridSaturationValue.ActualWidth - markerSaturationValue.Width / 2);
            Canvas.SetTop(markerSaturationValue, (1 - hsv.V) * gridSaturationValue.ActualHeight - markerSaturationValue.Height / 2);
        }

        private void baseColorSlider_SelectedChanged(object sender, ColorSelectedChangeEventArgs e)
        {
            if (!isUpdating)
            {
                ShowHsv(new HsvColor(baseColorSlider.Value, hsv.S, hsv.V), baseColorSlider);
            }
        }

        private void alphaSlider_ValueChanged(object sender, EventArgs e)
        {
            if (!isUpdating)
            {
                var color = SelectedColor;
                color.A = (byte)Math.Round(alphaSlider.Value * 255 / 100);
                ShowColor(color, hsv, alphaSlider);
            }
        }

        private void numeric_ValueChanged(object sender, EventArgs e)
        {
            if (!isUpdating)
            {
                var color = Color.FromArgb(
                    (byte)Math.Round(Clamp(numericOpacity.Value, 100) * 255 / 100),
                    (byte)Clamp(numericRed.Value, 255),
                    (byte)Clamp(numericGreen.Value, 255),
                    (byte)Clamp(numericBlue.Value, 255));
                ShowColor(color, null, sender);
            }
        }

        private static decimal Clamp(decimal value, decimal max)
        {
            return Math.Max(0, Math.Min(max, value));
        }

        private void gridSaturationValue_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                SetSaturationValue(e.GetPosition(gridSaturationValue));
                // Capture keeps the drag going outside the area; the position is clamped to it.
                gridSaturationValue.CaptureMouse();
                e.Handled = true;
            }
        }

        private void gridSaturationValue_MouseMove(object sender, MouseEventArgs e)
        {
            if (gridSaturationValue.IsMouseCaptured)
            {
                SetSaturationValue(e.GetPosition(gridSaturationValue));
                e.Handled = true;
            }
        }

        private void gridSaturationValue_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (gridSaturationValue.IsMouseCaptured)
            {
                gridSaturationValue.ReleaseMouseCapture();
                SetSaturationValue(e.GetPosition(gridSaturationValue));
                e.Handled = true;
            }
        }

        private void SetSaturationValue(Point pos)
        {
            double s = Math.Max(0, Math.Min(1, pos.X / gridSaturationValue.ActualWidth));
            double v = 1 - Math.Max(0, Math.Min(1, pos.Y / gridSaturationValue.ActualHeight));
            ShowHsv(new HsvColor(hsv.H, s, v), gridSaturationValue);
        }

        private void gridSaturationValue_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetMarker();
        }

        /// <summary>
        /// A resize scales the hue markers with the bar; on the first layout they are placed from
        /// the hue.
        /// </summary>
        private void baseColorSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize.Height > 0)
            {
                baseColorSlider.ScaleMarkers(e.NewSize.Height / e.PreviousSize.Height);
            }
            else
            {
                isUpdating = true;
                baseColorSlider.SetSelectedColor(ColorUtilities.ConvertHsvToRgb(hsv.H, 1, 1));
                isUpdating = false;
            }
        }

        private void alphaSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            alphaSlider.SetOffsetValue();
        }
    }
}
