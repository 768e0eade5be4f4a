/*
 * Turns a month into a fixed six-week grid of nullable dates for a calendar view. Convert lists
 * every day of the given month, pads in front back to Sunday and behind up to Saturday, then pads
 * to 42 cells. Each pad cell is either null or the neighbouring month's date, as chosen by the
 * constructor flag.
 */
namespace Fit.Windows.Presentation.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Globalization;

    
    internal class DateTimeConverter : IValueConverter
    {
        /// <summary>
        /// Fixed at construction: true makes every pad cell null, false fills pads with dates from
        /// the adjacent months.
        /// </summary>
        private bool isCurrentMonthOnly;

        /// <summary>
        /// 달력에 표시할 날짜 목록 변환기를 생성합니다.
        /// </summary>
        /// <param name="isCurrentMonthOnly">해당 월의 날짜만 표시할지 여부</param>
        public DateTimeConverter(bool isCurrentMonthOnly)
        {
            this.isCurrentMonthOnly = isCurrentMonthOnly;

        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives an empty list, so the bound grid shows no cells.
            if (value == null) return new List<DateTime?>();

            // Only Year and Month are used; a value that is not a DateTime throws
            // InvalidCastException here.
            DateTime curTime = (DateTime)value;

            List<DateTime?> list = new List<DateTime?>();

            int i = 0;

            for (i = 1; i <= DateTime.DaysInMonth(curTime.Year, curTime.Month); i++)
            {
                list.Add(new DateTime(curTime.Year, curTime.Month, i));
            }

            DateTime firstDay = list[0].Value;
            // Sunday is DayOfWeek 0, so the leading pad count is the first day's weekday: March
            // 2024 starts on a Friday (5), giving five cells.
            for (i = 0; i < (int)firstDay.DayOfWeek; i++)
            {
                if (isCurrentMonthOnly)
                {
                    list.Insert(0, null);
                }
                else
                {
                    try
                    {
                        // Each insert puts the current head minus one day in front. At
                        // DateTime.MinValue, AddDays throws and the cell becomes null; after that
                        // the null head also throws, so every remaining leading cell is null.
                        list.Insert(0, list[0].Value.AddDays(-1));
                    }
                    catch
                    {
                        list.Insert(0, null);
                    }
                }
            }

            if (list[list.Count - 1] != null)
            {
                DateTime lastDay = list[list.Count - 1].Value;
                // Pads up to Saturday (6): March 31, 2024 is a Sunday, so six cells follow,
                // bringing the grid to 5 + 31 + 6 = 42.
                for (i = 0; i < 6 - (int)lastDay.DayOfWeek; i++)
                {
                    if (isCurrentMonthOnly)
                    {
                        list.Add(null);
                    }
                    else
                    {
                        try
                        {
                            list.Add(list[list.Count - 1].Value.AddDays(1));
                        }
                        catch
                        {
                            list.Add(null);
                        }
                    }
                }
            }

            // Tops the list up to 42, six rows of seven; February 2015 fits exactly in 28 cells
            // and gets 14 more.
            for (i = 42 - list.Count; i > 0; i--)
            {
                if (isCurrentMonthOnly)
                {
                    list.Add(null);
                }
                else
                {
                    try
                    {
                        list.Add(list[list.Count - 1].Value.AddDays(1));
                    }
                    catch
                    {
                        list.Add(null);
                    }
                }
            }

            return list;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
