/*
 * Shows auto-hidden docking tabs and raises ShowOverlayPanel when a tab gets a single left click
 * or is hovered for half a second. Hover starts a one-shot timer whose callback goes back to the
 * dispatcher. Both paths meet in OnShowOverlayPanel, which raises the event only while the tab is
 * still under the mouse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Threading;
using System.Collections;

namespace Fit.Windows.Presentation.Controls.Docking
{
    public partial class DockingAutoHiddenTabControl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = 
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DockingAutoHiddenTabControl), new PropertyMetadata(null));
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public static readonly DependencyProperty AngleProperty =
            DependencyProperty.Register("Angle", typeof(double), typeof(DockingAutoHiddenTabControl), new PropertyMetadata(0.0));

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }
        public event EventHandler<DockingTypeChangedEventArgs> ShowOverlayPanel;
        /// <summary>
        /// Lets Dispatcher.BeginInvoke call OnShowOverlayPanel with the tab as its only argument.
        /// </summary>
        private delegate void ShowOverlayPanelDelegate(FrameworkElement obj);


        public DockingAutoHiddenTabControl()
        {
            InitializeComponent();
        }

        private void TabItem_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                if (e.ClickCount.Equals(1))
                {
                    OnShowOverlayPanel((FrameworkElement)sender);
                    // Marking the event handled stops the mouse-down from routing further.
                    e.Handled = true;
                }
            }
        }

        private void TabItem_MouseEnter(object sender, MouseEventArgs e)
        {
            FrameworkElement frameworkElement = (FrameworkElement)sender;
            TimerCallback timerCallback = (state) =>
            {
                // Timer callbacks run on a thread-pool thread, so the check and the event are
                // queued to the UI dispatcher.
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ShowOverlayPanelDelegate(OnShowOverlayPanel), frameworkElement);
            };
            // Due time is 500 ms and period is 0, so the callback fires once.
            new Timer(timerCallback, null, 500, 0);
        }

        private void OnShowOverlayPanel(FrameworkElement obj)
        {
            // Checking IsMouseOver again means a hover that leaves within 500 ms shows nothing.
            if (obj != null && obj.IsMouseOver && ShowOverlayPanel!=null)
            {
                ShowOverlayPanel(this, new DockingTypeChangedEventArgs((DockingContents)DataContext, (DockingContent)obj.DataContext));
            }
        }
    }
}
