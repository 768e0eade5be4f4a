namespace Fit.Framework
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using Fit.Windows.Presentation.Controls;

    /// <summary>
    /// Text colour of a day cell: Sundays and holidays red, Saturdays blue, other days black.
    /// </summary>
    internal class DayOfWeekForgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime date = (DateTime)value;
            if (date.DayOfWeek.Equals(DayOfWeek.Sunday) || HolidayChecker.IsHoliday(date))
            {
                return Brushes.Red;
            }
            if (date.DayOfWeek.Equals(DayOfWeek.Saturday))
            {
                return Brushes.Blue;
            }
            return Brushes.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Opacity of a day cell from its month: days of the shown month are opaque, the padding days
    /// of the months before and after are dimmed.
    /// </summary>
    internal class MonthOpacityConverter : IValueConverter
    {
        private readonly int month;

        public MonthOpacityConverter(int month)
        {
            this.month = month;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (int)value == month ? 1.0 : 0.4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Tooltip of a day cell: the holiday's name, or null on an ordinary day so no tooltip shows.
    /// </summary>
    internal class HolidayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string holiday = HolidayChecker.GetHoridayString((DateTime)value);
            return holiday.Equals(string.Empty) ? null : holiday;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Shared by the three selection converters. The ConverterParameter is the MonthCalender; a
    /// day is selected when it is its SelectedDate, or in range mode when it lies between
    /// RangeDateTime and SelectedDate in either order.
    /// </summary>
    internal static class SelectedDayChecker
    {
        public static bool IsSelected(object value, object parameter)
        {
            var calender = (MonthCalender)parameter;
            DateTime date = ((DateTime)value).Date;
            if (!calender.SelectedDate.HasValue)
            {
                return false;
            }
            DateTime end = calender.SelectedDate.Value.Date;
            if (calender.CalenderMode.Equals(RangeSelectionCalenderMode.None) || !calender.RangeDateTime.HasValue)
            {
                return date.Equals(end);
            }
            DateTime start = calender.RangeDateTime.Value.Date;
            if (start > end)
            {
                DateTime t = start;
                start = end;
                end = t;
            }
            return date >= start && date <= end;
        }
    }

    internal class SelectedBorderBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SelectedDayChecker.IsSelected(value, parameter) ? Brushes.SteelBlue : Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class SelectedBorderThicknessConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SelectedDayChecker.IsSelected(value, parameter) ? new Thickness(1) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Unselected cells get a transparent brush rather than none, so the whole cell still takes
    /// the mouse and not only its text.
    /// </summary>
    internal class SelectedBackgroundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return SelectedDayChecker.IsSelected(value, parameter) ? Brushes.LightSteelBlue : Brushes.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
