/*
 * Offers a zoom choice in a popup: radio buttons whose Tag holds a percentage, plus a numeric box
 * holding a percentage. ZoomRate (1.0 = 100%) drives the shown percent text and the box and sets
 * the value the edit starts from; edits in the box set the pending value, and the OK button is
 * enabled only while pending and start values differ. Button_Click raises RateChanged with the
 * pending rate; the control never writes ZoomRate itself, so the chosen value leaves only through
 * that event. Escape or the close button runs a command that closes the drop-down.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Fit.Windows.Presentation.Controls;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// ZoomRateButton.xamlの相互作用ロジック
    /// </summary>
    public partial class ZoomRateButton : UserControl
    {
        /// <summary>
        /// Escape is bound to this command; the constructor handles it by closing the drop-down.
        /// </summary>
        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(PageNumberButton), new InputGestureCollection() {
                new KeyGesture(Key.Escape, ModifierKeys.None) });

        /// <summary>
        /// IsDropDownOpen関連付け可能プロパティ
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty
            = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ZoomRateButton),
                new PropertyMetadata(false, new PropertyChangedCallback(IsDropDownOpenChanged)));

        /// <summary>
        /// IsDropDownOpen関連付け可能プロパティ変更時
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ZoomRateButton s = (ZoomRateButton)d;
            // The callback can run before InitializeComponent has created the popup, hence the
            // null check.
            if (s.popupZoomRate != null)
            {
                s.popupZoomRate.IsOpen = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// メニューのドロップダウンが開いていることを示す値を取得または設定します。
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }

        /// <summary>
        /// ZoomRate関連付け可能プロパティ
        /// </summary>
        public static readonly DependencyProperty ZoomRateProperty
            = DependencyProperty.Register("ZoomRate", typeof(double), typeof(ZoomRateButton),
                new PropertyMetadata(0.0, new PropertyChangedCallback(ZoomRateChanged)));

        /// <summary>
        /// ZoomRate関連付け可能プロパティ変更時
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void ZoomRateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // double.Equals treats NaN as equal to NaN, so a NaN rate leaves the display
            // unchanged.
            if (e.NewValue.Equals(double.NaN))
            {
                return;
            }
            ZoomRateButton s = (ZoomRateButton)d;
            // 0.333 gives "33%", and the box gets 33; the start value becomes 0.33 from the
            // rounded box value, so it matches what the box shows.
            s.ZoomPercent = ((double)e.NewValue * 100).ToString("#,##0") + "%";
            s.numericBox.Value = Decimal.Parse(((double)e.NewValue * 100).ToString("#,##0"));
            s.zoomRateOldValue = (double)s.numericBox.Value / 100;
            // Reapplies the OK button rule against the new start value.
            s.CheckRateChanged();
        }

        /// <summary>
        /// 倍率を取得または設定します。
        /// </summary>
        public double ZoomRate
        {
            get { return (double)GetValue(ZoomRateProperty); }
            set { SetValue(ZoomRateProperty, value); }
        }

        /// <summary>
        /// ZoomPercent関連付け可能プロパティ
        /// </summary>
        internal static readonly DependencyProperty ZoomPercentProperty
            = DependencyProperty.Register("ZoomPercent", typeof(string), typeof(ZoomRateButton),
                new PropertyMetadata(string.Empty));

        internal string ZoomPercent
        {
            get { return (string)GetValue(ZoomPercentProperty); }
            set { SetValue(ZoomPercentProperty, value); }
        }

        /// <summary>
        /// 倍率が変更された際に発生します。
        /// </summary>
        public event EventHandler<RateChangedEventArgs> RateChanged;

        /// <summary>
        /// ドロップダウンの可視状態が変更された際に発生します。
        /// </summary>
        public event EventHandler<PopupVisibleChangedEventArgs> PopupVisibleChanged;

        private double zoomRateOldValue = 0;
        private double zoomRateNewValue = 0;

        public ZoomRateButton()
        {
            this.InitializeComponent();
            // Closing only clears IsDropDownOpen; its change callback then closes the popup.
            this.CommandBindings.Add(new CommandBinding(dropDownCloseCommand, (object d, ExecutedRoutedEventArgs e) =>
            {
                this.IsDropDownOpen = false;
            }));
            buttonClose.Command = dropDownCloseCommand;
            // Targeting this control lets its own command binding handle the close button.
            buttonClose.CommandTarget = this;
            buttonClose.Icon = Properties.Resources.close;
            buttonClose.ToolTip = Properties.Resources.Text_Close;
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            foreach (UIElement ele in this.stackpanel.Children)
            {
                if (ele is RadioButton)
                {
                    RadioButton tmp = (RadioButton)ele;
                    // The current rate as a whole percent, for example 0.5 gives "50", is compared
                    // with each Tag; the loop stops at the first match.
                    if (tmp.Tag.ToString().Equals((this.zoomRateOldValue * 100).ToString("##0")))
                    {
                        tmp.IsChecked = true;
                        break;
                    }
                    else
                    {
                        tmp.IsChecked = false;
                    }
                }
            }
            // The box is reset to the current rate, so an edit left unconfirmed at the last close
            // is discarded.
            this.numericBox.Value = Decimal.Parse((this.zoomRateOldValue * 100).ToString("#,##0"));
            this.numericBox.Focus();
            if (this.PopupVisibleChanged != null)
            {
                this.PopupVisibleChanged(this, new PopupVisibleChangedEventArgs(true));
            }
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            // A still-checked toggle at close means the popup shut without the property changing,
            // so IsDropDownOpen is set back to false.
            if (this.toggleButton.IsChecked.Value)
            {
                this.IsDropDownOpen = false;
            }
            if (this.PopupVisibleChanged != null)
            {
                this.PopupVisibleChanged(this, new PopupVisibleChangedEventArgs(false));
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.RateChanged != null)
            {
                // The pending value is a rate, not a percentage: 150 in the box is sent as 1.5.
                this.RateChanged(this, new RateChangedEventArgs(this.zoomRateNewValue));
            }
        }

        private void CheckRateChanged()
        {
            // Can run from the ZoomRate callback before InitializeComponent has created buttonOK.
            if (this.buttonOK != null)
            {
                this.buttonOK.IsEnabled = !this.zoomRateNewValue.Equals(this.zoomRateOldValue);
            }
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The Tag must parse as a whole percentage or int.Parse throws.
            this.numericBox.Value = int.Parse(((FrameworkElement)sender).Tag.ToString());
        }

        private void NumericBox_ValueChanged(object sender, EventArgs e)
        {
            // Percent to rate: 75 becomes 0.75.
            this.zoomRateNewValue = (double)this.numericBox.Value / 100;

            // チェックボタンをセット
            this.SetRadioButtonChecked();

            // OKボタン活性制御
            this.CheckRateChanged();
        }

        /// <summary>
        /// チェックボタンのチェック状態を更新
        /// </summary>
        private void SetRadioButtonChecked()
        {
            foreach (UIElement ele in this.stackpanel.Children)
            {
                if (ele is RadioButton)
                {
                    RadioButton tmp = (RadioButton)ele;
                    // Same matching as Popup_Opened, but against the pending value, so typing 200
                    // checks the radio button tagged 200.
                    if (tmp.Tag.ToString().Equals((this.zoomRateNewValue * 100).ToString("##0")))
                    {
                        tmp.IsChecked = true;
                        break;
                    }
                    else
                    {
                        tmp.IsChecked = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 印刷要求のイベントの引数。
    /// </summary>
    public class PrintEventArgs : EventArgs
    {
        /// <summary>
        /// 印刷プレビュープラグインキーを取得を取得します。
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// プレビュー該ウィンドウを取得します。
        /// </summary>
        public PreviewWindow PreviewWindow { get; private set; }

        /// <summary>
        /// 新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="key">印刷プレビュープラグインキーを取得を取得します。</param>
        public PrintEventArgs(string key)
        {
            // Each constructor sets one property; the other stays null.
            this.Key = key;
        }

        public PrintEventArgs(PreviewWindow previewWindow)
        {
            this.PreviewWindow = previewWindow;
        }
    }
}
