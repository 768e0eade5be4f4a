using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// Circle.xamlの相互作用ロジック。ページ読込中に表示する待機アニメーション
    /// </summary>
    /// <remarks>
    /// Eight dots fading round a ring turn one full circle per second. The animation runs only
    /// while the control is visible, so a hidden indicator costs nothing.
    /// </remarks>
    public partial class Circle : UserControl
    {
        public Circle()
        {
            this.InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                DoubleAnimation animation = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1)));
                animation.RepeatBehavior = RepeatBehavior.Forever;
                this.rotateTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
            }
            else
            {
                // A null animation stops the running one and leaves the base value.
                this.rotateTransform.BeginAnimation(RotateTransform.AngleProperty, null);
            }
        }
    }
}
