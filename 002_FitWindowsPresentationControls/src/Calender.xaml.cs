/*
 * A WPF date picker control with two views: a day grid for one month (a MonthCalender in
 * panelCalender) and a month grid for one year (a MonthList in panelMonth). currentDateTime holds
 * the month or year on screen, and calenderDispMode chooses which view is built. The previous and
 * next buttons shift currentDateTime, slide a second view into the active panel, and rebuild that
 * panel when the slide ends. Clicking the header zooms out to the month grid, and picking a month
 * zooms back in; the display mode changes only when a zoom animation completes. The dependency
 * properties feed every new child view, and SelectionChanged is raised once a selection has been
 * applied.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// Calender.xaml の相互作用ロジック
    /// </summary>
    public partial class Calender : UserControl
    {
        /// <summary>
        /// Change callback moves the view to the new date, or to today when the value becomes null,
        /// and raises SelectionChanged through SetSelectedDateTime.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty
            = DependencyProperty.Register("SelectedDateTime"
                , typeof(DateTime?)
                , typeof(Calender)
                , new PropertyMetadata(null, SelectedDateTimeChanged));

        public DateTime? SelectedDateTime
        {
            get { return (DateTime?)GetValue(SelectedDateTimeProperty); }
            set { SetValue(SelectedDateTimeProperty, value); }
        }

        /// <summary>
        /// Passed to each MonthCalender built here; the change callback also forwards it to the day
        /// view already on screen.
        /// </summary>
        public static readonly DependencyProperty RangeDateTimeProperty
            = DependencyProperty.Register("RangeDateTime"
                , typeof(DateTime?)
                , typeof(Calender)
                , new PropertyMetadata(null, RangeDateTimeChanged));

        public DateTime? RangeDateTime
        {
            get { return (DateTime?)GetValue(RangeDateTimeProperty); }
            set { SetValue(RangeDateTimeProperty, value); }
        }

        /// <summary>
        /// The default is Default; each change rebuilds the formatter, the today label and the
        /// current view through FormatChanged.
        /// </summary>
        public static readonly DependencyProperty FormatProperty
            = DependencyProperty.Register("Format"
                , typeof(DateFormatTypes)
                , typeof(Calender)
                , new PropertyMetadata(DateFormatTypes.Default, FormatChanged));

        public DateFormatTypes Format
        {
            get { return (DateFormatTypes)GetValue(FormatProperty); }
            // Default is swapped for USEnglish when the UI culture's parent is "en". For en-US the
            // parent is "en", so USEnglish is stored, while a bare "en" culture has the invariant
            // culture as parent and keeps Default. WPF bindings and XAML call SetValue directly
            // and skip this setter, which is why UserControl_Loaded repeats the check.
            set {
                if (value == DateFormatTypes.Default &&
                    Thread.CurrentThread.CurrentUICulture.Parent.Name == "en")
                {
                    SetValue(FormatProperty, DateFormatTypes.USEnglish);
                }
                else 
                {
                    SetValue(FormatProperty, value);
                }
            }
        }

        /// <summary>
        /// Passed into every MonthCalender; a change rebuilds the day view through
        /// SetSelectionMode.
        /// </summary>
        public static readonly DependencyProperty RangeSelectionCalenderModeProperty
            = DependencyProperty.Register("RangeSelectionCalenderMode"
                                        , typeof(RangeSelectionCalenderMode)
                                        , typeof(Calender)
                                        , new PropertyMetadata(RangeSelectionCalenderMode.None, RangeSelectionCalenderModeChanged));

        public RangeSelectionCalenderMode RangeSelectionCalenderMode
        {

            get { return (RangeSelectionCalenderMode)GetValue(RangeSelectionCalenderModeProperty); }
            set { SetValue(RangeSelectionCalenderModeProperty, value); }

        }

        /// <summary>
        /// Before the first day view exists there is nothing to update; the stored value is still
        /// read when SetMonthCalender builds the next MonthCalender.
        /// </summary>
        private static void RangeDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (((Calender)d).monthCalender == null) return;
            if (e.NewValue == null)
            {
                ((Calender)d).monthCalender.RangeDateTime = null;
            }
            else
            {
                ((Calender)d).monthCalender.RangeDateTime = (DateTime)e.NewValue;
            }
        }
        /// <summary>
        /// Rebuilds the formatter, which in turn refreshes the today label and the current view.
        /// </summary>
        private static void FormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Calender)d).SetFormater();
        }
        private static void RangeSelectionCalenderModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Calender)d).SetSelectionMode();
        }
        /// <summary>
        /// Setting the same value again raises no change callback, so the same-date paths in
        /// monthCalender_SelectionDayChanged and textblockToday_MouseDown do this work themselves.
        /// </summary>
        private static void SelectedDateTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
            {
                ((Calender)d).SetSelectedDateTime(DateTime.Today);
            }
            else
            {
                ((Calender)d).SetSelectedDateTime((DateTime)e.NewValue);
            }
        }



        /// <summary>
        /// Size of one view cell, used by the zoom methods as the step per month-grid column (210)
        /// and per row (180).
        /// </summary>
        private const double width = 210;
        private const double height = 180;

        /// <summary>
        /// The month (day view) or year (month view) being shown; it is separate from
        /// SelectedDateTime and is changed by navigation.
        /// </summary>
        private DateTime currentDateTime = DateTime.Today;
        /// <summary>
        /// Shared by both slide directions: SlideBefore and SlideNext set From and To before each
        /// run, and its Completed handler rebuilds the active view.
        /// </summary>
        private readonly ThicknessAnimation slideAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        /// <summary>
        /// The fade pair animates panelMonth's opacity; From and To are set just before use in the
        /// zoom methods.
        /// </summary>
        private readonly DoubleAnimation faideoutAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly DoubleAnimation faideinAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        /// <summary>
        /// Only the zoom-in and zoom-out animations of panelCalender have Completed handlers, so
        /// they alone decide when calenderDispMode changes.
        /// </summary>
        private readonly ThicknessAnimation zoominCalenderAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly ThicknessAnimation zoomoutCalenderAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly DoubleAnimation scaleCalenderWidthAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly DoubleAnimation scaleCalenderHeightAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly ThicknessAnimation zoominMonthAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly ThicknessAnimation zoomoutMonthAnimation = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(300)));
        /// <summary>
        /// Scale animations for the month grid: 4 wide by 3 high is the size at which one of its
        /// cells fills the control.
        /// </summary>
        private readonly DoubleAnimation scaleMonthWidthAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        private readonly DoubleAnimation scaleMonthHeightAnimation = new DoubleAnimation(0, 0, new Duration(TimeSpan.FromMilliseconds(300)));
        /// <summary>
        /// Triangles drawn in code and placed in the navigation buttons as their content.
        /// </summary>
        private readonly Polygon arrowBefore = new Polygon();
        private readonly Polygon arrowNext = new Polygon();


        private CalenderDateTimeFormater calenderDateTimeFormater;
        /// <summary>
        /// The day view on screen, kept so its selection and range can be read back; it stays null
        /// until the first day view is built.
        /// </summary>
        private MonthCalender monthCalender;
        private MonthList monthList;
        /// <summary>
        /// Left at the enum's default until a zoom animation completes; SetMainPanel and all
        /// navigation branch on it.
        /// </summary>
        private CalenderDispMode calenderDispMode;

        /// <summary>
        /// InitializeComponent must run first because the named buttons and text blocks are used
        /// right after it. Completed handlers are attached once here because the animation objects
        /// are reused for the life of the control.
        /// </summary>
        public Calender()
        {
            InitializeComponent();
            slideAnimation.Completed += slideCalenderAnimation_Completed;
            zoomoutCalenderAnimation.Completed += zoomoutCalenderAnimation_Completed;
            zoominCalenderAnimation.Completed += zoominCalenderAnimation_Completed;
            // Closed 4×8 triangles: arrowBefore points left (tip at x 0) and arrowNext points
            // right (tip at x 4).
            arrowBefore.Points.Add(new Point(4, 0));
            arrowBefore.Points.Add(new Point(4, 8));
            arrowBefore.Points.Add(new Point(0, 4));
            arrowBefore.Points.Add(new Point(4, 0));
            arrowBefore.Fill = Brushes.Black;
            arrowNext.Points.Add(new Point(0, 0));
            arrowNext.Points.Add(new Point(0, 8));
            arrowNext.Points.Add(new Point(4, 4));
            arrowNext.Points.Add(new Point(0, 0));
            arrowNext.Fill = Brushes.Black;
            buttonBefor.Content = arrowBefore;
            buttonNext.Content = arrowNext;
            // Builds the formatter and the first view.
            SetFormater();
        }



        /// <summary>
        /// The zoom to the month grid has finished, so the mode becomes Month and the month grid is
        /// rebuilt without the shrunken day view.
        /// </summary>
        private void zoomoutCalenderAnimation_Completed(object sender, EventArgs e)
        {
            calenderDispMode = CalenderDispMode.Month;
            SetMainPanel();
        }
        private void zoominCalenderAnimation_Completed(object sender, EventArgs e)
        {
            calenderDispMode = CalenderDispMode.Calender;
            SetMainPanel();
        }
        /// <summary>
        /// A slide leaves two children in the panel and a shifted margin; rebuilding puts back a
        /// single view for the new currentDateTime at margin zero.
        /// </summary>
        private void slideCalenderAnimation_Completed(object sender, EventArgs e)
        {
            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                SetMonthList();

            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                SetMonthCalender();
            }
        }



        /// <summary>
        /// The formatter is created before any view, since SetMonthCalender and SetMonthList both
        /// hand it to their children and use it for the header.
        /// </summary>
        private void SetFormater()
        {
            calenderDateTimeFormater = new CalenderDateTimeFormater(Format, TimeFormatTypes.None);
            textblockToday.Text = string.Format("{0} : {1}", Properties.Resources.Text_Today, calenderDateTimeFormater.GetDateFormatString(DateTime.Today));
            SetMainPanel();
        }

        /// <summary>
        /// Rebuilds the view for the current mode and empties the other panel; if the mode is
        /// neither Month nor Calender, nothing is changed.
        /// </summary>
        private void SetMainPanel()
        {
            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                SetMonthList();
                panelCalender.Children.Clear();
            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                SetMonthCalender();
                panelMonth.Children.Clear();
            }
        }

        /// <summary>
        /// A new MonthCalender is built on every call, so selection, mode and range changes only
        /// take effect through a rebuild. The zero-length margin animation replaces any slide or
        /// zoom animation still holding the panel's margin, so the panel goes back to zero offset.
        /// </summary>
        private void SetMonthCalender()
        {
            monthCalender = new MonthCalender(currentDateTime, SelectedDateTime, calenderDateTimeFormater,RangeSelectionCalenderMode,RangeDateTime);
            monthCalender.SelectionDayChanged += monthCalender_SelectionDayChanged;
            panelMonth.Children.Clear();
            panelCalender.Children.Clear();
            panelCalender.Children.Add(monthCalender);
            panelCalender.BeginAnimation(StackPanel.MarginProperty, new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(0))));
            textblockYearMonth.Text = calenderDateTimeFormater.GetYearMonth(currentDateTime);
        }
        /// <summary>
        /// Month-grid twin of SetMonthCalender: rebuilds the grid, listens for a month pick and
        /// resets panelMonth's margin the same way; the header shows only the year.
        /// </summary>
        private void SetMonthList()
        {
            monthList = new MonthList(currentDateTime, SelectedDateTime, calenderDateTimeFormater);
            monthList.SelectionMonthChanged += monthList_SelectionMonthChanged;
            panelCalender.Children.Clear();
            panelMonth.Children.Clear();
            panelMonth.Children.Add(monthList);
            panelMonth.BeginAnimation(StackPanel.MarginProperty, new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 0, 0, 0), new Duration(TimeSpan.FromMilliseconds(0))));
            textblockYearMonth.Text = calenderDateTimeFormater.GetYear(currentDateTime);
        }



        /// <summary>
        /// The child's range and date are read first, because setting RangeDateTime pushes the
        /// range back into the same child. A new date goes through SelectedDateTime and its
        /// callback; the same date would raise no callback, so the view is rebuilt and
        /// SelectionChanged raised here.
        /// </summary>
        private void monthCalender_SelectionDayChanged(object sender, EventArgs e)
        {
            var tmpRangeDateTime = monthCalender.RangeDateTime;
            var tmpSelectedDate = monthCalender.SelectedDate;
            if (RangeSelectionCalenderMode.Equals(Presentation.Controls.RangeSelectionCalenderMode.MultiSelectCalender))
            {
                RangeDateTime = tmpRangeDateTime;
            }
            if (tmpSelectedDate.Equals(SelectedDateTime))
            {
                SetSelectionMode();
                if (SelectionChanged != null)
                    SelectionChanged(this, new EventArgs());
            }
            else
            {
                SelectedDateTime = tmpSelectedDate;
            }
        }
        /// <summary>
        /// The picked month becomes the shown month, and the control zooms back into the day view.
        /// </summary>
        private void monthList_SelectionMonthChanged(object sender, EventArgs e)
        {
            currentDateTime = monthList.SelectedDate;
            ChangeMonthToCalender();
        }



        /// <summary>
        /// Moves one year in the month grid or one month in the day view. AddYears and AddMonths
        /// throw past year 9999 or before year 1, for example December 9999 plus one month; the
        /// catch then keeps currentDateTime and no slide starts.
        /// </summary>
        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            bool changeFlag = true;
            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                try
                {
                    currentDateTime = currentDateTime.AddYears(1);
                }
                catch
                {
                    changeFlag = false;
                }
            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                try
                {
                    currentDateTime = currentDateTime.AddMonths(1);
                }
                catch
                {
                    changeFlag = false;
                }
            }

            // currentDateTime has already moved, so the slide builds its incoming view for the new
            // month or year.
            if (changeFlag)
            {
                SlideNext();
            }
        }
        /// <summary>
        /// Mirror of buttonNext_Click, stepping backward, with the same handling of dates out of
        /// range.
        /// </summary>
        private void buttonBefor_Click(object sender, RoutedEventArgs e)
        {
            bool changeFlag = true;
            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                try
                {
                    currentDateTime = currentDateTime.AddYears(-1);
                }
                catch
                {
                    changeFlag = false;
                }
            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                try
                {
                    currentDateTime = currentDateTime.AddMonths(-1);
                }
                catch
                {
                    changeFlag = false;
                }
            }
            if (changeFlag)
            {
                SlideBefore();
            }
        }

        /// <summary>
        /// The new view goes in at index 0, before the old one, and the margin runs from left
        /// -ActualWidth to right -ActualWidth. With a width of 210 the panel starts at
        /// Thickness(-210,0,0,0), with the new view out of sight, and ends at
        /// Thickness(0,0,-210,0), after which slideCalenderAnimation_Completed rebuilds it.
        /// </summary>
        private void SlideBefore()
        {
            slideAnimation.From = new Thickness(-ActualWidth, 0, 0, 0);
            slideAnimation.To = new Thickness(0, 0, -ActualWidth, 0);

            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                panelMonth.Children.Insert(0, new MonthList(currentDateTime, SelectedDateTime, calenderDateTimeFormater));
                panelMonth.BeginAnimation(StackPanel.MarginProperty, slideAnimation);
            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                panelCalender.Children.Insert(0, new MonthCalender(currentDateTime, SelectedDateTime, calenderDateTimeFormater,RangeSelectionCalenderMode,RangeDateTime));
                panelCalender.BeginAnimation(StackPanel.MarginProperty, slideAnimation);
            }
        }

        /// <summary>
        /// The new view is appended after the old one, and the left margin runs from 0 to
        /// -ActualWidth to bring it into sight; the rebuild after completion restores margin zero.
        /// </summary>
        private void SlideNext()
        {
            slideAnimation.From = new Thickness(0, 0, 0, 0);
            slideAnimation.To = new Thickness(-ActualWidth, 0, 0, 0);
            if (calenderDispMode.Equals(CalenderDispMode.Month))
            {
                panelMonth.Children.Add(new MonthList(currentDateTime, SelectedDateTime, calenderDateTimeFormater));
                panelMonth.BeginAnimation(StackPanel.MarginProperty, slideAnimation);
            }
            else if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                panelCalender.Children.Add(new MonthCalender(currentDateTime, SelectedDateTime, calenderDateTimeFormater, RangeSelectionCalenderMode, RangeDateTime));
                panelCalender.BeginAnimation(StackPanel.MarginProperty, slideAnimation);
            }
        }

        /// <summary>
        /// Builds the day view at once, then grows it from 0.25×0.30 to full size while its margin
        /// moves from the picked month's cell to zero. The grid has four months per row: rows start
        /// at months 1, 5 and 9, and the column is (Month-1) mod 4, written as Month%4 with 0 as
        /// column 3. For July, row 1 gives a top of 60 and column 2 gives a left of 52.5×2 = 105,
        /// where 52.5 is width×0.25.
        /// </summary>
        private void ChangeMonthToCalender()
        {
            SetMonthCalender();
            scaleCalenderWidthAnimation.From = 0.25;
            scaleCalenderWidthAnimation.To = 1;
            scaleCalenderHeightAnimation.From = 0.30;
            scaleCalenderHeightAnimation.To = 1;
            var scaleCalender = new ScaleTransform();
            scaleCalender.BeginAnimation(ScaleTransform.ScaleXProperty, scaleCalenderWidthAnimation);
            scaleCalender.BeginAnimation(ScaleTransform.ScaleYProperty, scaleCalenderHeightAnimation);

            double toMarginCalenderT;
            if (currentDateTime.Month < 5)
                toMarginCalenderT = 60d * 0;
            else if (currentDateTime.Month < 9)
                toMarginCalenderT = 60d * 1;
            else
                toMarginCalenderT = 60d * 2;
            double toMarginCalenderL;
            if (currentDateTime.Month % 4 == 0)
            {
                toMarginCalenderL = 157.5;
            }
            else
            {
                toMarginCalenderL = 52.5 * ((currentDateTime.Month % 4) - 1);
            }
            zoominCalenderAnimation.From = new Thickness(toMarginCalenderL, toMarginCalenderT, 0, 0);
            zoominCalenderAnimation.To = new Thickness(0, 0, 0, 0);

            faideoutAnimation.To = 0;
            faideoutAnimation.From = 1;
            scaleMonthWidthAnimation.From = 1;
            scaleMonthWidthAnimation.To = 4;
            scaleMonthHeightAnimation.From = 1;
            scaleMonthHeightAnimation.To = 3;
            var scaleMonth = new ScaleTransform();
            scaleMonth.BeginAnimation(ScaleTransform.ScaleXProperty, scaleMonthWidthAnimation);
            scaleMonth.BeginAnimation(ScaleTransform.ScaleYProperty, scaleMonthHeightAnimation);

            // The month grid does the reverse: it scales up by 4×3 and moves its margin so the
            // picked cell covers the control. For July that is top -180 (one row of height) and
            // left -210×2 = -420; months 4, 8 and 12 use -630, which is three columns.
            double tomarginMonthT;
            if (currentDateTime.Month < 5)
                tomarginMonthT = -height*0;
            else if (currentDateTime.Month < 9)
                tomarginMonthT = -height * 1;
            else
                tomarginMonthT = -height * 2;
            double tomarginMonthL;
            if (currentDateTime.Month % 4 == 0)
            {
                tomarginMonthL = -630;
            }
            else
            {
                tomarginMonthL = width * ((currentDateTime.Month % 4) - 1) * -1;
            }
            zoominMonthAnimation.From = new Thickness(0, 0, 0, 0);
            zoominMonthAnimation.To = new Thickness(tomarginMonthL, tomarginMonthT, 0, 0);

            // The transforms are set on the panels here, after their ScaleTransforms already have
            // running animations; completion of the calendar margin animation switches the mode to
            // Calender.
            panelCalender.LayoutTransform = scaleCalender;
            panelCalender.BeginAnimation(StackPanel.MarginProperty, zoominCalenderAnimation);

            panelMonth.LayoutTransform = scaleMonth;
            panelMonth.BeginAnimation(StackPanel.OpacityProperty, faideoutAnimation);
            panelMonth.BeginAnimation(StackPanel.MarginProperty, zoominMonthAnimation);
        }
        /// <summary>
        /// Reverse of ChangeMonthToCalender, using the same cell offsets: the day view shrinks into
        /// its month's cell while the month grid fades in and scales from 4×3 down to its normal
        /// size. The month grid is built first, and the mode becomes Month only when
        /// zoomoutCalenderAnimation completes.
        /// </summary>
        private void ChangeCalenderToMonth()
        {
            SetMonthList();
            scaleCalenderWidthAnimation.From = 1;
            scaleCalenderWidthAnimation.To = 0.25;
            scaleCalenderHeightAnimation.From = 1;
            scaleCalenderHeightAnimation.To = 0.30;
            var scaleCalender = new ScaleTransform();
            scaleCalender.BeginAnimation(ScaleTransform.ScaleXProperty, scaleCalenderWidthAnimation);
            scaleCalender.BeginAnimation(ScaleTransform.ScaleYProperty, scaleCalenderHeightAnimation);

            double toMarginCalenderT;
            if (currentDateTime.Month < 5)
                toMarginCalenderT = 60d * 0;
            else if (currentDateTime.Month < 9)
                toMarginCalenderT = 60d * 1;
            else
                toMarginCalenderT = 60d * 2;
            double toMarginCalenderL;
            if (currentDateTime.Month % 4 == 0)
            {
                toMarginCalenderL = 157.5;
            }
            else
            {
                toMarginCalenderL = 52.5 * ((currentDateTime.Month % 4) - 1);
            }
            zoomoutCalenderAnimation.From = new Thickness(0, 0, 0, 0);
            zoomoutCalenderAnimation.To = new Thickness(toMarginCalenderL, toMarginCalenderT, 0, 0);

            faideinAnimation.To = 1;
            faideinAnimation.From = 0;
            scaleMonthWidthAnimation.From = 4;
            scaleMonthWidthAnimation.To = 1;
            scaleMonthHeightAnimation.From = 3;
            scaleMonthHeightAnimation.To = 1;
            var scaleMonth = new ScaleTransform();
            scaleMonth.BeginAnimation(ScaleTransform.ScaleXProperty, scaleMonthWidthAnimation);
            scaleMonth.BeginAnimation(ScaleTransform.ScaleYProperty, scaleMonthHeightAnimation);

            double tomarginMonthT;
            if (currentDateTime.Month < 5)
                tomarginMonthT = -height * 0;
            else if (currentDateTime.Month < 9)
                tomarginMonthT = -height * 1;
            else
                tomarginMonthT = -height * 2;
            double tomarginMonthL;
            if (currentDateTime.Month % 4 == 0)
            {
                tomarginMonthL = -630;
            }
            else
            {
                tomarginMonthL = width * ((currentDateTime.Month % 4) - 1) * -1;
            }
            zoomoutMonthAnimation.From = new Thickness(tomarginMonthL, tomarginMonthT, 0, 0);
            zoomoutMonthAnimation.To = new Thickness(0, 0, 0, 0);

            panelCalender.LayoutTransform = scaleCalender;
            panelCalender.BeginAnimation(StackPanel.MarginProperty, zoomoutCalenderAnimation);

            panelMonth.LayoutTransform = scaleMonth;
            panelMonth.BeginAnimation(StackPanel.OpacityProperty, faideinAnimation);
            panelMonth.BeginAnimation(StackPanel.MarginProperty, zoomoutMonthAnimation);
        }



        /// <summary>
        /// The today text always highlights on hover; other text blocks wired here, such as the
        /// header, highlight only in the day view, the only mode in which a header click does
        /// anything.
        /// </summary>
        private void textblock_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock)
            {
                if (sender.Equals(textblockToday))
                {
                    ((TextBlock)sender).Foreground = Brushes.SteelBlue;
                }
                else if (calenderDispMode.Equals(CalenderDispMode.Calender))
                {
                    ((TextBlock)sender).Foreground = Brushes.SteelBlue;
                }
                else
                {
                    ((TextBlock)sender).Foreground = Brushes.Black;
                }
                e.Handled = true;
            }
        }
        private void textblock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is TextBlock)
            {
                ((TextBlock)sender).Foreground = Brushes.Black;
                e.Handled = true;
            }
        }
        /// <summary>
        /// Only a left press in the day view zooms out to the month grid; in the month grid the
        /// click is left unhandled.
        /// </summary>
        private void textblockYearMonth_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed) //左ボタンかつ
                && calenderDispMode.Equals(CalenderDispMode.Calender)//日付を表示中なら
                )
            {
                ChangeCalenderToMonth();
                e.Handled = true;
            }
        }
        /// <summary>
        /// In multi-select mode the range is reset to today first, and then the view moves to
        /// today's date.
        /// </summary>
        private void textblockToday_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))//左ボタンなら
            {
                if (RangeSelectionCalenderMode.Equals(RangeSelectionCalenderMode.MultiSelectCalender))
                {
                    RangeDateTime = DateTime.Today;
                }
                // When today is already selected, setting the property again would raise no
                // callback, so the move and SelectionChanged are called directly.
                if (!SelectedDateTime.HasValue
                    || SelectedDateTime != DateTime.Today)
                {
                    SelectedDateTime = DateTime.Today;
                }
                else
                {
                    SetSelectedDateTime(DateTime.Today);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns only when the control is not in day view and no MonthCalender has been built
        /// yet; in any other case the day view is rebuilt from the current properties.
        /// </summary>
        private void SetSelectionMode()
        {
            if (!calenderDispMode.Equals(CalenderDispMode.Calender) && monthCalender == null)
            {
                return;
            }
            SetMonthCalender();
        }
        /// <summary>
        /// In day view the month is rebuilt in place; in any other mode the control zooms from the
        /// month grid into the date's month. SelectionChanged is raised on every call.
        /// </summary>
        private void SetSelectedDateTime(DateTime value)
        {
            if (calenderDispMode.Equals(CalenderDispMode.Calender))
            {
                currentDateTime = value;
                SetMonthCalender();
            }
            else
            {
                currentDateTime = value;
                ChangeMonthToCalender();
            }
            if (SelectionChanged != null)
                SelectionChanged(this, new EventArgs());
        }

        /// <summary>
        /// For a host that reopens the control: when the month grid is showing it zooms back to the
        /// day view, and in any other mode it does nothing.
        /// </summary>
        public void SetPopupDefaultPanel()
        {
            if (calenderDispMode.Equals(CalenderDispMode.Month)) {
                ChangeMonthToCalender();
            }
        }

        /// <summary>
        /// Raised after a selection is applied, including re-selection of the date already selected
        /// and clicks on the today text.
        /// </summary>
        public event System.EventHandler SelectionChanged;

        /// <summary>
        /// Runs after XAML values are applied, which bypass the Format setter; assigning through
        /// the property stores USEnglish and runs FormatChanged, which rebuilds the formatter and
        /// view.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (Format == DateFormatTypes.Default &&
                  Thread.CurrentThread.CurrentUICulture.Parent.Name == "en")
            {
                Format = DateFormatTypes.USEnglish;
            }
        }
    }



}
