/*
 * Builds the .NET format strings and input masks for showing and editing a date-time value, from
 * one date format choice and one time format choice. It also builds tables that map typed keys to
 * era names, month names or AM/PM designators, with the position and length where each is replaced
 * in the mask. The constructor does all setup: it copies the current culture, fixes the calendar
 * and stores the format strings. The formatting methods then apply those strings with that
 * culture's DateTimeFormatInfo. The time part is chosen first because the date mask appends the
 * time mask, and the time replacement position is then shifted past the date part.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Globalization;

namespace Fit.Windows.Presentation.Controls
{
    public class CalenderDateTimeFormater
    {
        /// <summary>
        /// Built from the current culture's name rather than reusing CultureInfo.CurrentCulture, so
        /// the resulting DateTimeFormatInfo is a writable instance whose Calendar the constructor
        /// can replace without touching the thread's culture.
        /// </summary>
        private readonly CultureInfo cultureInfo = new CultureInfo(CultureInfo.CurrentCulture.ToString());
        private readonly DateTimeFormatInfo dateTimeFormatInfo;
        private readonly String dateTimeFormat;
        /// <summary>
        /// Set only by the two English-era date types; it makes the formatting methods prefix a
        /// letter from GetEnglishEraName.
        /// </summary>
        private readonly bool isEraEnglishName;

        /// <summary>
        /// Key is the text the user types; value pairs the replacement text with a flag. Null
        /// unless the date type is one of the kanji-era types or USEnglish.
        /// </summary>
        private readonly Dictionary<String, KeyValuePair<string, bool>> replaceDateStrings;
        /// <summary>
        /// RegEx_Editor用置換開始位置
        /// </summary>
        private readonly int replaceDatePosition;
        /// <summary>
        /// RegEx_Editor用置換長
        /// </summary>
        private readonly int replaceDateLength;

        /// <summary>
        /// Same shape for the time part, holding the copied culture's AM and PM designators; null
        /// unless the time type includes tt. Whether it is null also decides if the date cases
        /// shift replaceTimePosition.
        /// </summary>
        private readonly Dictionary<String, KeyValuePair<string, bool>> replaceTimeStrings;
        /// <summary>
        /// RegEx_Editor用置換開始位置
        /// </summary>
        private readonly int replaceTimePosition;
        /// <summary>
        /// RegEx_Editor用置換長
        /// </summary>
        private readonly int replaceTimeLength;
        /// <summary>
        /// ユーザーがカスタマイズしたYear表示フォーマット
        /// </summary>
        private readonly string yearformat;
        /// <summary>
        /// ユーザーがカスタマイズしたYearMonth表示フォーマット
        /// </summary>
        private readonly string yearmonthformat;
        /// <summary>
        /// ユーザーがカスタマイズしたTime表示フォーマット
        /// </summary>
        private readonly string timeformat;
        /// <summary>
        /// RegEx_Editor用Time書式
        /// </summary>
        private string timemask;

        /// <summary>
        /// DateTimeFormatInfo。CalenderDateTimeFormaterが管轄するDateTimeFormatInfo
        /// </summary>
        public DateTimeFormatInfo DateTimeFormatInfo { get { return dateTimeFormatInfo; } }

        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public int ReplaceDatePosition { get { return replaceDatePosition; } }
        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public int ReplaceDateLength { get { return replaceDateLength; } }
        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public Dictionary<String, KeyValuePair<string,bool>> ReplaceDateStrings { get { return replaceDateStrings; } }

        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public int ReplaceTimePosition { get { return replaceTimePosition; } }
        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public int ReplaceTimeLength { get { return replaceTimeLength; } }
        /// <summary>
        /// RegEx_Editor用置換文字列情報
        /// </summary>
        public Dictionary<String, KeyValuePair<string, bool>> ReplaceTimeStrings { get { return replaceTimeStrings; } }
        /// <summary>
        /// RegEx_Editor用Date書式
        /// </summary>
        public string DateMask { get; set; }
        /// <summary>
        /// RegEx_Editor用Time書式
        /// </summary>
        public string TimeMask
        {
            get { return timemask; }
            // Changing TimeMask after construction does not rebuild DateMask, which already has
            // the original time mask appended.
            set { timemask = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dateformatType">日付フォーマットの種類</param>
        /// <param name="timeFormatType">時刻フォーマットの種類</param>
        public CalenderDateTimeFormater(DateFormatTypes dateformatType, TimeFormatTypes timeFormatType)
        {
            // Taken before either switch because the time cases read the AM/PM designators from it
            // and the date cases replace its Calendar.
            dateTimeFormatInfo = cultureInfo.DateTimeFormat;
            switch (timeFormatType)
            {
                case TimeFormatTypes.HHmm:
                    timeformat = "HH:mm";
                    timemask = "99:99";
                    break;
                case TimeFormatTypes.HHmmss:
                    timeformat = "HH:mm:ss";
                    timemask = "99:99:99";
                    break;
                case TimeFormatTypes.tthhmm:
                    timeformat = "tt hh:mm";
                    // tt comes first here, so its two mask characters start at 0 within the time
                    // part; the date cases later add the date part's width.
                    timemask = "?? 99:99";
                    replaceTimeStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceTimeStrings.Add("A", new KeyValuePair<string,bool>( dateTimeFormatInfo.AMDesignator,true));
                    replaceTimeStrings.Add("P", new KeyValuePair<string,bool>( dateTimeFormatInfo.PMDesignator,true));
                    this.replaceTimeLength = 2;
                    this.replaceTimePosition = 0;
                    break;
                case TimeFormatTypes.tthhmmss:
                    timeformat = "tt hh:mm:ss";
                    timemask = "?? 99:99:99";
                    replaceTimeStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceTimeStrings.Add("A", new KeyValuePair<string, bool>(dateTimeFormatInfo.AMDesignator, true));
                    replaceTimeStrings.Add("P", new KeyValuePair<string, bool>(dateTimeFormatInfo.PMDesignator, true));
                    this.replaceTimeLength = 2;
                    this.replaceTimePosition = 0;
                    break;
                case TimeFormatTypes.hhmmtt:
                    timeformat = "hh:mm tt";
                    timemask = "99:99 ??";
                    replaceTimeStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceTimeStrings.Add("A", new KeyValuePair<string, bool>(dateTimeFormatInfo.AMDesignator, true));
                    replaceTimeStrings.Add("P", new KeyValuePair<string, bool>(dateTimeFormatInfo.PMDesignator, true));
                    this.replaceTimeLength = 2;
                    // In '99:99 ??' the designator starts at index 6: five characters of digits
                    // and colon, then the space.
                    this.replaceTimePosition = 6;

                    break;
                case TimeFormatTypes.hhmmsstt:
                    timeformat = "hh:mm:ss tt";
                    timemask = "99:99:99 ??";
                    replaceTimeStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceTimeStrings.Add("A", new KeyValuePair<string, bool>(dateTimeFormatInfo.AMDesignator, true));
                    replaceTimeStrings.Add("P", new KeyValuePair<string, bool>(dateTimeFormatInfo.PMDesignator, true));
                    this.replaceTimeLength = 2;
                    // In '99:99:99 ??' the designator starts at index 9.
                    this.replaceTimePosition = 9;
                    break;
                // Any other time type, including None, leaves both strings empty, so appending
                // them to the date part adds nothing.
                default:
                    timeformat = string.Empty;
                    timemask = string.Empty;
                    break;
            }
            // A space separates date and time only when both parts exist; the mask offsets added
            // below count this one extra character.
            if (dateformatType.Equals(DateFormatTypes.None) == false && timeFormatType.Equals(TimeFormatTypes.None) == false)
            {
                timeformat = " " + timeformat;
                timemask = " " + timemask;
            }
            switch (dateformatType)
            {
                // Assigning Calendar throws if the copied culture does not list JapaneseCalendar
                // among its optional calendars, so these Japanese types need such a culture.
                case DateFormatTypes.JapaneseCalenderEraFormat:
                    // 元号漢字表記/4桁表示/00/00
                    dateTimeFormatInfo.Calendar = new JapaneseCalendar();
                    dateTimeFormat = "gg yy年MM月dd日";
                    DateMask = "?? 99年99月99日" + timemask;
                    yearformat = "gg yy年";
                    yearmonthformat = "gg yy年MM月";
                    // The era fills the first two mask characters ('??'), so the typed keys r, h,
                    // s, t and m are replaced over positions 0 and 1.
                    this.replaceDatePosition = 0;
                    this.replaceDateLength = 2;
                    replaceDateStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceDateStrings.Add("r", new KeyValuePair<string,bool>("令和", true));
                    replaceDateStrings.Add("h", new KeyValuePair<string,bool>("平成", true));
                    replaceDateStrings.Add("s", new KeyValuePair<string,bool>("昭和", true));
                    replaceDateStrings.Add("t", new KeyValuePair<string,bool>("大正", true));
                    replaceDateStrings.Add("m", new KeyValuePair<string,bool>("明治", true));

                    if (replaceTimeStrings != null)
                    {
                        // 13 is the date mask's 12 characters plus the separating space. For
                        // example, hhmmtt gives 6 + 13 = 19, the index of the last '??' in '??
                        // 99年99月99日 99:99 ??'.
                        replaceTimePosition += 13;
                    }
                    break;
                case DateFormatTypes.JapaneseCalenderEraShortFormat:
                    // 国暦漢字表記/2桁表示/00/00
                    dateTimeFormatInfo.Calendar = new JapaneseCalendar();
                    dateTimeFormat = "gg yy/MM/dd";
                    DateMask = "?? 99/99/99" + timemask;
                    yearformat = "gg yy/";
                    yearmonthformat = "gg yy/MM";
                    this.replaceDatePosition = 0;
                    this.replaceDateLength = 2;
                    replaceDateStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    replaceDateStrings.Add("r", new KeyValuePair<string, bool>("令和", true));
                    replaceDateStrings.Add("h", new KeyValuePair<string, bool>("平成", true));
                    replaceDateStrings.Add("s", new KeyValuePair<string, bool>("昭和", true));
                    replaceDateStrings.Add("t", new KeyValuePair<string, bool>("大正", true));
                    replaceDateStrings.Add("m", new KeyValuePair<string, bool>("明治", true));
                    if (replaceTimeStrings != null)
                    {
                        // '?? 99/99/99' is 11 characters; adding the space gives 12.
                        replaceTimePosition += 12;
                    }
                    break;
                case DateFormatTypes.JapaneseCalenderEraEnglishNameFormat:
                    // 元号英字表記/4桁表示/00/00
                    dateTimeFormatInfo.Calendar = new JapaneseCalendar();
                    // The era letter is not part of this format; the formatting methods prepend
                    // it, and the '.' follows it as literal text.
                    dateTimeFormat = ".yy年MM月dd日";
                    DateMask = ">?.99年99月99日" + timemask;
                    yearformat = "gg yy年";
                    yearmonthformat = "gg yy年MM月";
                    this.isEraEnglishName = true;
                    if (replaceTimeStrings != null)
                    {
                        // 12 equals the characters of '>?.99年99月99日' after its leading '>', plus
                        // the space.
                        replaceTimePosition += 12;
                    }
                    break;
                case DateFormatTypes.JapaneseCalenderEraEnglishNameShortFormat:
                    // 元号英字表記/2桁表示/00/00
                    dateTimeFormatInfo.Calendar = new JapaneseCalendar();
                    dateTimeFormat = ".yy/MM/dd";
                    DateMask = ">?.99/99/99" + timemask;
                    yearformat = "gg yy";
                    yearmonthformat = "gg yy/MM";
                    this.isEraEnglishName = true;
                    if (replaceTimeStrings != null)
                    {
                        // 11 equals the characters of '>?.99/99/99' after '>', plus the space.
                        replaceTimePosition += 11;
                    }
                    break;
                case DateFormatTypes.None:
                    // With no date, dateTimeFormat stays null and no offset is added;
                    // concatenating null with timeformat yields the time format alone.
                    DateMask = timemask;
                    break;
                case DateFormatTypes.MMddyyyy:
                    // 西暦/4桁表示/00/00
                    dateTimeFormatInfo.Calendar = new GregorianCalendar();
                    dateTimeFormat = "MM/dd/yyyy";
                    DateMask = "99/99/9999"  +timemask;
                    yearformat = "yyyy";
                    yearmonthformat = "yyyy/MM";

                    if (replaceTimeStrings != null)
                    {
                        // '99/99/9999' is 10 characters plus the space.
                        replaceTimePosition += 11;
                    }
                    break;
                case DateFormatTypes.USEnglish:
                    // 西暦/4桁表示/英語表記/00 00,0000
                    dateTimeFormatInfo.Calendar = new GregorianCalendar(GregorianCalendarTypes.USEnglish);
                    dateTimeFormat = "MMM dd,yyyy";
                    DateMask = ">?<?? 99,9999" + timemask;
                    yearformat = "yyyy";
                    yearmonthformat = "MMM yyyy";
                    this.replaceDatePosition = 0;
                    // The month name occupies the first three displayed characters.
                    this.replaceDateLength = 3;
                    replaceDateStrings = new Dictionary<String, KeyValuePair<string, bool>>();
                    // Some keys are longer than one letter so months with the same initial can be
                    // told apart. The flag is false exactly for J, M, A and Ju, the keys that
                    // begin another key (Ju/Jul, May, Au, Jul).
                    replaceDateStrings.Add("J", new KeyValuePair<string, bool>("Jan", false));
                    replaceDateStrings.Add("F", new KeyValuePair<string, bool>("Feb", true));
                    replaceDateStrings.Add("M", new KeyValuePair<string, bool>("Mar", false));
                    replaceDateStrings.Add("A", new KeyValuePair<string, bool>("Apr", false));
                    replaceDateStrings.Add("May", new KeyValuePair<string, bool>("May", true));
                    replaceDateStrings.Add("Ju", new KeyValuePair<string, bool>("Jun", false));
                    replaceDateStrings.Add("Jul", new KeyValuePair<string, bool>("Jul", true));
                    replaceDateStrings.Add("Au", new KeyValuePair<string, bool>("Aug", true));
                    replaceDateStrings.Add("S", new KeyValuePair<string, bool>("Sep", true));
                    replaceDateStrings.Add("O", new KeyValuePair<string, bool>("Oct", true));
                    replaceDateStrings.Add("N", new KeyValuePair<string, bool>("Nov", true));
                    replaceDateStrings.Add("D", new KeyValuePair<string, bool>("Dec", true));

                    if (replaceTimeStrings != null)
                    {
                        // 12 equals '>?<?? 99,9999' without its '>' and '<' (11 characters), plus
                        // the space.
                        replaceTimePosition += 12;
                    }


                    break;
                default:
                    // Reached for any other date type. A culture whose calendar is
                    // ThaiBuddhistCalendar keeps it, any other calendar is replaced with
                    // Gregorian, and both branches use the same formats.
                    if (dateTimeFormatInfo.Calendar is ThaiBuddhistCalendar)
                    {
                        dateTimeFormat = "yyyy/MM/dd";
                        DateMask = "9999/99/99" + timemask;
                        yearformat = "yyyy";
                        yearmonthformat = "yyyy/MM";
                    }
                    else
                    {
                        dateTimeFormatInfo.Calendar = new GregorianCalendar();
                        dateTimeFormat = "yyyy/MM/dd";
                        DateMask = "9999/99/99" + timemask;
                        yearformat = "yyyy";
                        yearmonthformat = "yyyy/MM";
                    }
                    if (replaceTimeStrings != null)
                    {
                        // '9999/99/99' is 10 characters plus the space.
                        replaceTimePosition += 11;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the first letter A–Z whose era, looked up through DateTimeFormatInfo.GetEra,
        /// equals the value's era in the current calendar. GetEra returns -1 for names it does not
        /// recognise, so such letters never match; if none matches, the result is empty.
        /// </summary>
        private string GetEnglishEraName(DateTime value)
        {
            var era = dateTimeFormatInfo.Calendar.GetEra(value);
            string eraNames = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            string result = "";
            for (int i = 0; i < eraNames.Length; i++)
            {
                if (dateTimeFormatInfo.GetEra(eraNames.Substring(i, 1)).Equals(era))
                {
                    result = eraNames.Substring(i, 1);
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Gives the full date-time text from the date format plus the time format, which already
        /// carries the separating space; null input gives an empty string. For example, English-era
        /// short with HHmm uses '.yy/MM/dd HH:mm', so a date in year 2 of an era matched to letter
        /// X gives 'X.02/05/01 09:30'.
        /// </summary>
        internal string GetFormatString(DateTime? datetime)
        {
            string result = string.Empty;
            if (datetime != null
                && dateTimeFormatInfo.Calendar is System.Globalization.JapaneseCalendar
                && isEraEnglishName == true)
            {
                {
                    // If no letter matched, the text begins with the literal '.'.
                    result = GetEnglishEraName(datetime.Value) + datetime.Value.ToString(dateTimeFormat + timeformat, dateTimeFormatInfo);
                }
            }
            else if (datetime != null)
            {
                result = datetime.Value.ToString(dateTimeFormat + timeformat, dateTimeFormatInfo);
            }
            return result;
        }
        /// <summary>
        /// Same as GetFormatString but without the time part.
        /// </summary>
        internal string GetDateFormatString(DateTime? datetime)
        {
            string result = string.Empty;
            if (datetime != null
                && dateTimeFormatInfo.Calendar is System.Globalization.JapaneseCalendar
                && isEraEnglishName == true)
            {
                {
                    result = GetEnglishEraName(datetime.Value) + datetime.Value.ToString(dateTimeFormat, dateTimeFormatInfo);
                }
            }
            else if(datetime != null)
            {
                result = datetime.Value.ToString(dateTimeFormat, dateTimeFormatInfo);
            }
            return result;
        }
        /// <summary>
        /// 書式に沿った曜日名を返す
        /// </summary>
        internal string GetDayName(DateTime? datetime)
        {
            string result = string.Empty;
            if (datetime != null)
            {
                // Uses the full weekday name from the copied culture, so its language follows the
                // current culture, not the chosen date type.
                result = datetime.Value.ToString("dddd", dateTimeFormatInfo);
            }
            return result;
        }
        /// <summary>
        /// 書式に沿った曜日名を返す
        /// </summary>
        internal string GetShortDayName(DateTime? datetime)
        {
            string result = string.Empty;
            if (datetime != null)
            {
                // Abbreviated weekday name from the same culture; null gives an empty string.
                result = datetime.Value.ToString("ddd", dateTimeFormatInfo);
            }
            return result;
        }

        /// <summary>
        /// 年
        /// </summary>
        internal string GetYear(DateTime datetime)
        {
            string result = datetime.ToString(yearformat, dateTimeFormatInfo);
            if (dateTimeFormatInfo.Calendar is System.Globalization.JapaneseCalendar)
            {
                // For the Japanese calendar, the Gregorian year is appended using an en-US format;
                // for example, a date in 2020 yields the era-year text followed by ' (2020)'.
                result += string.Format(" ({0})", datetime.ToString("yyyy", new CultureInfo("en-US").DateTimeFormat));
            }
            return result;
        }
        /// <summary>
        /// 年月
        /// </summary>
        internal string GetYearMonth(DateTime datetime)
        {
            string result = datetime.ToString(yearmonthformat, dateTimeFormatInfo);
            if (dateTimeFormatInfo.Calendar is System.Globalization.JapaneseCalendar)
            {
                // The same parenthesised Gregorian year is appended after the era year and month.
                result += string.Format(" ({0})", datetime.ToString("yyyy", new CultureInfo("en-US").DateTimeFormat));
            }
            return result;
        }
    }
}
