/*
 * Runs a print dialog window in which the user picks one of PrinterInfo.PrivilegedPrinters,
 * chooses all pages or a typed page list, and can open the driver's settings window. Window_Loaded
 * fills and sorts the printer list, shows the selected printer's details and creates
 * _DmPrinterSettings. The properties button sends BufferDevMode through that object and stores the
 * edited copy back; changing the printer discards it. The OK button checks the printer name and
 * parses the page text into a sorted PrintPages array bounded by EndPages. Exceptions caught in
 * the handlers are kept in Exception and close the window with a false DialogResult.
 */
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace Fit.Windows.Client.Print.Dialog.WPF
{
    /// <summary>
    /// PrintDialogEx.xaml 的交互逻辑
    /// </summary>
    public partial class PrintDialogEx : Window
    {
        #region "属性"
        /// <summary>
        /// 是否可使用打印机选择
        /// </summary>
        public bool IsUsePrinterSelect { get; set; }

        /// <summary>
        /// 是否使用Driver打印设置
        /// </summary>
        public bool IsUseDriverSettings { get; set; }

        /// <summary>
        /// 打印机设置
        /// </summary>
        public PrinterSettings PrinterSettings { get; set; }

        /// <summary>
        /// 打印页设置
        /// </summary>
        public int[] PrintPages { get; private set; }

        /// <summary>
        /// 最大页数
        /// </summary>
        public int EndPages { get; set; }

        /// <summary>
        /// 打印数据
        /// </summary>
        public IPrintData[] PrintDatas { get; set; }

        /// <summary>
        /// 打印机选择
        /// </summary>
        private string _SelectedPrinterName;

        /// <summary>
        /// Created in Window_Loaded from Logger, Profile and PrintProperties, so those must be set
        /// before the window loads; only propertiesBtn_Click uses it.
        /// </summary>
        private DmPrinterSettings _DmPrinterSettings;

        /// <summary>
        /// 纸盒模式
        /// </summary>
        public int TrayMode { get; set; }

        /// <summary>
        /// 打印设置信息
        /// </summary>
        public Byte[] BufferDevMode { get; set; }

        /// <summary>
        /// 错误记录
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// 用户配置文件
        /// </summary>
        public WinProfile Profile { get; set; }

        /// <summary>
        /// 打印参数
        /// </summary>
        public IDictionary PrintProperties { get; set; }

        /// <summary>
        /// 异常信息
        /// </summary>
        public Exception Exception{get;private set;}
        #endregion

        #region "构造函数"
        public PrintDialogEx()
        {
            InitializeComponent();

            // 设置图标
            this.Icon = Fit.Windows.Markup.IconConverter.GetImageFromIcon(Fit.Windows.Client.Properties.Resources.print, 16);

            // Starts from the system default printer; the overload below replaces it only with a
            // non-empty name.
            _SelectedPrinterName = PrinterInfo.DefaultPrinter;
        }

        public PrintDialogEx(string selectedPrinterName):this()
        {
            if (!String.IsNullOrEmpty(selectedPrinterName))
                _SelectedPrinterName = selectedPrinterName;
        }
        #endregion

        #region "WPF方法"
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // 去掉窗体图标
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            // The window handle exists only from OnSourceInitialized on, so the frame is changed
            // here. An extended-style bit is added to the current value, and SetWindowPos with
            // SWP_FRAMECHANGED redraws the frame with it while keeping size, position and z-order.
            // Sending WM_SETICON with a null icon then clears the icon.
            int oldValue = Win32Wrapper.GetWindowLong(hwnd, Win32Wrapper.GWL_EXSTYLE);
            Win32Wrapper.SetWindowLong(hwnd, Win32Wrapper.GWL_EXSTYLE, oldValue | 0x00000001);
            Win32Wrapper.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, Win32Wrapper.SWP_FRAMECHANGED | Win32Wrapper.SWP_NOMOVE | Win32Wrapper.SWP_NOZORDER | Win32Wrapper.SWP_NOSIZE);
            Win32Wrapper.SendMessage(hwnd, Win32Wrapper.WM_SETICON, IntPtr.Zero, IntPtr.Zero);
        }
        #endregion

        #region "button事件"
        /// <summary>
        /// A printer missing from the privileged list raises an exception that the catch turns into
        /// Exception plus DialogResult false, which closes the window. With a page list chosen, an
        /// invalid list shows a message and leaves the window open for correction; a valid one is
        /// sorted and closes the window with true.
        /// </summary>
        private void okBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bool IsFind = false;
                bool ps = true;

                // 查找
                foreach (string s in PrinterInfo.PrivilegedPrinters)
                {
                    if (s.Equals((string)nameCombo.SelectedValue))
                    {
                        IsFind = true;
                        break;
                    }
                }

                // 设定
                if (IsFind)
                {
                    IsUseDriverSettings = settingsCheck.IsChecked.Value;

                    if (pagesRadio.IsChecked.Value == true)
                    {
                        // PrintPages is assigned before the status is checked, so after an invalid
                        // entry it can hold a partial list or null.
                        PrintPages = GetPrintPageNo(pagesBox.Text, out ps);
                        if (ps == true)
                        {
                            if (PrintPages != null && PrintPages.Length > 0)
                            { 
                                // Sorting puts pages in ascending order but keeps duplicates:
                                // entering 5,2,2 gives 2,2,5.
                                Array.Sort(PrintPages); 
                                this.DialogResult = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show(this, Client.Properties.Resources.Text_ErrorMsg_PagesRange, Client.Properties.Resources.Text_ErrorMsg_PrintSettings, MessageBoxButton.OK, MessageBoxImage.Error);
                            pagesBox.Focus();
                        }
                    }
                    else
                    {
                        this.DialogResult = true;
                    }
                }
                else
                {
                    // 输入打印名称不正确
                    throw new Exception(Client.Properties.Resources.Text_ErrorMsg_PrinterNameInvalid);
                }
            }
            catch (Exception ex)
            {
                Exception = ex;
                this.DialogResult = false;
            }
        }

        private void cancelBtn_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Picks the page whose EMF header goes to the driver settings. That is the smallest page
        /// of a typed list, or the first page when all pages are chosen. An unreadable list shows
        /// the same message as the OK button and opens nothing.
        /// </summary>
        private void propertiesBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int currentPageNo = 0;
                bool ps = true;
                if (allRadio.IsChecked.Value == false)
                {
                    int[] pageNos = GetPrintPageNo(pagesBox.Text, out ps);
                    if (pageNos != null && pageNos.Length > 0)
                    {
                        Array.Sort(pageNos);
                        currentPageNo = pageNos[0];
                    }
                }
                if (ps == true)
                { 
                    IntPtr phPrinter = IntPtr.Zero;
                     Win32Wrapper.PRINTER_DEFAULTS pPrinterDefault = new Win32Wrapper.PRINTER_DEFAULTS(  );

                    // If the printer cannot be opened, the error is only logged with its Win32
                    // code and no settings window appears.
                    Win32Wrapper.OpenPrinter(nameCombo.Text, out phPrinter, ref pPrinterDefault);
                    if (phPrinter == IntPtr.Zero)
                    {
                        Logger.Error(String.Format("[OpenPrinter({0})] Error Code=[{1}]", nameCombo.Text, Marshal.GetLastWin32Error()), new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error()));
                    }
                    else
                    { 
                        // 对话框窗体
                        IntPtr hwnd = new WindowInteropHelper(this).Handle;
                        // The stored device mode goes in by reference and the driver's result
                        // replaces BufferDevMode, so repeated clicks start from the last edit.
                        var inBufferDevMode = BufferDevMode;
                        byte[] outBufferDevMode = default(byte[]);
                        // Converts the one-based page number to an index into PrintDatas: page 3
                        // becomes index 2, while 0 (no page chosen) stays 0.
                        if (currentPageNo > 0) currentPageNo--;
                        // whereValueLabel holds the port name set by ViewPrinterInfo. The
                        // PrintDatas item at the chosen index must be an Emf, or the cast throws
                        // into the catch.
                        _DmPrinterSettings.SetDeviceModeStructureEx(IntPtr.Zero, ((Emf)PrintDatas[currentPageNo]).Header, phPrinter, nameCombo.Text, ref inBufferDevMode, out outBufferDevMode, (string)whereValueLabel.Content, TrayMode, settingsCheck.IsChecked.Value, true, hwnd);
                        BufferDevMode = outBufferDevMode;

                        Win32Wrapper.ClosePrinter(phPrinter);
                    }
                }
                else
                {
                    MessageBox.Show(this, Client.Properties.Resources.Text_ErrorMsg_PagesRange, Client.Properties.Resources.Text_ErrorMsg_PrintSettings, MessageBoxButton.OK, MessageBoxImage.Error);
                    pagesBox.Focus();
                }
            }
            catch (Exception ex)
            {
                Exception = ex;
                this.DialogResult = false;
            }
        }
        #endregion > "button事件" <

        #region "界面事件"
        /// <summary>
        /// 对应指定的页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pagesRadio_Checked(object sender, RoutedEventArgs e)
        {
            pagesBox.IsEnabled = true;
        }

        /// <summary>
        /// 通知对<see cref="P:System.Windows.Controls.Primitives.ToggleButton.IsChecked"/> 属性所做的值更改。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pagesRadio_Unchecked(object sender, RoutedEventArgs e)
        {
            pagesBox.IsEnabled = false;
        }

        private void settingsCheck_Checked(object sender, RoutedEventArgs e)
        {
            propertiesBtn.IsEnabled = true;
        }

        private void settingsCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            propertiesBtn.IsEnabled = false;
        }

        #region "WPF方法"
        /// <summary>
        /// Runs once the handle exists, so SetWindowStyle can edit the system menu. The properties
        /// button starts disabled and is enabled only by checking driver settings.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // 窗体大小不可调整
            this.ResizeMode = ResizeMode.NoResize;
            // 设定菜单样式
            SetWindowStyle();
            // 设定被选择的打印机, 设定打印机选择框状态
            SetPrinterValue();
            // 设定使用全部打印页
            allRadio.IsChecked = true;
            // 将对应指定的页，单选按钮设置为 未选中
            pagesRadio.IsChecked = false;
            // 对应指定的页，设置为编辑不可
            pagesBox.IsEnabled = false;
            // 使用驱动程序设定按钮设置为 使不可编辑
            propertiesBtn.IsEnabled = false;
            // 编辑状态设定
            nameCombo.IsEnabled = this.IsUsePrinterSelect;
             _DmPrinterSettings = new DmPrinterSettings(Logger, Profile, PrintProperties );
        }
        #endregion

        #region "共通方法"
        #region "Combo事件"
        /// <summary>
        /// 选择打印机
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nameCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox=(ComboBox)sender;
                // RemovedItems is non-empty only when a previous printer was selected. A device
                // mode edited for one printer is therefore dropped on a switch, while the first
                // selection keeps any BufferDevMode the caller supplied.
                if (e.RemovedItems.Count > 0) BufferDevMode= null;
                ViewPrinterInfo(((string)(comboBox.SelectedItem)));
            }
            catch (Exception ex)
            {
                Exception = ex; 
                // The check avoids assigning false again when an earlier failure has already set
                // it.
                if (this.DialogResult != false) this.DialogResult = false;
            }
        }
        #endregion

        #region "打印机信息"
        /// <summary>
        /// 设定打印机值
        /// </summary>
        private void SetPrinterValue()
        {
            try
            {
                // 设定打印机选择一览
                nameCombo.ItemsSource= PrinterInfo.PrivilegedPrinters;
                // 打印机选择一览
                CollectionView printerView = GetCollectionView();

                // 排序
                printerView.SortDescriptions.Clear();
                // The property path "." sorts by the printer name strings themselves, in ascending
                // order.
                printerView.SortDescriptions.Add(new SortDescription(".", ListSortDirection.Ascending));

                // 设定打印机选择框选择值
                printerView.MoveCurrentTo(_SelectedPrinterName);
                // Synchronizing makes the combo box select whatever MoveCurrentTo made current, so
                // the preselected printer shows in it.
                nameCombo.IsSynchronizedWithCurrentItem = true;
                // 设定打印机信息
                ViewPrinterInfo(_SelectedPrinterName);
                cancelBtn.Content = Client.Properties.Resources.Text_Cancel;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取打印机选择一览
        /// </summary>
        /// <returns></returns>
        private CollectionView GetCollectionView()
        {
            Debug.Assert(nameCombo != null);
            return (CollectionView)nameCombo.Items;
        }

        /// <summary>
        /// 设定打印机信息
        /// </summary>
        /// <param name="printerName"></param>
        private void ViewPrinterInfo(string printerName)
        {
            try
            {
                // Reads the level-2 printer information and fills the four value labels from its
                // status, driver name, port name and comment. The combo box tooltip is left
                // unchanged when the name is empty.
                Win32Wrapper.PRINTER_INFO_2 prninfo = PrinterInfo.GetPrinterInfo(printerName);
                string status = PrinterInfo.GetStatusMessage(prninfo.Status);
                string type = prninfo.pDriverName;
                string where = prninfo.pPortName;
                string comment = prninfo.pComment;

                // 状态
                SetLabelControl(statusValueLabel, status, true);
                // 类型
                SetLabelControl(typeValueLabel, type, true);
                // 场所
                SetLabelControl(whereValueLabel, where, true);
                // 备注
                SetLabelControl(commentValueLabel, comment, true);

                // 打印机名称
                if (!string.IsNullOrEmpty(printerName))
                {
                    nameCombo.ToolTip = printerName;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 设定标签内容
        /// </summary>
        /// <param name="label"></param>
        /// <param name="value"></param>
        /// <param name="isToolTip"></param>
        private void SetLabelControl(Label label, string value, bool isToolTip)
        {

            // 是否表示工具提示
            label.ToolTip = null;
            // The tooltip is cleared first so a tooltip from the previously shown printer never
            // lingers when the new value is empty.
            if (isToolTip)
            {
                if (!String.IsNullOrEmpty(value)) label.ToolTip = value;
            }
            // 状态赋值
            label.Content = value;
        }


        /// <summary>
        /// 取得打印页
        /// </summary>
        /// <param name="pages"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private int[] GetPrintPageNo(string pages, out bool status)
        {
            // Parses comma-separated pages and ranges into a list in input order; with EndPages
            // 10, "1,3-5" yields 1,3,4,5. Status turns false and parsing stops on a part that
            // starts with "-" or is "0", a range starting below 1 or ending before its start, a
            // non-number, or a page above EndPages. Pages added before that point stay in the
            // returned array. A range piece that Convert.ToInt32 cannot read, such as "a-3" or
            // "3-", lands in the catch and returns null.
            List<int> aryPage = new List<int>();
            status = true;
            try
            {
                string[] printPages = pages.Split(',');
                for (int i = 0; i < printPages.Length; i++)
                {
                    if (printPages[i].Trim().StartsWith("-") || printPages[i].Trim().Equals("0"))
                    {
                        status = false;
                        break;
                    }
                    else if (printPages[i].Contains("-"))
                    {
                        string[] range = printPages[i].Split('-');
                        int start = Convert.ToInt32(range[0].Trim());
                        int end = 0;
                        if (start <= 0)
                        {
                            status = false;
                            break;
                        }
                        // A range uses only its first and last pieces, so "2-4-6" covers 2 to 6.
                        // end holds the page count minus one: "3-5" gives end 2 and adds 3, 4, 5.
                        if (range.Length > 1) end = Convert.ToInt32(range[range.Length - 1].Trim()) - start;
                        if (end < 0)
                        {
                            status = false;
                            break;
                        }
                        for (int j = 0; j <= end; j++)
                        {
                            // With EndPages 10, "8-12" adds 8, 9 and 10, then stops with status
                            // false at 11.
                            if ((start + j) <= EndPages) { aryPage.Add(start + j); } else { status = false; break; }
                        }
                    }
                    else
                    {
                        int page = 0;
                        // Empty parts, from an empty box or a trailing comma, fail TryParse and
                        // make the whole list invalid.
                        if (!int.TryParse(printPages[i].Trim(), out page))
                        {
                            status = false;
                            break;
                        }
                        else
                        {
                            if (page <= EndPages) { aryPage.Add(page); } else { status = false; break; }
                        }
                    }
                }
            }
            catch
            {
                status = false;
                return null;
            }
            return aryPage.ToArray();
        }
        #endregion

        #region "窗体相关"
        /// <summary>
        ///  设定窗体样式
        /// </summary>
        private void SetWindowStyle()
        {
            // Settings
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            IntPtr hmenu = Win32Wrapper.GetSystemMenu(hwnd, false);// Get system menu 
            // The separator is removed by position first, using the count read just before,
            // because the later removals would shift positions. The restore, minimize, maximize
            // and size commands are then removed by ID, and DrawMenuBar redraws the frame.
            int menuCount = Win32Wrapper.GetMenuItemCount(hmenu);
            Win32Wrapper.RemoveMenu(hmenu, (uint)(menuCount - 2), Win32Wrapper.MF_BYPOSITION | Win32Wrapper.MF_REMOVE);// Remove separator

            Win32Wrapper.RemoveMenu(hmenu, Win32Wrapper.SC_RESTORE, Win32Wrapper.MF_REMOVE);// Restore
            Win32Wrapper.RemoveMenu(hmenu, Win32Wrapper.SC_MINIMIZE, Win32Wrapper.MF_REMOVE);// Minimize
            Win32Wrapper.RemoveMenu(hmenu, Win32Wrapper.SC_MAXIMIZE, Win32Wrapper.MF_REMOVE);// Maximize
            Win32Wrapper.RemoveMenu(hmenu, Win32Wrapper.SC_SIZE, Win32Wrapper.MF_REMOVE);// unable to resize 

            Win32Wrapper.DrawMenuBar(hwnd);
        }
        #endregion
        #endregion
        #endregion
    }
}
