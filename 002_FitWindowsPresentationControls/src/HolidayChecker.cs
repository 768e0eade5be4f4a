/*
 * Returns the Japanese public holiday name for a date, or an empty string when there is none. It
 * uses fixed days, nth-Monday rules, a formula for the two equinoxes, and year thresholds that
 * switch between rules. A substitute holiday (振替休日) is recognised only as the day after a holiday
 * when that day is a Monday, or as May 6 on the weekdays coded there. IsHoliday and
 * GetHoridayString both go through GetHoliday, so any rule change there affects both.
 */
using System;

namespace Fit.Windows.Presentation.Controls
{
    internal static class HolidayChecker
    {
        /// <summary>
        /// Returns the holiday name, or an empty string for an ordinary day.
        /// </summary>
        public static string GetHoridayString(DateTime dateTime)
        {
            return GetHoliday(dateTime);
        }

        /// <summary>
        /// True when GetHoliday finds a name for the date.
        /// </summary>
        public static bool IsHoliday(DateTime dateTime)
        {
            return !GetHoliday(dateTime).Equals(string.Empty);
        }

        /// <summary>
        /// Switches on the month, then on the day or on weekday rules. Months 6 and 8, and any day
        /// that matches no rule, return the initial empty string.
        /// </summary>
        private static string GetHoliday(DateTime dateTime)
        {
            var year = dateTime.Year;
            var month = dateTime.Month;
            var day = dateTime.Day;
            // Which occurrence of its weekday the date is within the month: days 1-7 give 1, 8-14
            // give 2, 15-21 give 3. Example: the 14th gives (13 / 7) + 1 = 2, so a Monday on the
            // 14th is the second Monday.
            var weekCount = ((dateTime.Day - 1) / 7) + 1;
            var dayOfWeek = dateTime.DayOfWeek;
            string holidayString = string.Empty;

            int vernalEquinoxDay;
            int autumnalEquinoxDay;

            switch (month)
            {
                case 1:
                    switch (day)
                    {
                        case 1:
                            holidayString = "元日";

                            break;

                        // January 2 is a substitute holiday only when it is a Monday, which means
                        // January 1 fell on a Sunday.
                        case 2:
                            if (dayOfWeek.Equals(DayOfWeek.Monday))
                            {
                                holidayString = "振替休日";
                            }
                            break;

                        default:
                            // Before 2000 the holiday is fixed on the 15th, with a Monday 16th as
                            // substitute; from 2000 it is the second Monday.
                            if (year < 2000)
                            {
                                switch (day)
                                {
                                    case 15:
                                        holidayString = "成人の日";
                                        break;

                                    default:
                                        if (day == 16 && dayOfWeek.Equals(DayOfWeek.Monday))
                                        {
                                            holidayString = "振替休日";
                                        }

                                        break;
                                }
                            }
                            else
                            {
                                if (weekCount.Equals(2) && dayOfWeek.Equals(DayOfWeek.Monday))
                                {
                                    holidayString = "成人の日";
                                }
                            }
                            break;
                    }
                    break;

                case 2:
                    switch (day)
                    {
                        case 11:
                            holidayString = "建国記念の日";
                            break;

                        case 12:
                            if (dayOfWeek.Equals(DayOfWeek.Monday))
                                holidayString = "振替休日";
                            break;
                    }
                    break;

                case 3:
                    // Example for 2024: Truncate(20.8431 + 0.242194 × 44) = Truncate(31.4996) =
                    // 31, minus Truncate(44 / 4) = 11, gives 20. So March 20 is the holiday, and
                    // March 21 only counts when it is a Monday.
                    vernalEquinoxDay = (int)(Math.Truncate(20.8431 + 0.242194 * (year - 1980)) - Math.Truncate((year - 1980) / 4d));
                    if (vernalEquinoxDay.Equals(day))
                    {
                        holidayString = "春分の日";
                    }
                    else
                    {
                        if ((vernalEquinoxDay + 1).Equals(day))
                        {
                            if (dayOfWeek.Equals(DayOfWeek.Monday))
                            {
                                holidayString = "振替休日";
                            }
                        }
                    }
                    break;

                case 4:
                    switch (day)
                    {
                        case 29:
                            // April 29 always returns a name; which name depends on whether the
                            // year is 2007 or later.
                            if (year >= 2007)
                            {
                                holidayString = "昭和の日";
                            }
                            else
                            {
                                holidayString = "みどりの日";
                            }
                            break;

                        case 30:
                            if (dayOfWeek.Equals(DayOfWeek.Monday))
                            {
                                holidayString = "振替休日";
                            }
                            break;
                    }
                    break;

                case 5:
                    switch (day)
                    {
                        case 3:
                            holidayString = "憲法記念日の日";
                            break;

                        case 4:
                            if (year >= 2007)
                            {
                                holidayString = "みどりの日";
                            }
                            else
                            {
                                holidayString = "国民の休日";
                            }
                            break;

                        case 5:
                            holidayString = "こどもの日";
                            break;

                        case 6:
                            // From 2007, May 6 is a substitute holiday on a Monday, Tuesday or
                            // Wednesday; before that, only on a Monday.
                            if (year >= 2007)
                            {
                                if (dayOfWeek.Equals(DayOfWeek.Monday) || dayOfWeek.Equals(DayOfWeek.Tuesday) || dayOfWeek.Equals(DayOfWeek.Wednesday))
                                {
                                    holidayString = "振替休日";
                                }
                            }
                            else
                            {
                                if (dayOfWeek.Equals(DayOfWeek.Monday))
                                {
                                    holidayString = "振替休日";
                                }
                            }
                            break;
                    }

                    break;

                case 7:
                    // From 2003 the third Monday; from 1996 to 2002 the fixed 20th, with a Monday
                    // 21st as substitute. Earlier years return nothing for July.
                    if (year >= 2003)
                    {
                        if (weekCount == 3 && dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "海の日";
                        }
                    }
                    else if (year >= 1996)
                    {
                        switch (day)
                        {
                            case 20:
                                holidayString = "海の日";
                                break;

                            case 21:
                                if (dayOfWeek.Equals(DayOfWeek.Monday))
                                {
                                    holidayString = "振替休日";
                                }
                                break;
                        }
                    }
                    break;

                case 9:
                    // Same calculation as March with a different constant: for 2024,
                    // Truncate(23.2488 + 10.6565) = 33, minus 11, gives September 22.
                    autumnalEquinoxDay = (int)(Math.Truncate(23.2488 + 0.242194 * (year - 1980)) - Math.Truncate((year - 1980) / 4d));
                    // The checks run in order, so the equinox and the day after it take precedence
                    // over the 22nd and over the 敬老の日 rules.
                    if (autumnalEquinoxDay.Equals(day))
                    {
                        holidayString = "秋分の日";
                    }
                    else if ((autumnalEquinoxDay + 1).Equals(day))
                    {
                        if (dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "振替休日";
                        }
                    }
                    else if (day.Equals(22))
                    {
                        // The 22nd always gives weekCount (21 / 7) + 1 = 4, so from 2007 any
                        // Tuesday the 22nd returns 国民の休日 when it is not the equinox or the day
                        // after.
                        if (year >= 2007 && weekCount == 4 && dayOfWeek.Equals(DayOfWeek.Tuesday))
                        {
                            holidayString = "国民の休日";
                        }
                    }
                    else if (year < 2003)
                    {
                        // Before 2003 the 15th, with a Monday 16th as substitute; from 2003 the
                        // third Monday, which falls on days 15 to 21.
                        if (day == 15)
                        {
                            holidayString = "敬老の日";
                        }
                        else if (day == 16 && dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "振替休日";
                        }
                    }
                    else
                    {
                        if (weekCount == 3 && dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "敬老の日";
                        }
                    }
                    break;

                case 10:
                    // Before 2000 the 10th, with a Monday 11th as substitute; from 2000 the second
                    // Monday.
                    if (year < 2000)
                    {
                        if (day == 10)
                        {
                            holidayString = "体育の日";
                        }
                        else if (day == 11 && dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "振替休日";
                        }
                    }
                    else
                    {
                        if (weekCount == 2 && dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "体育の日";
                        }
                    }
                    break;

                case 11:
                    // November and December use fixed days, each with the following day as a
                    // substitute when it is a Monday.
                    if (day == 3)
                    {
                        holidayString = "文化の日";
                    }
                    else if (day == 4)
                    {
                        if (dayOfWeek.Equals(DayOfWeek.Monday))
                        {
                            holidayString = "振替休日";
                        }
                    }
                    else if (day == 23)
                    {
                        holidayString = "勤労感謝の日";
                    }
                    else if (day == 24 && dayOfWeek.Equals(DayOfWeek.Monday))
                    {
                        holidayString = "振替休日";
                    }
                    break;

                case 12:
                    if (day == 23)
                    {
                        holidayString = "天皇誕生日";
                    }
                    else if (day == 24 && dayOfWeek.Equals(DayOfWeek.Monday))
                    {
                        holidayString = "振替休日";
                    }
                    break;
            }

            return holidayString;
        }
    }
}
