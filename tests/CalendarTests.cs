/*
 * Checks a date and time formatter and a holiday lookup without any UI. Each formatter is built by
 * Formater under a temporarily swapped thread culture. It is then asked for its mask, formatted
 * text, year-month header and the positions of its replaceable AM/PM and era slots. The holiday
 * cases feed fixed dates straight to the static HolidayChecker calls and compare the returned
 * name, with an empty name meaning no holiday.
 */
using System;
using System.Globalization;
using System.Threading;
using Fit.Windows.Presentation.Controls;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of 002's CalenderDateTimeFormater and HolidayChecker (no WPF type in either).
    /// USEnglish is left out: Mono's cultures refuse its US-English Gregorian calendar.
    /// </summary>
    public class CalendarTests
    {
        /// <summary>
        /// A 14:05 time, so the AM/PM slot of every formatted text holds the afternoon designator,
        /// the "P" entry checked below; 2015 is also the year behind the 27 and 2558 in the
        /// expectations.
        /// </summary>
        private static readonly DateTime Afternoon = new DateTime(2015, 3, 15, 14, 5, 0);

        /// <summary>
        /// Builds a formatter while the thread culture is the requested one, so whatever the
        /// constructor reads from the current culture comes from it; the caller's culture is back
        /// in place before the formatter is used.
        /// </summary>
        private static CalenderDateTimeFormater Formater(string culture, DateFormatTypes date, TimeFormatTypes time)
        {
            var old = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                return new CalenderDateTimeFormater(date, time);
            }
            finally
            {
                // Restored in finally so that even a throwing constructor leaves no ja-JP or th-TH
                // culture behind for later tests on the same thread.
                Thread.CurrentThread.CurrentCulture = old;
            }
        }

        // The editor's AM/PM slot (ReplaceTimePosition, counted without '>' and '<') must sit on
        // the "??" of the mask and on the designator of the formatted text, for every date part.
        [Theory]
        [InlineData(DateFormatTypes.Default, TimeFormatTypes.hhmmtt, 17)]
        [InlineData(DateFormatTypes.Default, TimeFormatTypes.tthhmmss, 11)]
        [InlineData(DateFormatTypes.MMddyyyy, TimeFormatTypes.hhmmsstt, 20)]
        [InlineData(DateFormatTypes.JapaneseCalenderEraFormat, TimeFormatTypes.hhmmtt, 19)]
        [InlineData(DateFormatTypes.JapaneseCalenderEraShortFormat, TimeFormatTypes.tthhmm, 12)]
        [InlineData(DateFormatTypes.JapaneseCalenderEraEnglishNameFormat, TimeFormatTypes.hhmmtt, 18)]
        [InlineData(DateFormatTypes.JapaneseCalenderEraEnglishNameShortFormat, TimeFormatTypes.tthhmm, 11)]
        [InlineData(DateFormatTypes.None, TimeFormatTypes.hhmmtt, 6)]
        public void TimeDesignatorSlotFollowsTheDateWidth(DateFormatTypes date, TimeFormatTypes time, int position)
        {
            // Every case runs under ja-JP, so the era formats have a Japanese era to print.
            var f = Formater("ja-JP", date, time);
            // With the markers removed, positions in the mask and in the formatted text line up
            // one for one, which the length check below relies on.
            string mask = f.DateMask.Replace(">", "").Replace("<", "");
            string text = f.GetFormatString(Afternoon);

            Assert.Equal(position, f.ReplaceTimePosition);
            Assert.Equal("??", mask.Substring(f.ReplaceTimePosition, f.ReplaceTimeLength));
            Assert.Equal(mask.Length, text.Length);
            // Because Afternoon is past noon, the designator written at the slot must equal the
            // key of the "P" entry.
            Assert.Equal(f.ReplaceTimeStrings["P"].Key, text.Substring(f.ReplaceTimePosition, f.ReplaceTimeLength));
        }

        [Theory]
        [InlineData(DateFormatTypes.Default, "2015/03/15", "2015/03")]
        [InlineData(DateFormatTypes.MMddyyyy, "03/15/2015", "2015/03")]
        [InlineData(DateFormatTypes.JapaneseCalenderEraFormat, "平成 27年03月15日", "平成 27年03月 (2015)")]
        [InlineData(DateFormatTypes.JapaneseCalenderEraEnglishNameShortFormat, "H.27/03/15", "平成 27/03 (2015)")]
        public void FormatsDateAndHeader(DateFormatTypes date, string text, string yearMonth)
        {
            // No time part, so the text holds the date alone and the header is compared as given.
            var f = Formater("ja-JP", date, TimeFormatTypes.None);

            Assert.Equal(text, f.GetFormatString(Afternoon));
            Assert.Equal(yearMonth, f.GetYearMonth(Afternoon));
            // A null value formats to an empty string instead of throwing.
            Assert.Equal(string.Empty, f.GetFormatString(null));
        }

        [Fact]
        public void EraKeyPutsTheFormattedEraInTheDateSlot()
        {
            var f = Formater("ja-JP", DateFormatTypes.JapaneseCalenderEraFormat, TimeFormatTypes.None);

            // The text sitting at the date slot of an era-format string must be the key stored
            // under "h" in ReplaceDateStrings.
            Assert.Equal(f.GetFormatString(Afternoon).Substring(f.ReplaceDatePosition, f.ReplaceDateLength), f.ReplaceDateStrings["h"].Key);
        }

        [Fact]
        public void ThaiCultureKeepsItsBuddhistYears()
        {
            var f = Formater("th-TH", DateFormatTypes.Default, TimeFormatTypes.None);

            // th-TH counts years in the Buddhist era, 2015 + 543 = 2558, and the formatter keeps
            // that year in both the text and the header.
            Assert.Equal("2558/03/15", f.GetFormatString(Afternoon));
            Assert.Equal("2558/03", f.GetYearMonth(Afternoon));
        }

        [Theory]
        [InlineData("2020-01-01", "元日")]
        [InlineData("2017-01-02", "振替休日")]           // 1 January on a Sunday
        [InlineData("1999-01-15", "成人の日")]           // fixed date before 2000
        [InlineData("2020-01-13", "成人の日")]           // second Monday from 2000
        [InlineData("2020-03-20", "春分の日")]
        [InlineData("2006-04-29", "みどりの日")]
        [InlineData("2007-04-29", "昭和の日")]
        [InlineData("2006-05-04", "国民の休日")]
        [InlineData("2015-05-06", "振替休日")]           // Wednesday after a Sunday 3 May, from 2007
        [InlineData("2003-05-06", "")]                   // a Tuesday before 2007
        [InlineData("2001-07-20", "海の日")]             // fixed date 1996 to 2002
        [InlineData("2020-07-20", "海の日")]             // third Monday from 2003
        [InlineData("1995-07-20", "")]                   // before 1996
        [InlineData("2015-09-22", "国民の休日")]         // between 敬老の日 and 秋分の日
        [InlineData("2020-09-21", "敬老の日")]
        [InlineData("2020-09-22", "秋分の日")]
        [InlineData("2020-10-12", "体育の日")]
        [InlineData("2019-11-04", "振替休日")]           // 文化の日 on a Sunday
        [InlineData("2019-12-23", "天皇誕生日")]
        [InlineData("2020-01-14", "")]
        public void HolidayNames(string date, string name)
        {
            // Parsed with the invariant culture so the dates do not depend on the thread culture.
            var day = DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture);

            Assert.Equal(name, HolidayChecker.GetHoridayString(day));
            // An empty expected name doubles as "not a holiday", so IsHoliday must agree with
            // whether a name was returned.
            Assert.Equal(name.Length > 0, HolidayChecker.IsHoliday(day));
        }
    }
}
