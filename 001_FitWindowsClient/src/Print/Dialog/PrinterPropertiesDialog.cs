/*
 * Shows a printer driver's document properties window for the printer named in PrinterSettings.
 * When the user confirms with OK, it copies the edited device mode back into those settings.
 * ShowDialog opens a printer handle into _Handle, passes the owner window's handle and the
 * settings to ShowProperties, and then closes the handle. ShowProperties reads that shared handle,
 * so it depends on Open having succeeded first. Owner and PrinterSettings must both be set before
 * ShowDialog is called.
 */
using System;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Fit.Windows.Client.Print.Dialog
{
    /// <summary>
    /// Printers属性对话框 
    /// </summary>
    class PrinterPropertiesDialog
    {
        /// <summary>
        /// 停靠显示对话框的窗体
        /// </summary>
        private Window _Owner;
        /// <summary>
        /// 停靠显示对话框的窗体
        /// </summary>
        public Window Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }

        private PrinterSettings _PrinterSettings;
        /// <summary>
        /// 打印机设置
        /// </summary>
        public PrinterSettings PrinterSettings
        {
            get { return _PrinterSettings; }
            set { _PrinterSettings = value; }
        }

        /// <summary>
        /// 打印机句柄
        /// </summary>
        private IntPtr _Handle = IntPtr.Zero;

        public PrinterPropertiesDialog()
        { }

        /// <summary>
        /// Opens the printer named in the settings. A call that reports success but yields a zero
        /// handle counts as failure, and every failure resets _Handle to zero so IsOpened stays
        /// accurate.
        /// </summary>
        private bool Open()
        {
            if (Win32Wrapper.OpenPrinter(_PrinterSettings.PrinterName, out _Handle, IntPtr.Zero) && _Handle != IntPtr.Zero)
                return true;
            _Handle = IntPtr.Zero;
            return false;
        }

        private bool IsOpened { get { return _Handle != IntPtr.Zero; } }

        private void Close()
        {
            if (IsOpened)
                Win32Wrapper.ClosePrinter(_Handle);
        }

        /// <summary>
        /// Returns false only when the size query reports zero or the sized GetPrinter call fails.
        /// A user who cancels the driver window still gets true, and ps is then left unchanged.
        /// </summary>
        public bool ShowProperties(IntPtr hwnd, PrinterSettings ps)
        {
            uint nsize;


            // 获取所需缓冲区大小
            Win32Wrapper.GetPrinter(_Handle, 2, IntPtr.Zero, 0, out nsize);
            // The first GetPrinter call passes no buffer, so it only reports in nsize how many
            // bytes the level-2 printer information needs.
            if (nsize == 0)
                return false;


            IntPtr printerInfoBuffer = IntPtr.Zero;
            IntPtr devModeOut = IntPtr.Zero;
            IntPtr currentDevMode = IntPtr.Zero;
            IntPtr hDevMode = IntPtr.Zero;
            try
            {
                // 分配非托管内存
                printerInfoBuffer = Marshal.AllocHGlobal((int)nsize);
                // 获取打印机设备模式
                hDevMode = ps.GetHdevmode(ps.DefaultPageSettings);
                // The settings' device mode arrives as a global memory handle, which must be
                // locked to get a pointer to its contents.
                currentDevMode = Win32Wrapper.GlobalLock(hDevMode);
                // 获取打印信息
                if (!Win32Wrapper.GetPrinter(_Handle, 2, printerInfoBuffer, nsize, out nsize))
                    return false;
                // 获取打印信息2
                Win32Wrapper.PRINTER_INFO_2 printerInfo = (Win32Wrapper.PRINTER_INFO_2)Marshal.PtrToStructure(printerInfoBuffer, typeof(Win32Wrapper.PRINTER_INFO_2));
                // 将当前的设备模式设置到打印信息内
                printerInfo.pDevMode = currentDevMode;

                // 显示打印机属性对话框
                devModeOut = Marshal.AllocHGlobal(Win32Wrapper.DocumentProperties(hwnd, _Handle, ps.PrinterName, IntPtr.Zero, IntPtr.Zero, 0));
                // The first DocumentProperties call, with mode 0, returns the size that devModeOut is
                // allocated with. This call starts from the current device mode, shows the driver
                // window and writes the result into devModeOut. The result is copied into ps only on
                // IDOK.
                int iresult = Win32Wrapper.DocumentProperties(hwnd, _Handle, ps.PrinterName, devModeOut, printerInfo.pDevMode, Win32Wrapper.DM_IN_BUFFER | Win32Wrapper.DM_OUT_BUFFER | Win32Wrapper.DM_IN_PROMPT);
                if (iresult == Win32Wrapper.IDOK)
                    ps.SetHdevmode(devModeOut);

            }
            finally
            {
                if (printerInfoBuffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(printerInfoBuffer);
                if (devModeOut != IntPtr.Zero)
                    Marshal.FreeHGlobal(devModeOut);
                // hDevMode belongs to this method once GetHdevmode returns it, so it is unlocked
                // and freed here whether the user confirmed, cancelled or an exception was thrown.
                if (hDevMode != IntPtr.Zero)
                {
                    Win32Wrapper.GlobalUnlock(hDevMode);
                    Win32Wrapper.GlobalFree(hDevMode);
                }
            }
            return true;
        }

        public bool? ShowDialog()
        {
            bool? rs;

            // If the printer cannot be opened, no window is shown and false is returned. Otherwise
            // the finally block closes the handle even when ShowProperties throws.
            if (Open())
            {
                try
                {
                    rs = ShowProperties(new WindowInteropHelper(Owner).Handle, _PrinterSettings);
                }
                finally
                {
                    Close();
                }
            }
            else
            {
                return false;
            }
            return rs;
        }
    }
}
