/*
 * Shows a modal WPF window that lets the user pick one printer name from
 * PrinterInfo.PrivilegedPrinters. The caller may set PrinterName before showing the window to
 * preselect it. On load the list is filled and the preset name or the default printer is selected,
 * falling back to the first entry. The OK button is enabled only while an item is selected. OK, or
 * a double-click on an item, writes the selection back into PrinterName and sets DialogResult to
 * true. Cancel sets it to false. Logger must be assigned before OK is pressed, because okBtn_Click
 * calls it directly.
 */
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Fit.Windows.Client.Print.Dialog.WPF
{
    /// <summary>
    /// プリンタ選択ダイアログ。利用できるプリンタの一覧から出力先を選びます。
    /// </summary>
    public partial class SelectPrinterDialog : Window
    {
        #region プロパティ
        /// <summary>
        /// 選択されたプリンタ名（表示前に設定するとそのプリンタを選択した状態で開く）
        /// </summary>
        public string PrinterName { get; set; }

        /// <summary>
        /// ロガー
        /// </summary>
        public ILogger Logger { get; set; }
        #endregion

        #region コンストラクタ
        public SelectPrinterDialog()
        {
            // Has to run before the assignments below, which touch controls that the XAML creates.
            InitializeComponent();

            // アイコン、表示文字列の設定
            this.Icon = Fit.Windows.Markup.IconConverter.GetImageFromIcon(Fit.Windows.Client.Properties.Resources.print, 16);
            this.Title = Client.Properties.Resources.Text_PrinterSelect;
            printerLabel.Content = Client.Properties.Resources.Text_Printer;
            okBtn.Content = Client.Properties.Resources.Text_OK;
            cancelBtn.Content = Client.Properties.Resources.Text_Cancel;
        }
        #endregion

        #region イベント
        /// <summary>
        /// Runs when the window is first shown, after construction, so a PrinterName the caller
        /// sets between construction and ShowDialog is seen here.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // プリンタ一覧
                printerList.ItemsSource = PrinterInfo.PrivilegedPrinters;

                // 指定されたプリンタ、無ければ通常使うプリンタを選択する
                string selected = String.IsNullOrEmpty(PrinterName) ? PrinterInfo.DefaultPrinter : PrinterName;
                // Assigning a name that is not in the list leaves SelectedItem null. For example,
                // a preset printer that was removed falls through to index 0 below.
                printerList.SelectedItem = selected;
                if (printerList.SelectedItem == null && printerList.Items.Count > 0)
                {
                    printerList.SelectedIndex = 0;
                }
                if (printerList.SelectedItem != null)
                {
                    printerList.ScrollIntoView(printerList.SelectedItem);
                }
            }
            catch (Exception ex)
            {
                // Errors while listing printers are logged and swallowed, so the dialog still
                // opens, possibly with an empty list.
                ExceptionLog.detailLog(Logger, ex);
            }
            // Sits outside the try so that the OK button state matches the selection even when
            // loading failed. With an empty list OK stays disabled.
            okBtn.IsEnabled = (printerList.SelectedItem != null);
        }

        private void printerList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            okBtn.IsEnabled = (printerList.SelectedItem != null);
        }

        /// <summary>
        /// A double-click only acts as OK when something is selected, so clicking empty list space
        /// does nothing.
        /// </summary>
        private void printerList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (printerList.SelectedItem != null)
            {
                okBtn_Click(sender, e);
            }
        }

        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            // 選択されたプリンタ名を返す
            PrinterName = (string)printerList.SelectedItem;
            Logger.Debug(String.Format("SelectPrinterDialog: PrinterName=[{0}]", PrinterName));
            // In WPF, setting DialogResult on a modal window closes it, and ShowDialog returns
            // this value.
            this.DialogResult = true;
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window with false and leaves PrinterName unchanged.
            this.DialogResult = false;
        }
        #endregion
    }
}
