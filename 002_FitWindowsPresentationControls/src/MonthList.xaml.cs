using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Fit.Windows.Presentation.Controls
{
    /// <summary>
    /// The year page of the calendar: the twelve months of one year in 4 columns by 3 rows, on a
    /// 210 x 180 page that matches the zoom offsets in Calender.
    /// </summary>
    public partial class MonthList : UserControl
    {
        private static readonly string[] monthNames =
        {
            Properties.Resources.Text_Month_1, Properties.Resources.Text_Month_2, Properties.Resources.Text_Month_3,
            Properties.Resources.Text_Month_4, Properties.Resources.Text_Month_5, Properties.Resources.Text_Month_6,
            Properties.Resources.Text_Month_7, Properties.Resources.Text_Month_8, Properties.Resources.Text_Month_9,
            Properties.Resources.Text_Month_10, Properties.Resources.Text_Month_11, Properties.Resources.Text_Month_12
        };

        private DateTime selectedDate;

        /// <summary>
        /// The first day of the month that was clicked last. Before any click it is the first day
        /// of the shown month.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return selectedDate; }
        }

        public event EventHandler SelectionMonthChanged;

        /// <param name="current">Its year is the one shown.</param>
        /// <param name="selected">Its month is marked when it falls in the shown year.</param>
        /// <param name="formater">The calendar's formatter. The month names come from the resources.</param>
        public MonthList(DateTime current, DateTime? selected, CalenderDateTimeFormater formater)
        {
            InitializeComponent();
            selectedDate = new DateTime(current.Year, current.Month, 1);

            for (int month = 1; month <= 12; month++)
            {
                var item = new ListBoxItem();
                item.Content = monthNames[month - 1];
                item.DataContext = new DateTime(current.Year, month, 1);
                item.HorizontalContentAlignment = HorizontalAlignment.Center;
                item.VerticalContentAlignment = VerticalAlignment.Center;
                // The preview event comes before the ListBox's own click selection, so a click on
                // the month that is already marked still counts.
                item.PreviewMouseDown += Month_MouseDown;
                listboxMonth.Items.Add(item);

                if (selected.HasValue && selected.Value.Year == current.Year && selected.Value.Month == month)
                {
                    listboxMonth.SelectedItem = item;
                }
            }
        }

        private void Month_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton.Equals(MouseButtonState.Pressed))
            {
                selectedDate = (DateTime)((ListBoxItem)sender).DataContext;
                if (SelectionMonthChanged != null)
                {
                    SelectionMonthChanged(this, new EventArgs());
                }
            }
            e.Handled = true;
        }
    }
}
