namespace Fit.Windows.Presentation.Controls
{
    public enum ImagePositions
    {
        Left,
        Top,
        Right,
        Bottom
    }

    /// <summary>
    /// GotFocus shows the spin buttons only while the control has focus.
    /// </summary>
    public enum SpinButtonVisibilityType
    {
        Hidden,
        Visible,
        GotFocus
    }

    /// <summary>
    /// Selects how the date part is rendered; None hides it.
    /// </summary>
    public enum DateFormatTypes
    {
        /// <summary>
        /// カレンダー既定の形式
        /// </summary>
        Default,

        /// <summary>
        /// MM/dd/yyyy
        /// </summary>
        MMddyyyy,

        /// <summary>
        /// MM/dd/yyyy (U.S.English)
        /// </summary>
        USEnglish,

        /// <summary>
        /// 西暦年月日
        /// </summary>
        JapaneseCalenderEraFormat,

        /// <summary>
        /// 西暦年月日 (英語)
        /// </summary>
        JapaneseCalenderEraEnglishNameFormat,

        /// <summary>
        /// 西暦年月日(略記)
        /// </summary>
        JapaneseCalenderEraShortFormat,

        /// <summary>
        /// 西暦年月日 (英語)
        /// </summary>
        JapaneseCalenderEraEnglishNameShortFormat,

        /// <summary>
        /// 表示しない
        /// </summary>
        None        
    }

    public enum CalenderDispMode
    {
        Calender,
        Month
    }

    /// <summary>
    /// Selects how the time part is shown; tt is the AM/PM designator, at the start or end.
    /// </summary>
    public enum TimeFormatTypes
    {
        /// <summary>
        /// 表示しない
        /// </summary>
        None,

        /// <summary>
        /// 24H:mm
        /// </summary>
        HHmm,

        /// <summary>
        /// 24H:mm:ss
        /// </summary>
        HHmmss,

        /// <summary>
        /// tt hh:mm
        /// </summary>
        tthhmm,

        /// <summary>
        /// tt hh:mm:ss
        /// </summary>
        tthhmmss,

        /// <summary>
        /// hh:mm tt
        /// </summary>
        hhmmtt,

        /// <summary>
        /// hh:mm:ss tt
        /// </summary>
        hhmmsstt


    }

    /// <summary>
    /// Role of a calendar in range selection: single start, single end, or one calendar choosing
    /// many dates.
    /// </summary>
    public enum RangeSelectionCalenderMode
    {
        None,
        StartCalender,
        EndCalender,
        MultiSelectCalender
    }

}
