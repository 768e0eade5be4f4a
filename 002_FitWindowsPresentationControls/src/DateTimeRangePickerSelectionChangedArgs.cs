namespace Fit.Windows.Presentation.Controls
{
    using System;

    /// <summary>
    /// DateTimeRangePickerSelectionChangedArgs
    /// </summary>
    public class DateTimeRangePickerSelectionChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets the start date.
        /// </summary>
        /// <value>The start date.</value>
        public DateTime? StartDate { get; private set; }

        /// <summary>
        /// Gets the end date.
        /// </summary>
        /// <value>The end date.</value>
        public DateTime? EndDate { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTimeRangePickerSelectionChangedArgs"/> class.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        public DateTimeRangePickerSelectionChangedArgs(DateTime? startDate, DateTime? endDate)
        {
            // Values are captured when the event is raised, so they hold the picker's StartDate
            // and EndDate at that moment.
            this.StartDate = startDate;
            this.EndDate = endDate;
        }
    }
}
