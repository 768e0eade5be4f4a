/*
 * A WPF user control for editing a nullable DateTime. It combines a masked text box, a weekday
 * label, a "now" button and a calendar shown in a drop-down popup. The public Value and the
 * private InternalValue mirror each other. A change to InternalValue refreshes the weekday label
 * and the text, copies the value to Value and raises TextChanged. Typing, calendar picks and the
 * now button all write InternalValue. DateFormat and TimeFormat rebuild a
 * CalenderDateTimeFormater, which sets the text box mask and does all formatting, and
 * IsDropDownOpen opens and closes the popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Input;
using System.Windows.Threading;
using Fit.Windows.Presentation.Controls.Properties;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// 日期选择控件
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class DateTimeBox : UserControl
    {
        public DateTimeBox()
        {      
            InitializeComponent();

            // Alt+Down opens the drop-down only while the drop-down button is visible;
            // SetDateTimeFormater hides that button when DateFormat is None, so time-only boxes
            // never open the calendar.
            CommandBindings.Add(new CommandBinding(dropDownCommand, delegate(object sender, ExecutedRoutedEventArgs e)
            {
                if (dropDownButton.Visibility == Visibility.Visible)
                {
                    IsDropDownOpen = true;
                }
            }));
        
            // The calendar is not focusable, so keyboard focus stays in the text box while the
            // popup is open.
            calender = new Calender();
            calender.Focusable = false;
            // Escape pressed inside the calendar closes the popup through this binding; the text
            // box has its own Escape handling in textBox_PreviewKeyDown.
            calender.CommandBindings.Add(new CommandBinding(dropDownCloseCommand, delegate(object sender, ExecutedRoutedEventArgs e)
            {
                IsDropDownOpen = false;
            }));
            // This call must come after the calendar is created because it sets calender.Format,
            // and it creates the formatter that SetNewValue and SetDisplayFormat later use.
            SetDateTimeFormater();
            frame.BorderBrush = Brushes.Silver;
            frame.Background = Brushes.White;
            frame.BorderThickness = new Thickness(1);
            frame.Content = calender;
            frame.Height = 242;
            frame.Width = 220;
            textBox.ContextMenu = null;

            // The popup allows transparency, so the shadow can be drawn outside the frame; the
            // 6-pixel right and bottom margin leaves room for it inside the grid.
            grid.BitmapEffect = (DropShadowBitmapEffect)Resources["DropDownOpenShadow"];
            grid.Margin = new Thickness(0, 0, 6, 6);
            grid.Children.Add(frame);
           
            popup.PopupAnimation = PopupAnimation.Slide;
            popup.AllowsTransparency = true;
            popup.Focusable = false;
            popup.Placement = PlacementMode.Bottom;
            popup.PlacementTarget = this;
            popup.VerticalOffset = 0;
            // With StaysOpen false the popup closes itself on an outside click, and popup_Closed
            // then decides whether IsDropDownOpen follows.
            popup.StaysOpen = false;
            popup.Closed += new EventHandler(popup_Closed);
            popup.Child = grid;
        }

        #region 字段

        private readonly Calender calender;
        private readonly RoutedCommand dropDownCommand = new RoutedCommand("DropDownCommand", typeof(DateTimeBox), new InputGestureCollection{new KeyGesture(Key.Down, ModifierKeys.Alt)});
        private readonly RoutedCommand dropDownCloseCommand = new RoutedCommand("DropDownCloseCommand", typeof(NumericBox), new InputGestureCollection { new KeyGesture(Key.Escape, ModifierKeys.None) });
        private readonly Grid grid = new Grid();
        private readonly Frame frame = new Frame();
        private readonly Popup popup = new Popup();
        /// <summary>
        /// Replaced whenever the formats change; each value shown in the text box and each weekday
        /// name goes through the current instance.
        /// </summary>
        private CalenderDateTimeFormater calenderDateTimeFormater;
        /// <summary>
        /// Tracked by the drop-down button's MouseEnter and MouseLeave handlers and read only in
        /// popup_Closed.
        /// </summary>
        private bool isDropDownButtonMouseOver;

        #endregion

        #region 属性

        /// <summary>
        /// The working copy of the value. Its change callback updates the display and pushes the
        /// new value to Value; ValuePropertyChanged writes it back, and since the value is then
        /// unchanged, the two callbacks stop after one round.
        /// </summary>
        private static readonly DependencyProperty InternalValueProperty = DependencyProperty.Register("InternalValue", typeof(DateTime?), typeof(DateTimeBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(InternalValueChanged)));
        private DateTime? InternalValue
        {
            get => (DateTime?)GetValue(InternalValueProperty);
            set => SetValue(InternalValueProperty, value);
        }

        /// <summary>
        /// Setting Value from outside reaches the display only by being copied into InternalValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeBox), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ValuePropertyChanged)));
        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(DateTimeBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsDropDownOpenChanged)));
        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public static readonly DependencyProperty IsShowDayNameProperty = DependencyProperty.Register("IsShowDayName", typeof(bool), typeof(DateTimeBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsShowDayNameChanged)));
        public bool IsShowDayName
        {
            get => (bool)GetValue(IsShowDayNameProperty);
            set => SetValue(IsShowDayNameProperty, value);
        }

        public static readonly DependencyProperty IsShowNowButtonProperty = DependencyProperty.Register("IsShowNowButton", typeof(bool), typeof(DateTimeBox), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsShowNowButtonChanged)));
        public bool IsShowNowButton
        {
            get => (bool)GetValue(IsShowNowButtonProperty);
            set => SetValue(IsShowNowButtonProperty, value);
        }

        public static readonly DependencyProperty DateFormatProperty = DependencyProperty.Register("DateFormat", typeof(DateFormatTypes), typeof(DateTimeBox), new FrameworkPropertyMetadata(DateFormatTypes.Default, FormatChanged));
        public DateFormatTypes DateFormat
        {
            get => (DateFormatTypes)GetValue(DateFormatProperty);
            set => SetValue(DateFormatProperty, value);
        }

        public static readonly DependencyProperty TimeFormatProperty = DependencyProperty.Register("TimeFormat", typeof(TimeFormatTypes), typeof(DateTimeBox), new FrameworkPropertyMetadata(TimeFormatTypes.None, FormatChanged));
        public TimeFormatTypes TimeFormat
        {
            get => (TimeFormatTypes)GetValue(TimeFormatProperty);
            set => SetValue(TimeFormatProperty, value);
        }

        /// <summary>
        /// True when there is no value but the text is not the text box's FormatString, which
        /// covers text that is partly typed or cannot be parsed.
        /// </summary>
        public bool IsDateTimeError => !Value.HasValue && !textBox.Text.Equals(textBox.FormatString);

        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(DateTimeBox), new PropertyMetadata(null, BackgroundChanged));
        /// <summary>
        /// Hides the inherited Background; the brush is forwarded to the inner text box instead of
        /// painting the user control.
        /// </summary>
        public new Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        private static void BackgroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((DateTimeBox)d).textBox.Background = null;
            else
                ((DateTimeBox)d).textBox.Background = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(DateTimeBox), new PropertyMetadata(null, ForegroundChanged));
        public new Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        private static void ForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((DateTimeBox)d).textBox.Foreground = null;
            else
                ((DateTimeBox)d).textBox.Foreground = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(DateTimeBox), new PropertyMetadata(new Thickness(), BorderThicknessChanged));
        public new Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        private static void BorderThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).textBox.BorderThickness = (Thickness)e.NewValue;
        }

        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(DateTimeBox), new PropertyMetadata(null, BorderBrushChanged));
        public new Brush BorderBrush
        {
            get => (Brush)GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        private static void BorderBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                ((DateTimeBox)d).textBox.BorderBrush = null;
            else
                ((DateTimeBox)d).textBox.BorderBrush = (Brush)e.NewValue;
        }

        public static readonly DependencyProperty FocusableProperty = DependencyProperty.Register("Focusable", typeof(bool), typeof(DateTimeBox), new PropertyMetadata(true, FocusablePropertyChanged));
        /// <summary>
        /// Forwarded to the inner text box, which is what actually takes focus.
        /// </summary>
        public new bool Focusable
        {
            get => (bool)GetValue(FocusableProperty);
            set => SetValue(FocusableProperty, value);
        }

        private static void FocusablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).textBox.Focusable = (bool)e.NewValue;
        }

        #endregion

        #region 事件

        /// <summary>
        /// Raised from InternalValueChanged, so it fires once per actual value change, not once per
        /// keystroke.
        /// </summary>
        public event EventHandler TextChanged;

        private static void IsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).SetDropDownChanged();
        }

        private static void IsShowDayNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The weekday shows only when the option is on, a date part exists and a weekday name
            // has been computed; otherwise it is hidden, not collapsed, so the layout keeps its
            // space.
            if ((bool)e.NewValue && !((DateTimeBox)d).DateFormat.Equals(DateFormatTypes.None)
                && ((DateTimeBox)d).textBlockWeek.Text.Equals(string.Empty) == false)
            {
                ((DateTimeBox)d).textBlockWeek.Visibility = Visibility.Visible;
            }
            else
            {
                ((DateTimeBox)d).textBlockWeek.Visibility = Visibility.Hidden;
            }
        }

        private static void IsShowNowButtonChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ((DateTimeBox)d).buttonNow.Visibility = Visibility.Visible;
            }
            else
            {
                ((DateTimeBox)d).buttonNow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The display is updated before Value is set, so Value observers and TextChanged handlers
        /// see text that already matches the new value.
        /// </summary>
        private static void InternalValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).SetNewValue();
            ((DateTimeBox)d).Value = (DateTime?)e.NewValue;

            if (((DateTimeBox)d).TextChanged != null)
                ((DateTimeBox)d).TextChanged(d, new EventArgs());
        }

        private static void ValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).InternalValue = (DateTime?)e.NewValue;
        }

        private static void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DateTimeBox)d).SetDateTimeFormater();
            ((DateTimeBox)d).SetDisplayFormat();
        }

        /// <summary>
        /// A null value clears the weekday label. A value sets the label text and DataContext from
        /// the formatter, shows the label only if IsShowDayName is set, and then rewrites the text
        /// box.
        /// </summary>
        private void SetNewValue()
        {
            if (InternalValue is null)
            {
                textBlockWeek.Text = string.Empty;
                textBlockWeek.DataContext = null;
                textBlockWeek.Visibility = Visibility.Hidden;
            }
            else
            {
                var newInternalValue = InternalValue.Value;
                textBlockWeek.DataContext = newInternalValue;
                textBlockWeek.Text = calenderDateTimeFormater.GetDayName(newInternalValue);
                if (IsShowDayName)
                {
                    textBlockWeek.Visibility = Visibility.Visible;
                }
                else
                {
                    textBlockWeek.Visibility = Visibility.Hidden;
                }
            }

            SetDisplayFormat();
        }

        /// <summary>
        /// The current value is saved first and assigned again at the end. If reapplying the mask
        /// changes the text and textBox_TextChanged alters InternalValue, the earlier value comes
        /// back.
        /// </summary>
        private void SetDateTimeFormater()
        {
            var dt = InternalValue;

            if (TimeFormat.Equals(TimeFormatTypes.None))
            {
                buttonNow.ToolTip = Properties.Resources.Text_Today;
            }
            else
            {
                buttonNow.ToolTip = Properties.Resources.Text_Now;
            }
            calender.Format = DateFormat;

            calenderDateTimeFormater = new CalenderDateTimeFormater(DateFormat, TimeFormat);

            textBox.Mask = calenderDateTimeFormater.DateMask;
            textBox.ReplaceDateStrings = calenderDateTimeFormater.ReplaceDateStrings;
            textBox.ReplaceDatePosition = calenderDateTimeFormater.ReplaceDatePosition;
            textBox.ReplaceDateLength = calenderDateTimeFormater.ReplaceDateLength;
            textBox.ReplaceTimeStrings = calenderDateTimeFormater.ReplaceTimeStrings;
            textBox.ReplaceTimePosition = calenderDateTimeFormater.ReplaceTimePosition;
            textBox.ReplaceTimeLength = calenderDateTimeFormater.ReplaceTimeLength;
            textBox.UpdateMask();

            // A DateFormat of None hides both the weekday label and the drop-down button.
            if (DateFormat.Equals(DateFormatTypes.None))
            {
                textBlockWeek.Visibility = Visibility.Hidden;
                dropDownButton.Visibility = Visibility.Hidden;
            }
            else
            {
                if (IsShowDayName)
                {
                    textBlockWeek.Visibility = Visibility.Visible;
                }
                dropDownButton.Visibility = Visibility.Visible;
            }

            InternalValue = dt;
        }

        /// <summary>
        /// When the pointer is over the drop-down button, a close caused by an outside click leaves
        /// IsDropDownOpen as it is; otherwise the property is set false to match the closed popup.
        /// </summary>
        private void popup_Closed(object sender, EventArgs e)
        {
            if (!isDropDownButtonMouseOver)
            {
                IsDropDownOpen = false;
            }
        }

        private void SetDropDownChanged()
        {
            if (IsDropDownOpen)
            {
                // The handler is detached while the calendar is synced to the current value, so
                // the sync is not taken as a user pick that would write the value back and close
                // the popup.
                calender.SelectionChanged -= calender_SelectionChanged;
                // Clearing first makes the next assignment a change even when InternalValue equals
                // the calendar's previous selection.
                calender.SelectedDateTime = null;
                calender.SelectedDateTime = InternalValue;
                calender.SelectionChanged += calender_SelectionChanged;
            }

            popup.IsOpen = IsDropDownOpen;

            // Focus returns to the text box on every open and close, because the calendar and
            // popup cannot take focus.
            textBox.Focus();
        }

        private void calender_SelectionChanged(object sender, EventArgs e)
        {
            if (calender.SelectedDateTime != null)
            {
                // Only the date comes from the calendar; the time of day is kept from the previous
                // value. For example, a previous 14:30:05.250 followed by a picked day gives that
                // day at 14:30:05, with milliseconds dropped; with no previous value the result is
                // midnight.
                int hour = 0, minute = 0, second = 0;
                if (InternalValue != null)
                {
                    hour = InternalValue.Value.Hour;
                    minute = InternalValue.Value.Minute;
                    second = InternalValue.Value.Second;
                }
                DateTime dt = calender.SelectedDateTime.Value;
                InternalValue = new DateTime(dt.Year, dt.Month, dt.Day, hour, minute, second);
                IsDropDownOpen = false;
            }
        }

        /// <summary>
        /// The caret and selection are saved because setting InternalValue rewrites the text
        /// through SetDisplayFormat. That rewrite re-enters this handler, and the nested pass stops
        /// once the formatted text parses to the same value.
        /// </summary>
        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            int intSelectionStart = textBox.SelectionStart;
            int intSelectionLength = textBox.SelectionLength;

            try
            {
                string strTemp = textBox.Text;
                // A placeholder right after a separator becomes a zero so that partly typed text
                // can still parse, for example "10:_5" becomes "10:05". Underscores in other
                // places are left alone.
                strTemp = strTemp.Replace("/_", "/0");
                strTemp = strTemp.Replace(":_", ":0");
                strTemp = strTemp.Replace(",_", ",0");
                // Parsing uses the current culture. If the text neither parses nor equals the
                // empty template, InternalValue keeps its last good value.
                if (DateTime.TryParse(strTemp, out var newInternalValue))
                {
                    InternalValue = newInternalValue;
                }
                else if (textBox.Text.Equals(textBox.FormatString))
                {
                    InternalValue = null;
                }
            }
            catch
            {
                InternalValue = null;
            }

            textBox.SelectionStart = intSelectionStart;
            textBox.SelectionLength = intSelectionLength;

            // Marks the routed TextChanged event handled so it does not bubble past this control;
            // consumers get the control's own TextChanged instead.
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the text box reformats partial or odd input back to the last valid value and
        /// closes any open drop-down.
        /// </summary>
        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            SetDisplayFormat();

            if (IsDropDownOpen)
            {
                IsDropDownOpen = false;
            }
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            SetDisplayFormat();
        }

        /// <summary>
        /// A null value gives empty text, which the masked text box then shows in its own way.
        /// </summary>
        private void SetDisplayFormat()
        {
            if (InternalValue != null)
            {
                textBox.Text = calenderDateTimeFormater.GetFormatString(InternalValue.Value);
            }
            else
            {
                textBox.Text = string.Empty;
            }
        }

        private void textBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes an open drop-down and is consumed; when the drop-down is closed,
            // Escape passes through unchanged.
            if (e.Key.Equals(Key.Escape) && IsDropDownOpen)
            {
                IsDropDownOpen = false;
                e.Handled = true;
            }
        }

        private void buttonNow_Click(object sender, RoutedEventArgs e)
        {
            // Uses the full current time, not just today's date; how much of it shows depends on
            // TimeFormat through the formatter.
            InternalValue = DateTime.Now;
            textBox.Focus();

            e.Handled = true;
        }

        private void textBlockWeek_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the weekday label moves focus to the text box, and marking it handled
            // stops the label from taking the click itself.
            textBox.Focus();
            e.Handled = true;
        }

        private void dropDownButton_MouseEnter(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = true;
        }

        private void dropDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            isDropDownButtonMouseOver = false;
        }

        #endregion

        #region ClearValue

        /// <summary>
        /// Setting Value to null already clears the label through SetNewValue when a value was
        /// present; the explicit resets also clear leftover text when the value was already null.
        /// </summary>
        public void ClearValue()
        {
            Value = null;
            textBox.Text = string.Empty;
            textBlockWeek.Text = string.Empty;
            textBlockWeek.DataContext = null;
            textBlockWeek.Visibility = Visibility.Hidden;
        }

        #endregion

        #region GetString

        public string GetString()
        {
            // Formats the public Value with the current formatter, so the result follows the
            // current DateFormat and TimeFormat.
            return calenderDateTimeFormater.GetFormatString(Value);
        }

        #endregion

        #region Focus

        /// <summary>
        /// Hides UIElement.Focus and returns nothing; a call through a base-type reference still
        /// runs the base method, not this redirect.
        /// </summary>
        public new void Focus()
        {
            textBox.Focus();
        }

        #endregion

        private void path_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Although attached to the path, the handler reads the drop-down button's IsEnabled to
            // choose the arrow brush.
            if (dropDownButton.IsEnabled)
                path.Fill = Resources["togglebuttonArrowBrush"] as Brush;
            else
                path.Fill = Resources["togglebuttonArrowDisaledBrush"] as Brush;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.DateFormat == DateFormatTypes.Default)
            {
                // Only a specific English culture switches the format. For "en-US" the parent is
                // "en", so USEnglish is used; the neutral "en" has the invariant culture as its
                // parent, whose name is empty, so it keeps Default.
                if (System.Threading.Thread.CurrentThread.CurrentUICulture.Parent.Name == "en")
                {
                    // Assigning DateFormat runs FormatChanged, which rebuilds the formatter and
                    // mask and redraws the text.
                    this.DateFormat = DateFormatTypes.USEnglish;
                }
            }
        } 
    }
}
