/*
 * Shows a selected date range as text and lets the user pick it from a calendar held in a popup
 * below the control. StartDate and EndDate are pushed into the calendar's RangeDateTime and
 * SelectedDateTime whenever they change. A selection made in the calendar is written back to them
 * before SelectionChanged is raised. IsDropDownOpen opens or closes the popup and moves focus;
 * Alt+Down and Escape drive it through routed commands, and the popup closing itself resets it.
 * Changing DateFormat rebuilds the formatter used for the display text.
 */
namespace Fit.Windows.Presentation.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Effects;

    using Fit.Windows.Presentation.Controls.Properties;
    using Fit.Windows.Presentation.Controls;

    /// <summary>
    /// Interaction logic for DateTimeRangePicker.xaml
    /// </summary>
    public partial class DateTimeRangePicker : UserControl
    {
        #region 공개 속성 Common 영역

        /// <summary>
        /// IsDropDownOpen DependencyProperty
        /// </summary>
        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DateTimeRangePicker), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsDropDownOpenChanged)));

        /// <summary>
        /// DateFormat DependencyProperty
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat", typeof(DateFormatTypes), typeof(DateTimeRangePicker), new FrameworkPropertyMetadata(DateFormatTypes.Default, new PropertyChangedCallback(FormatChanged)));

        /// <summary>
        /// StartDate DependencyProperty
        /// </summary>
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register("StartDate", typeof(DateTime?), typeof(DateTimeRangePicker), new FrameworkPropertyMetadata(null as DateTime?, DateChanged));

        /// <summary>
        /// EndDate DependencyProperty
        /// </summary>
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register("EndDate", typeof(DateTime?), typeof(DateTimeRangePicker), new FrameworkPropertyMetadata(null as DateTime?, DateChanged));

        /// <summary>
        /// IsDropDownOpen
        /// </summary>
        public bool IsDropDownOpen
        {
            get
            {
                return (bool)GetValue(IsDropDownOpenProperty);
            }

            set
            {
                SetValue(IsDropDownOpenProperty, value);
            }
        }

        /// <summary>
        /// 표시 방식
        /// </summary>
        public DateFormatTypes DateFormat
        {
            get
            {
                return (DateFormatTypes)GetValue(DateFormatProperty);
            }

            set
            {
                SetValue(DateFormatProperty, value);
            }
        }

        /// <summary>
        /// 시작 날짜
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return (DateTime?)GetValue(StartDateProperty);
            }

            set
            {
                SetValue(StartDateProperty, value);
            }
        }

        /// <summary>
        /// 종료 날짜
        /// </summary>
        public DateTime? EndDate
        {
            get
            {
                return (DateTime?)GetValue(EndDateProperty);
            }

            set
            {
                SetValue(EndDateProperty, value);
            }
        }

        /// <summary>
        /// 값이 변경되면 이벤트가 발생합니다.
        /// </summary>
        public event EventHandler<DateTimeRangePickerSelectionChangedArgs> SelectionChanged;

        #region Util
        /// <summary>
        /// IsDropDownOpen 변경 이벤트입니다.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        static private void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangePicker)d).SetDropDownChanged();
        }

        /// <summary>
        /// 표시 형식 변경 이벤트입니다.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        static private void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangePicker)d).SetDateTimeFormater();
            ((DateTimeRangePicker)d).SetDisplayFormat();
        }

        /// <summary>
        /// Cals the date changed.
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs" /> instance containing the event data.</param>
        static private void DateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeRangePicker)d).SetCalenderDate();
        }

        #endregion

        #endregion

        /// <summary>
        /// Alt+Down is bound in the constructor to open the dropdown; the command is created per
        /// instance, not shared between pickers.
        /// </summary>
        private readonly RoutedCommand dropDownCommand = new RoutedCommand("DropDownCommand", typeof(DateTimeRangePicker), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Down, ModifierKeys.Alt) }));
        /// <summary>
        /// Escape closes the dropdown and is bound both on this control and on the calendar.
        /// </summary>
        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(DateTimeRangePicker), new InputGestureCollection(new InputGesture[] { new KeyGesture(Key.Escape, ModifierKeys.None) }));

        /// <summary>
        /// Built in code and nested inside frame, then grid, then popup.
        /// </summary>
        private readonly Calender calender;

        private Grid grid = new Grid();
        private Frame frame = new Frame();

        private readonly Popup popup = new Popup();

        /// <summary>
        /// Recreated by SetDateTimeFormater whenever DateFormat changes; SetDisplayFormat uses it,
        /// so it must exist before any display refresh.
        /// </summary>
        private CalenderDateTimeFormater calenderDateTimeFormater;

        // 버튼에 마우스는 들어간 상태?
        private bool isDropDownButtonMouseOver = false;

        #region CTOR
        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeRangePicker" /> class.
        /// </summary>
        public DateTimeRangePicker()
        {
            // Runs before anything touches dropDownButton, contentText or this.Resources, which
            // the later steps read.
            InitializeComponent();

            this.CommandBindings.Add(new CommandBinding(this.dropDownCommand, delegate(object sender, ExecutedRoutedEventArgs e)
                {
                    // The shortcut does nothing while the dropdown button is hidden.
                    if (this.dropDownButton.Visibility.Equals(Visibility.Visible))
                    {
                        IsDropDownOpen = true;
                    }
                }));

            this.CommandBindings.Add(new CommandBinding(this.dropDownCloseCommand, delegate(object sender, ExecutedRoutedEventArgs e)
            {
                if (this.dropDownButton.Visibility.Equals(Visibility.Visible))
                {
                    IsDropDownOpen = false;
                }
            }));

            calender = new Calender();
            calender.Focusable = false;
            // This binding on the calendar closes the dropdown on Escape without the
            // button-visibility check used by the control's own binding.
            calender.CommandBindings.Add(new CommandBinding(this.dropDownCloseCommand, delegate(object sender, ExecutedRoutedEventArgs e)
            {
                IsDropDownOpen = false;
            }));
            calender.RangeSelectionCalenderMode = RangeSelectionCalenderMode.MultiSelectCalender;
            // Picks made in the calendar flow back into StartDate and EndDate through this
            // handler.
            calender.SelectionChanged += new EventHandler(calender_SelectionChanged);

            // Must follow the calendar's creation because it sets calender.Format; it also creates
            // the formatter that SetDisplayFormat relies on.
            SetDateTimeFormater();

            frame.BorderBrush = Brushes.Silver;
            frame.Background = Brushes.White;
            frame.BorderThickness = new Thickness(1.0);
            frame.Content = calender;
            // The frame has a fixed size of 220 by 242, so the popup is that size plus the grid
            // margin.
            frame.Height = 242;
            frame.Width = 220;

            // The shadow is applied to the grid rather than the frame, so the margin set next
            // gives it room to draw.
            grid.BitmapEffect = (DropShadowBitmapEffect)this.Resources["DropDownOpenShadow"];
            // Six units of right and bottom margin leave transparent space around the frame where
            // the shadow shows; this needs AllowsTransparency below.
            grid.Margin = new Thickness(0, 0, 6, 6);
            grid.Children.Add(frame);

            popup.PopupAnimation = PopupAnimation.Slide;
            popup.AllowsTransparency = true;
            popup.Focusable = false;
            popup.Placement = PlacementMode.Bottom;
            popup.PlacementTarget = this;
            popup.VerticalOffset = 0;
            // With StaysOpen false, the popup closes itself on a click outside it. That raises
            // Closed and resets IsDropDownOpen through popup_Closed.
            popup.StaysOpen = false;
            popup.Closed += new EventHandler(popup_Closed);
            popup.Child = grid;
        }
        #endregion

        #region Calender 이벤트 영역

        /// <summary>
        /// Calenders the selection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        void calender_SelectionChanged(object sender, EventArgs e)
        {
            // The calendar's RangeDateTime is the start of the range and SelectedDateTime is the
            // end.
            DateTime? startDate = calender.RangeDateTime;
            DateTime? endDate = calender.SelectedDateTime;

            // Each assignment raises DateChanged when the value actually differs. That pushes both
            // properties back into the calendar and refreshes the text; the call below renders the
            // final pair once more.
            StartDate = startDate;
            EndDate = endDate;

            SetDisplayFormat();

            // Raised last, so handlers read the updated StartDate, EndDate and display text.
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new DateTimeRangePickerSelectionChangedArgs(StartDate, EndDate));
            }
        }

        #endregion

        /// <summary>
        /// Pops up closed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        void popup_Closed(object sender, EventArgs e)
        {
            // If the popup closes itself while the pointer is over the dropdown button, the
            // property is left true. Otherwise it is set to false, so that a later true is a real
            // change that reopens the popup; the changed callback runs only when the value
            // differs.
            if (!isDropDownButtonMouseOver) IsDropDownOpen = false;
        }
        // 드랍오픈버튼 마우스 OVER
        private void dropDownButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = true;
        }
        // 드랍오픈버튼 마우스 LEAVE
        private void dropDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = false;
        }

        /// <summary>
        /// 시간 변경
        /// </summary>
        private void SetCalenderDate()
        {
            // DateChanged can arrive while calender is still unassigned; in that case nothing is
            // pushed or displayed.
            if (calender == null) return;


            calender.RangeDateTime = StartDate;
            calender.SelectedDateTime = EndDate;

            SetDisplayFormat();
        }

        /// <summary>
        /// 드랍다운 열림 상태 변경
        /// </summary>
        private void SetDropDownChanged()
        {
            // The popup follows the property; the shortcuts and popup_Closed all act through this
            // setter.
            popup.IsOpen = IsDropDownOpen;

            if (IsDropDownOpen)
            {
                // Opening resets the calendar to its default panel each time.
                calender.SetPopupDefaultPanel();
            }

            // Focus goes to the calendar while the dropdown is open and back to contentText when
            // it closes.
            if (IsDropDownOpen)
            {
                calender.Focus();
            }
            else
            {
                contentText.Focus();
            }
        }

        /// <summary>
        /// Sets the format.
        /// </summary>
        private void SetDateTimeFormater()
        {
            calender.Format = DateFormat;

            // TimeFormatTypes.None: the display text carries dates only.
            calenderDateTimeFormater = new CalenderDateTimeFormater(DateFormat, TimeFormatTypes.None);
        }

        /// <summary>
        /// Sets the format.
        /// </summary>
        private void SetDisplayFormat()
        {
            // Text is shown only when both ends are set; a single null end clears it.
            if (StartDate != null && EndDate != null)
            {
                // Equals compares the full DateTime, so a single date shows only when both values
                // match including the time; the same day with different times goes to the range
                // branch.
                if (EndDate.Equals(StartDate))
                {
                    textblockSelectedDate.Text = calenderDateTimeFormater.GetFormatString(EndDate);
                }
                else
                {
                    // The resource format receives start, end and an inclusive day count from the
                    // date parts: 1 March to 5 March gives 4 + 1 = 5.
                    textblockSelectedDate.Text = string.Format(Properties.Resources.Text_RangeDateFormat, calenderDateTimeFormater.GetFormatString(StartDate), calenderDateTimeFormater.GetFormatString(EndDate), (EndDate.Value.Date - StartDate.Value.Date).Days + 1);
                }
            }
            else
            {
                textblockSelectedDate.Text = string.Empty;
            }
        }
        
    }
}
