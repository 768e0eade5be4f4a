/*
 * A toolbar control shows "current / count" on a toggle button and opens a popup where the user
 * types a page number to jump to. The CurrentPageNumber and PageCount setters update the label,
 * visibility and enabled state through SetPageNumber. The IsDropDownOpen dependency property
 * drives the popup's IsOpen. Opening the popup loads the numeric box with bounds taken from
 * PageCount and raises PopupVisibleChanged. The OK button raises PageNumberChanged with
 * InputPageNumber and is enabled only while the entered value differs from the current page and
 * lies within 1..PageCount.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// PageNumberButton.xaml 的交互逻辑
    /// </summary>
    public partial class PageNumberButton
    {
        private delegate void DispatcherInvokeDelegate();
        /// <summary>
        /// Escape with no modifiers runs this command, and the button's Command also runs it; the
        /// CommandBinding added in the constructor handles both.
        /// </summary>
        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(PageNumberButton), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Escape, ModifierKeys.None) }));
        private int currentPageNumber;
        private int pageCount;
        public PageNumberButton()
        {
            this.InitializeComponent();
            // Closing goes through IsDropDownOpen rather than the popup directly, so the property
            // callback keeps the two in step.
            this.CommandBindings.Add(new CommandBinding(dropDownCloseCommand, (object d, ExecutedRoutedEventArgs e) =>
            {
                this.IsDropDownOpen = false;
            }));
            this.buttonClose.Command = this.dropDownCloseCommand;
            // Targeting this control sends the command to the control's own CommandBinding
            // regardless of where keyboard focus is.
            this.buttonClose.CommandTarget = this;
            this.buttonClose.Icon = Properties.Resources.close;
            this.buttonClose.ToolTip = Properties.Resources.Text_Close;
            // The control starts disabled; SetPageNumber enables it once a page of at least 1 and
            // a count of at least 2 are known.
            this.IsEnabled = false;
        }
        /// <summary>
        /// Is Drop Down Open Dependency Property
        /// </summary>        
        public static readonly System.Windows.DependencyProperty IsDropDownOpenProperty = System.Windows.DependencyProperty.Register(
                "IsDropDownOpen",
                typeof(System.Boolean),
                typeof(PageNumberButton),
                new System.Windows.PropertyMetadata(false, new PropertyChangedCallback(IsDropDownOpenChanged)));

        /// <summary>
        /// Is Drop Down Open
        /// </summary>
        public bool IsDropDownOpen
        {
            get { return (bool)this.GetValue(PageNumberButton.IsDropDownOpenProperty); }
            set { this.SetValue(PageNumberButton.IsDropDownOpenProperty, value); }
        }
        private static void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PageNumberButton control = (PageNumberButton)d;
            // The callback can run before the named popup element has been assigned, so a null
            // popup is skipped.
            if (control.popupPageNumber != null)
            {
                control.popupPageNumber.IsOpen = (bool)e.NewValue;
            }
        }

        public static readonly System.Windows.DependencyProperty InputPageNumberProperty = System.Windows.DependencyProperty.Register(
            "InputPageNumber",
            typeof(int),
            typeof(PageNumberButton),
            new PropertyMetadata(0));

        /// <summary>
        /// Input Page Number
        /// </summary>
        public int InputPageNumber
        {
            get { return (int)this.GetValue(PageNumberButton.InputPageNumberProperty); }
            set { this.SetValue(PageNumberButton.InputPageNumberProperty, value); }
        }

        /// <summary>
        /// Current Page Number
        /// </summary>
        public int CurrentPageNumber
        {
            get
            {
                return this.currentPageNumber;
            }
            set
            {
                // An equal value returns early, so nothing is redrawn; Refresh exists for forcing
                // an update.
                if (this.currentPageNumber == value) return;
                this.currentPageNumber = value;
                // The OK state is recomputed against the box's present value, since the page it is
                // compared with has just changed.
                this.buttonOK.IsEnabled = this.IsPageChanged();
                this.SetPageNumber();
            }
        }
        /// <summary>
        /// Page Count
        /// </summary>
        public int PageCount
        {
            get
            {
                return this.pageCount;
            }
            set
            {
                if (this.PageCount == value) return;
                this.pageCount = value;
                this.SetPageNumber();
            }
        }

        /// <summary>
        /// Page Number Changed
        /// </summary>
        public event EventHandler<PageNumberChangedEventArgs> PageNumberChanged;

        public event EventHandler<PopupVisibleChangedEventArgs> PopupVisibleChanged;

        private void Popup_Opened(object sender, EventArgs e)
        {
            // With no pages, every bound is 0, so IsPageChanged stays false because 0 is below the
            // minimum of 1.
            if (this.PageCount == 0)
            {
                this.numericBoxPageNumber.DefaultValue = 0;
                this.numericBoxPageNumber.MinValue = 0;
                this.numericBoxPageNumber.MaxValue = 0;
                this.numericBoxPageNumber.Value = 0;
            }
            else
            {
                // For example, with page 3 of 10 the box allows 1..10 and shows 3, and OK stays
                // disabled until another number is entered.
                this.numericBoxPageNumber.DefaultValue = this.CurrentPageNumber;
                this.numericBoxPageNumber.MinValue = 1;
                this.numericBoxPageNumber.MaxValue = this.PageCount;
                this.numericBoxPageNumber.Value = this.CurrentPageNumber;
            }
            this.buttonOK.IsEnabled = this.IsPageChanged();
            // Focusing the box lets the user type a number as soon as the popup appears.
            this.numericBoxPageNumber.Focus();
            if (this.PopupVisibleChanged != null)
            {
                this.PopupVisibleChanged(this, new PopupVisibleChangedEventArgs(true));
            }
        }
        private void Popup_Closed(object sender, EventArgs e)
        {
            // 满足以下条件之一则变更 IsDropDownOpen 的值为 false
            // # toggleButton checked 状态未变更,但用户点击了页面其他位置
            // # 输入页码/点击跳转，可能未翻页(输入相同页码/上一页/下一页未变化)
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
            if (this.PageNumberChanged == null)
            {
                return;
            }
            // The event carries InputPageNumber; with no subscribers the click does nothing.
            this.PageNumberChanged(this, new PageNumberChangedEventArgs(this.InputPageNumber));
        }
        private void numericBoxPageNumber_ValueChanged(object sender, EventArgs e)
        {
            this.buttonOK.IsEnabled = this.IsPageChanged();
        }

        private void SetPageNumber()
        {
            // Before the control is loaded, or while the page is 0, the control is hidden;
            // OnLoaded calls this again so the label appears once loading finishes.
            if (this.IsLoaded == true && this.currentPageNumber > 0)
            {
                // For example, page 3 of 10 displays "3 / 10".
                this.toggleButton.Content = string.Format("{0} / {1}", this.currentPageNumber, this.pageCount);
                this.Visibility = Visibility.Visible;
            }
            else
            {
                // 切换文档时页码暂不可用，应隐藏工具栏
                this.Visibility = Visibility.Hidden;
            }
            // Enabling is decided apart from visibility: a single-page document such as 1 / 1 is
            // shown but disabled, since there is no other page to jump to.
            this.IsEnabled = this.currentPageNumber >= 1 && this.PageCount >= 2;
        }
        private bool IsPageChanged()
        {
            bool changed = false;
            // With page 3 of 10, a value of 3 gives false, 7 gives true, and 11 or 0 gives false.
            if (this.numericBoxPageNumber.Value != this.CurrentPageNumber
                && this.numericBoxPageNumber.Value >= 1 && this.numericBoxPageNumber.Value <= this.PageCount)
            {
                changed = true;
            }
            return changed;
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.SetPageNumber();
        }
        /// <summary>
        /// Re-runs the label and visibility logic, which the property setters skip when a value is
        /// unchanged, and which depends on IsLoaded.
        /// </summary>
        internal void Refresh()
        {
            this.SetPageNumber();
        }
    }
    /// <summary>
    /// PageNumber 变更事件参数
    /// </summary>
    public class PageNumberChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The page number the user asked to go to, taken from InputPageNumber when OK is clicked.
        /// </summary>
        public int PageNumber { get; private set; }
        /// <summary>
        /// PageNumberChangedEventArgs
        /// </summary>
        /// <param name="pageNumber"></param>
        public PageNumberChangedEventArgs(int pageNumber)
        {
            this.PageNumber = pageNumber;
        }
    }
}
