/*
 * A vertical slider that sets an alpha Value from 0 to 100. The top of borderValuePain gives 100
 * and the bottom gives 0. A left press captures the mouse, and each move or release clamps the
 * pointer's Y, turns it into Value and places the two marker elements at that Y. Assigning Value
 * from code goes through the same property callback, so the markers follow and ValueChanged is
 * raised for both mouse and code changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// ColorPickerAlphaValueSlider.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPickerAlphaValueSlider : UserControl
    {
        #region enent
        //声明事件
        private EventHandler _valueChanged;
        /// <summary>
        /// Handlers are kept in the private delegate so the static OnValueChanged callback can
        /// invoke them directly on the instance.
        /// </summary>
        public event EventHandler ValueChanged
        {
            add { _valueChanged += value; }
            remove { _valueChanged -= value; }
        }
        #endregion
        #region Valueproperty
        /// <summary>
        /// The default of 100 puts the marker at the top. WPF calls OnValueChanged only when the
        /// stored value actually changes, so assigning the same number raises no event.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ColorPickerAlphaValueSlider), new PropertyMetadata(100.0, OnValueChanged));
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ColorPickerAlphaValueSlider obj = (ColorPickerAlphaValueSlider)d;
            // The markers are placed again from Value here, so a value set in code moves them even
            // though no mouse position exists.
            obj.SetOffsetValue();
            if (obj._valueChanged != null)
            {
                obj._valueChanged(obj, new EventArgs());
            }
        }
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        #endregion
        #region CheckBrush
        public static readonly DependencyProperty CheckBrushProperty =
            DependencyProperty.Register("CheckBrush", typeof(Brush), typeof(ColorPickerAlphaValueSlider), new PropertyMetadata(Brushes.Transparent));
        public Brush CheckBrush
        {
            get { return (Brush)GetValue(CheckBrushProperty); }
            set { SetValue(CheckBrushProperty, value); }
        }
        #endregion
        #region GradientBrush
        public static readonly DependencyProperty GradientBrushProperty =
            DependencyProperty.Register("GradientBrush", typeof(Brush), typeof(ColorPickerAlphaValueSlider), new PropertyMetadata(Brushes.Transparent));
        public Brush GradientBrush
        {
            get { return (Brush)GetValue(GradientBrushProperty); }
            set { SetValue(GradientBrushProperty, value); }
        }
        #endregion
        public ColorPickerAlphaValueSlider()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Capturing the mouse on borderValuePain keeps move and release events coming while the
        /// pointer drags outside the border.
        /// </summary>
        private void borderColorPain_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                ValidateMarkerPosition(e.GetPosition(borderValuePain));
                borderValuePain.CaptureMouse();
                e.Handled = true;
            }
        }
        private void borderColorPain_MouseMove(object sender, MouseEventArgs e)
        {
            if (borderValuePain.IsMouseCaptured)
            {
                ValidateMarkerPosition(e.GetPosition(borderValuePain));
                e.Handled = true;
            }
        }
        /// <summary>
        /// Capture is released before the last update, and the release point still sets the final
        /// value.
        /// </summary>
        private void borderColorPain_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (borderValuePain.IsMouseCaptured)
            {
                borderValuePain.ReleaseMouseCapture();
                ValidateMarkerPosition(e.GetPosition(borderValuePain));
                e.Handled = true;
            }
        }
        /// <summary>
        /// Only Y counts; X is ignored. For example, Y = -15 is clamped to 0 and gives Value 100,
        /// and any Y past ActualHeight gives 0.
        /// </summary>
        private void ValidateMarkerPosition(Point pos)
        {
            if (pos.Y < 0)
            {
                pos.Y = 0;
            }
            if (pos.Y > borderValuePain.ActualHeight)
            {
                pos.Y = borderValuePain.ActualHeight;
            }
            SetValue(pos);
        }
        private void SetValue(Point pos)
        {
            // Worked example: height 200 and Y 50 give (1 - 0.25) * 100 = 75. The assignment fires
            // OnValueChanged before the margins below are set.
            Value = (1 - pos.Y / borderValuePain.ActualHeight) * 100;
            // Each marker's top margin sits one pixel above Y. The -2 side margin lets it stick
            // out past the edge.
            slidMarkerLeft.Margin = new Thickness(0, pos.Y - 1, -2, 0);
            slidMarkerRight.Margin = new Thickness(-2, pos.Y - 1, 0, 0);
        }
        internal void SetOffsetValue()
        {
            // This is the inverse of SetValue: Value 75 with height 200 gives 200 * 0.25 = 50,
            // which is the Y that produced it.
            double y = borderValuePain.ActualHeight * ((100 - Value) / 100);
            slidMarkerLeft.Margin = new Thickness(0, y - 1, -2, 0);
            slidMarkerRight.Margin = new Thickness(-2, y - 1, 0, 0);
        }
    }
}
