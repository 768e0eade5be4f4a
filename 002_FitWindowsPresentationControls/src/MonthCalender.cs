/*
 * Shows one month of dates as a ListBox of day cells, with selection of either a single day or a
 * range of days. The selection lives in two fields: selectionDateTime holds the single day or the
 * range end, and rangeDateTime holds the range start. SetCalenderDataBinding builds the cell
 * template in code and binds the items to the control's current date through converters. Cell
 * clicks go through Day_MouseDown, which updates the two dates through the properties, redraws the
 * ListBox selection and then raises SelectionDayChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Fit.Framework;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// MonthCalender.xaml 的交互逻辑
    /// </summary>
    public partial class MonthCalender : UserControl
    {
        //当前选中的日期
        DateTime? selectionDateTime = null;
        //多选 起始第一天
        DateTime? rangeDateTime = null;
        
        #region 属性
        /// <summary>
        /// 日历类型
        /// </summary>
        public RangeSelectionCalenderMode CalenderMode
        {
            get { return calenderMode; }
            set 
            { 
                calenderMode = value; 
                // The field is assigned first because SetSelectionMode reads CalenderMode to
                // choose between Single and Extended ListBox selection.
                SetSelectionMode(); 
            }
        }
        /// <summary>
        /// Day_MouseDown reads this field directly. Assigning it without the property skips
        /// SetSelectionMode, so the ListBox selection mode would no longer match.
        /// </summary>
        private RangeSelectionCalenderMode calenderMode;

        /// <summary>
        /// 单选激活日期。多选控件忽略此日期
        /// </summary>
        public DateTime? SelectedDate
        {
            get { return selectionDateTime; }
            set 
            {
                // The value is stored before the branch. In range mode it acts as the range end,
                // and the start and end may come in either order because SelectedRange swaps them.
                selectionDateTime = value;
                //单选
                if (CalenderMode.Equals(RangeSelectionCalenderMode.None))
                {
                    if (selectionDateTime.HasValue)
                    {
                        // The time part is dropped so the value can match a day item. A null value
                        // leaves the previous ListBox selection in place.
                        listboxCalender.SelectedItem = selectionDateTime.Value.Date;
                    }
                }
                else
                {
                    // Reselects every day between the range start and this date. If either date is
                    // null, nothing changes.
                    SelectedRange(rangeDateTime, selectionDateTime);
                }
            }
        }


        /// <summary>
        /// 多选激活 第一天（3.9、3.17，则rangeDateTime=3.9）
        /// </summary>
        public DateTime? RangeDateTime
        {
            get { return rangeDateTime; }
            set 
            { 
                if (CalenderMode.Equals(RangeSelectionCalenderMode.None))
                {
                    // In single mode any range start is thrown away. This is why the second
                    // constructor sets CalenderMode before RangeDateTime.
                    rangeDateTime = null;
                }
                else
                {
                    rangeDateTime = value; 
                }
                if (!CalenderMode.Equals(RangeSelectionCalenderMode.None))
                {
                    SelectedRange(rangeDateTime, selectionDateTime);
                }
            }
        }

        #endregion


        #region 事件

        /// <summary>
        /// A private delegate behind the public event. Day_MouseDown invokes it directly after each
        /// accepted click.
        /// </summary>
        private event EventHandler onSelectionDayChanged;
        public event EventHandler SelectionDayChanged
        {
            add { onSelectionDayChanged += value; }
            remove { onSelectionDayChanged -= value; }
        }
        #endregion

        /// <summary>
        /// 构造函数。当月，单日选择
        /// </summary>
        /// <param name="calenderDateTimeFormater"></param>
        public MonthCalender(CalenderDateTimeFormater calenderDateTimeFormater)
        {
            // Must come first, because SetSelectionMode reaches listboxCalender, which
            // InitializeComponent creates.
            InitializeComponent();
            CalenderMode = RangeSelectionCalenderMode.None;
            // Puts the localized day names into the control's resources under fixed keys, so
            // markup can look them up by key.
            Resources["Monday"] = Properties.Resources.Text_DayName_Monday;
            Resources["Tuesday"] = Properties.Resources.Text_DayName_Tuesday;
            Resources["Wednesday"] = Properties.Resources.Text_DayName_Wednesday;
            Resources["Thursday"] = Properties.Resources.Text_DayName_Thursday;
            Resources["Friday"] = Properties.Resources.Text_DayName_Friday;
            Resources["Saturday"] = Properties.Resources.Text_DayName_Saturday;
            Resources["Sunday"] = Properties.Resources.Text_DayName_Sunday;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="CurrentDateTime">起始日期</param>
        /// <param name="selectedDateTime">单选 当前选中日期</param>
        /// <param name="calenderMode">选择类型 单选多选</param>
        /// <param name="rangeDateTime">多选 第一个选中日期</param>
        public MonthCalender(DateTime CurrentDateTime, DateTime? selectedDateTime, CalenderDateTimeFormater calenderDateTimeFormater, RangeSelectionCalenderMode calenderMode, DateTime? rangeDateTime)
            : this(calenderDateTimeFormater)
        {
            // The order matters: the mode must be set before the range start, or the RangeDateTime
            // setter discards it. The binding then applies the selected date last.
            CalenderMode = calenderMode;
            RangeDateTime = rangeDateTime;
            SetCalenderDataBinding(CurrentDateTime, selectedDateTime);
        }
        /// <summary>
        /// 初始化大量数据绑定，生成一个月总42个DataTime集合，将当前设置传递给绑定转换器，由转换器转换成绑定特色，如高亮颜色、字体颜色、不透明度
        /// </summary>
        /// <param name="CurrentDateTime"></param>
        /// <param name="selectedDateTime"></param>
        void SetCalenderDataBinding(DateTime CurrentDateTime, DateTime? selectedDateTime)
        {
            // DataContext is cleared here and restored only after the ItemsSource binding and the
            // template are in place, so the cells are built against the new date.
            listboxCalender.DataContext = null;

            #region 日期格子 数据绑定
            // With no path, this binding's source is the ListBox DataContext itself, which is
            // CurrentDateTime. The converter turns that date into the list of day items and is
            // told whether range mode is on.
            Binding bindingDays = new Binding();
            //绑定数据
            bindingDays.Converter = new DateTimeConverter(!CalenderMode.Equals(RangeSelectionCalenderMode.None));

            //每一格的日期
            Binding binding = new Binding("Date");
            binding.Converter = new DayOfWeekForgroundConverter();

            //每一格的日期是否属于当前月 非属月 Opacity
            Binding bindingActiveOpacity = new Binding("Month");
            // Only the month number of CurrentDateTime is captured. A cell is compared by its
            // Month property alone.
            bindingActiveOpacity.Converter = new MonthOpacityConverter(CurrentDateTime.Month);

            //是否节假日
            Binding bindHoliday = new Binding("Date");
            bindHoliday.Converter = new HolidayConverter();

            //Selected元素的边框颜色
            Binding bindSelectedBorderBrush = new Binding("Date");
            bindSelectedBorderBrush.Converter = new SelectedBorderBrushConverter();
            // Passing the control as the parameter gives these selection-related converters the
            // control as well as the cell's date.
            bindSelectedBorderBrush.ConverterParameter = this;

            //选中边框设置
            Binding bindingSelectedBorderThickness = new Binding("Date");
            bindingSelectedBorderThickness.Converter = new SelectedBorderThicknessConverter();
            bindingSelectedBorderThickness.ConverterParameter = this;

            //选中背景设置
            Binding bindingSelectedBackground = new Binding("Date");
            bindingSelectedBackground.Converter = new SelectedBackgroundConverter();
            bindingSelectedBackground.ConverterParameter = this;
            #endregion

            #region 设置日，星期，将数据绑定到日期格子
            //------ 数据模板 - 绑定每一天的信息 手工创建的方式
            var DayTemplate = new DataTemplate(typeof(DateTime));
            DayTemplate.VisualTree = new FrameworkElementFactory(typeof(Border));
            DayTemplate.VisualTree.SetBinding(Control.BackgroundProperty, bindingSelectedBackground);
            DayTemplate.VisualTree.SetBinding(FrameworkElement.ToolTipProperty, bindHoliday);
            DayTemplate.VisualTree.SetBinding(Control.BorderBrushProperty, bindSelectedBorderBrush);
            DayTemplate.VisualTree.SetBinding(Control.BorderThicknessProperty, bindingSelectedBorderThickness);
            // The handler sits on each cell's Border, so in Day_MouseDown the sender is that
            // Border and its DataContext is the cell's item.
            DayTemplate.VisualTree.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(Day_MouseDown));


            var dayTextBlock = new FrameworkElementFactory(typeof(TextBlock));
            dayTextBlock.SetBinding(TextBlock.TextProperty, new Binding("Day"));
            dayTextBlock.SetBinding(TextBlock.ForegroundProperty, binding);
            dayTextBlock.SetBinding(UIElement.OpacityProperty, bindingActiveOpacity);
            dayTextBlock.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            dayTextBlock.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            DayTemplate.VisualTree.AppendChild(dayTextBlock);

            listboxCalender.SetBinding(ItemsControl.ItemsSourceProperty, bindingDays);
            listboxCalender.ItemTemplate = DayTemplate;
            #endregion

            // Setting DataContext triggers the ItemsSource binding, which fills the cells.
            listboxCalender.DataContext = CurrentDateTime;
            // Goes through the property so the ListBox selection is applied once the items exist.
            SelectedDate = selectedDateTime;
        }

        /// <summary>
        /// 将范围内数据绑定到日期格子
        /// </summary>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        void SelectedRange(DateTime? startDateTime, DateTime? endDateTime)
        {
            // A missing end leaves the current selection untouched, for example when only a range
            // start is set.
            if (startDateTime == null || endDateTime == null)
            {
                return;
            }
            // Swaps a reversed range: a start of 3.17 and an end of 3.9 become 3.9 to 3.17.
            if (startDateTime > endDateTime)
            {
                DateTime t = startDateTime.Value;
                startDateTime = endDateTime;
                endDateTime = t;
            }

            listboxCalender.SelectedItems.Clear();
            // The bound is inclusive. From 3.9 to 3.17, TotalDays is 8, so i runs from 0 to 8 and
            // nine days are selected. A fractional span such as 8.5 also stops at i = 8.
            for (int i = 0; i <= (endDateTime.Value - startDateTime.Value).TotalDays; i++)
            {
                listboxCalender.SelectedItems.Add(startDateTime.Value.AddDays(i));
            }
        }

        /// <summary>
        /// 设置日历的ListBox控件的 SelectionMode属性(Single/Extended)
        /// </summary>
        void SetSelectionMode()
        {
            if (CalenderMode.Equals(RangeSelectionCalenderMode.None))
            {
                // A single-day calendar lets the ListBox keep one selected item; any other mode
                // allows several.
                listboxCalender.SelectionMode = SelectionMode.Single;
            }
            else
            {
                listboxCalender.SelectionMode = SelectionMode.Extended;
            }
        }

        //选择日期
        void Day_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The padding cells of the multi-select view hold no date; a click there selects
            // nothing.
            if (e.LeftButton.Equals(MouseButtonState.Pressed) && ((Border)sender).DataContext != null)
            {
                // In multi-select mode, a Shift-click with a start already set extends the range.
                // A click on or before the start moves the start; a later click moves the end. For
                // example, with 3.9–3.17, Shift-clicking 3.5 gives 3.5–3.17, and Shift-clicking
                // 3.20 gives 3.9–3.20.
                if (calenderMode.Equals(RangeSelectionCalenderMode.MultiSelectCalender))//如果是多选
                {
                    //如果是Shilft 并且 起始日期有效
                    //按下shift后，会执行要将时间之间的中间部分选择出来。
                    //rangeDateTime用来存放用户第一次选择的日期
                    if (Keyboard.Modifiers.Equals(ModifierKeys.Shift) && RangeDateTime.HasValue && ((Border)sender).DataContext != null)
                    {
                        //RangeDateTime.value是用户第一次选择的时间
                        if (RangeDateTime >= (DateTime)((Border)sender).DataContext)
                        {
                            //如果选择的时间小于第一次选择的时间，那么就将shift+选择的时间，赋到第一次选择的值上。
                            RangeDateTime = (DateTime)((Border)sender).DataContext;
                        }
                        else
                        {
                            //而如果大于,那么就改变selectedDateTime的数据，此时rangeDataTime还是之前的
                            SelectedDate = (DateTime)((Border)sender).DataContext;
                        }
                    }
                    else
                    {
                        // The field is written directly, skipping the RangeDateTime setter and its
                        // SelectedRange call with the old end. The SelectedDate setter then calls
                        // SelectedRange with the same day twice, which selects just that day.
                        rangeDateTime = (DateTime)((Border)sender).DataContext;
                        SelectedDate = (DateTime)((Border)sender).DataContext;
                    }
                }
                else
                {
                    // Every mode other than MultiSelectCalender treats a click as a single-day
                    // choice.
                    SelectedDate = (DateTime)((Border)sender).DataContext;
                }
                // Raised only after the new dates are stored. The sender is the clicked Border,
                // not the calendar.
                if (onSelectionDayChanged != null)
                {
                    onSelectionDayChanged(sender, new EventArgs());
                }
            }

            // Marked handled even for other buttons or empty cells, so the ListBox does not apply
            // its own click selection on top of this one.
            e.Handled = true;
        }

        //阻止背景事件
        void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Stops mouse-downs on the grid from bubbling further up to parent elements.
            e.Handled = true;
        }
    }
}
