/*
 * Holds the state and helpers shared by print jobs. The constructor reads the printer name,
 * document name, traymap profile and page list from the properties dictionary. The WPF dialog path
 * can then replace the printer, the pages, the driver-setting flag and the DEVMODE buffer.
 * ShowWpfPrintDialog decides whether a dialog is needed, and runs ShowWpfDialog on the WPF UI
 * thread when the caller is on another thread. Subclasses implement ExecutePrint, AbortPrint and
 * Dispose, and report through the shared _ClientPrintEventArgs; the rest are paper and tray lookup
 * tables plus conversion, rounding, Win32 error text and logging helpers.
 */
using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Threading;
using System.Drawing.Printing;
using System.Collections.Generic;

using Fit.Windows.Data;
using Fit.Windows.Data.Types;
using Fit.Windows.Client.Util;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Print.Dialog.WPF;

namespace Fit.Windows.Client.Print
{
    /// <summary>
    /// PrintJobのベースオブジェクトです。
    /// </summary>
    public abstract class PrintJobBase : IPrintJob
    {
        /// <summary>
        /// ロガーを取得します。
        /// </summary>
        public ILogger Logger
        {
            get;
            private set;
        }

        /// <summary>
        /// 印刷ジョブIDを保持する。
        /// </summary>
        public static int PrintJobID
        {
            // Static, so one value is shared by every job in the process; RawPrintJob.Print stores
            // the spooler job ID here after StartDocPrinter, and PrintPage reads it back to query
            // that job's status.
            get;
            internal set;
        }

        #region Variable
        private delegate void PrintDialogDelegate();

        /// <summary>
        /// Result object that the constructor seeds with the printer and document names; the print
        /// methods fill in status, code, exception, sizes and pages, and ExecutePrint returns it.
        /// </summary>
        internal ClientPrintEventArgs     _ClientPrintEventArgs = new ClientPrintEventArgs();
        protected IDictionary             _Properties;
        /// <summary>
        /// Starts as the OutputPrinterName property or the default printer; ShowWpfDialog
        /// overwrites it with the printer chosen in the dialog.
        /// </summary>
        internal string                   _OutputPrinterName;
        internal string                   _DocumentName;
        internal bool                     _IsUseDriverSettings;
        /// <summary>
        /// Page numbers from the PrintPages property, sorted ascending, or from the dialog; when it
        /// is null, pages are numbered by position instead.
        /// </summary>
        internal int[]                    _PrintPages;
        /// <summary>
        /// Settings read from traymap.ini; when loading fails it stays the WinProfile built with no
        /// file.
        /// </summary>
        protected WinProfile              _Profile;

        /// <summary>
        /// Copied from the dialog after it closes.
        /// </summary>
        internal byte[]                   _BufferDevMode;
        internal EmfHeader                _PreviousEmfHeader;

        internal int                      _TrayMode;

        /// <summary>
        /// Width and height pairs, one row per size named in the trailing comments;
        /// _PaperSizeXYTableMM lists the same sizes in the same row order.
        /// </summary>
        internal static readonly int[][] _PaperSizeXYTable = new int[][]
        {
            new int[]{394,583},     // _5x7
            new int[]{583,827},     // A5
            new int[]{827,1169},    // A4
            new int[]{1169,1654},   // A3
            new int[]{717,1012},    // _5x6r
            new int[]{1012,1433},   // A5r
            new int[]{850,1100},    // Ltr
            new int[]{1500,1100},   // Ledger
            new int[]{1500,1100}    // Contin
        };

        internal static readonly int[][] _PaperSizeXYTableMM = new int[][]
        {
            new int[]{1000,1480},   // _5x7
            new int[]{1485,2100},   // A5
            new int[]{2100,2970},   // A4
            new int[]{2970,4200},   // A3
            new int[]{1820,2570},   // _5x6r
            new int[]{2570,3640},   // A5r
            new int[]{2150,2794},   // Ltr
            new int[]{3810,2794},   // Ledger
            new int[]{3810,2794}    // Contin
        };

        internal readonly int[] _PaperSizeChange = new int[]{0, 5, 2, 2, 2, 2};

        internal readonly double[] _PaperSizeChangeScale = new double[]{100, 88, 70, 67, 80, 50};

        /// <summary>
        /// Maps a size-table row index to a PaperKind; _ToPaperSizeTable maps the same indexes to
        /// this library's PaperSize values.
        /// </summary>
        internal static readonly PaperKind[] _ToPaperKindTable = new PaperKind[]
        {   PaperKind.JapanesePostcard, //_5x7
            PaperKind.A5,               //A5
            PaperKind.A4,               //A4
            PaperKind.A3,               //A3
            PaperKind.B5,               //_5x6r
            PaperKind.B4,               //A5r
            PaperKind.Letter,           //Ltr
            PaperKind.Ledger            //Ledger
        };

        internal static readonly Fit.Windows.Data.Types.PaperSize[] _ToPaperSizeTable = new Fit.Windows.Data.Types.PaperSize[]
        {   Fit.Windows.Data.Types.PaperSize.Postcard,      //_5x7
            Fit.Windows.Data.Types.PaperSize.A5,            //A5
            Fit.Windows.Data.Types.PaperSize.A4,            //A4
            Fit.Windows.Data.Types.PaperSize.A3,            //A3
            Fit.Windows.Data.Types.PaperSize.B5,            //_5x6r
            Fit.Windows.Data.Types.PaperSize.B4,            //A5r
            Fit.Windows.Data.Types.PaperSize.Letter,        //Ltr
            Fit.Windows.Data.Types.PaperSize.Continuous     //Ledger
        };

        /// <summary>
        /// Maps a tray index, in the order the trailing comments give, to a PaperSourceKind.
        /// </summary>
        internal readonly PaperSourceKind[] _ToPaperSrcKindTable = new PaperSourceKind[]
        {
            PaperSourceKind.AutomaticFeed,  // AutoSelect
            PaperSourceKind.Upper,          // Tray1
            PaperSourceKind.Middle,         // Tray2
            PaperSourceKind.Lower,          // Tray3
            PaperSourceKind.Manual          // Manual
        };
        #endregion

        #region ctor
        /// <summary>
        /// 新しいオブジェクトを生成します。
        /// </summary>
        /// <param name="properties">プロパティ</param>
        /// <param name="logger">ロガー</param>
        public PrintJobBase(IDictionary properties, ILogger logger)
        {
            _Properties = properties;

            Logger = logger;

            // 出力プリンタ名
            _OutputPrinterName = PrinterInfo.DefaultPrinter;
            // A missing key or an empty value keeps the default printer; a non-string value fails
            // the cast and throws out of the constructor.
            if (_Properties.Contains("OutputPrinterName") && !String.IsNullOrEmpty((string)_Properties["OutputPrinterName"]))
            {
                _OutputPrinterName = (string)_Properties["OutputPrinterName"];
            }
            _ClientPrintEventArgs.PrinterName = _OutputPrinterName;

            // 印刷ジョブの表示名
            _DocumentName = "Common/Client data";
            if (_Properties.Contains("DocumentName") && !String.IsNullOrEmpty((string)_Properties["DocumentName"]))
            {
                _DocumentName = (string)_Properties["DocumentName"];
            }
            _ClientPrintEventArgs.DocumentName = _DocumentName;

            // An empty profile is built first so that _Profile is never null, even if loading the
            // file below throws.
            _Profile = new WinProfile();
            try
            {
                // With no Traymap key the indexer gives null, so the path falls back to
                // traymap.ini beside the executing assembly.
                string strTraymapFilePath = (string)_Properties["Traymap"];
                if (String.IsNullOrEmpty(strTraymapFilePath))
                {
                    strTraymapFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "traymap.ini");
                }
                Logger.Debug(String.Format("Load traymap info from [{0}]", strTraymapFilePath));
                _Profile = new WinProfile(strTraymapFilePath);
            }
            catch (Exception)
            {
                // Any load failure is only logged, and the job goes on with the empty profile.
                Logger.Debug("'traymap.ini' is not found.");
            }
            // Printpages
            if (_Properties.Contains("PrintPages") && !String.IsNullOrEmpty((string)_Properties["PrintPages"]))
            {
                // Example: "3,1,2" parses to [3,1,2] and is sorted to [1,2,3]; "1,x" yields null,
                // so _PrintPages stays unset.
                int[] printpages = ParsePrintPages((string)_Properties["PrintPages"]);
                if (printpages != null)
                {
                    _PrintPages = printpages;
                    Array.Sort(_PrintPages);
                }
            }
        }
        #endregion

        #region Function
        /// <summary>
        /// WPF印刷ダイアログを表示する。
        /// </summary>
        /// <param name="printDatas">印刷データ保持オブジェクト</param>
        /// <param name="properties">プロパティ</param>
        public virtual bool ShowWpfPrintDialog(IPrintData[] printDatas, IDictionary properties)
        {
            // Returns true when no dialog is needed or the dialog was confirmed, and false for a
            // cancelled dialog or an unknown mode; properties must hold a PrintDialogMode under
            // "PrintDialogMode".
            bool isSuccess = true;

            switch ((PrintDialogMode)properties["PrintDialogMode"])
            {
                case PrintDialogMode.NotUsePrintDialog:
                    //nothing
                    break;
                case PrintDialogMode.EnableSelectPrinterDialog:
                case PrintDialogMode.DisableSelectPrinterDialog:
                    // Both dialog modes need at least one print data item, since the dialog's last
                    // page is taken from the array length.
                    if (printDatas.Length == 0)
                    {
                        throw new InvalidOperationException("ShowWpfPrintDialog");
                    }

                    Dispatcher dispatcher = null;
                    // Without a WPF Application the dialog is shown directly on the calling
                    // thread.
                    if (Application.Current != null)
                    {
                        dispatcher = Application.Current.Dispatcher;

                        // UIスレッド上で動作する場合
                        if (dispatcher.CheckAccess())
                        {
                            if(!ShowWpfDialog(printDatas, properties))
                            {
                                isSuccess = false;
                            }
                        }
                        // 別スレッド上で動作する場合
                        else
                        {
                            // Invoke blocks until the delegate has run on the UI thread, so
                            // isSuccess is already updated when the switch ends.
                            dispatcher.Invoke(DispatcherPriority.Normal, new PrintDialogDelegate(() =>
                            {
                                if (!ShowWpfDialog(printDatas, properties))
                                {
                                    isSuccess = false;
                                }

                            }));
                        }
                    }
                    else
                    {
                        if (!ShowWpfDialog(printDatas, properties))
                        {
                            isSuccess = false;
                        }
                    }
                    break;
                default:
                    isSuccess = false;
                    break;
            }

            return isSuccess;
        }

        /// <summary>
        /// Shows PrintDialogEx modally and, after it closes, copies its printer, driver-setting
        /// flag, page list and DEVMODE buffer into the fields that later printing reads.
        /// </summary>
        private bool ShowWpfDialog(IPrintData[] printDatas, IDictionary properties)
        {
            bool isSuccess = false;

            try
            {
                // DialogOwner may be null; the dialog then gets no owner and default placement.
                Window window = (Window)properties["DialogOwner"];

                // プリンタ選択ダイアログ活性
                PrintDialogMode dialogMode = (PrintDialogMode)properties["PrintDialogMode"];

                PrintDialogEx dialog = new PrintDialogEx(_OutputPrinterName);
                if (window != null)
                {
                    dialog.Owner = window;
                    dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }

                dialog.ShowInTaskbar = false;   // タスクバーには表示しない
                // Printer selection is on unless the mode is DisableSelectPrinterDialog.
                dialog.IsUsePrinterSelect = true;

                dialog.Topmost = true;

                if (dialogMode == PrintDialogMode.DisableSelectPrinterDialog)
                {
                    dialog.IsUsePrinterSelect = false;
                }

                // The dialog's last page equals the number of print data items, e.g. three items
                // allow pages up to 3.
                dialog.EndPages = printDatas.Length;

                dialog.PrintDatas = printDatas;
                dialog.Logger = Logger;
                // プロファイルを使う
                dialog.Profile = _Profile;

                dialog.TrayMode = _TrayMode;

                dialog.PrintProperties = properties;
                isSuccess = dialog.ShowDialog().Value;
                // When the result is false and the dialog holds an exception, that exception is
                // rethrown; a false result without one still reads back the settings below.
                if (!isSuccess)
                {
                    if (dialog.Exception != null)
                    {
                        throw dialog.Exception;
                    }
                }

                // ドライバー独自設定を使うかどうか
                _IsUseDriverSettings = dialog.IsUseDriverSettings;

                // 指定ページを印刷
                if (dialog.PrintPages != null)
                {
                    // The dialog's page list replaces the one from properties only when the dialog
                    // supplies one.
                    _PrintPages = dialog.PrintPages;
                }

                // 出力プリンタ名
                _OutputPrinterName = dialog.nameCombo.Text;
                Logger.Debug(String.Format("OutputPrinterName = [{0}]", _OutputPrinterName));

                _BufferDevMode = dialog.BufferDevMode;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isSuccess;
        }

        /// <summary>
        /// yyy micron を 1/1000 インチに変換する。
        /// </summary>
        /// <param name="micronMillimeter">micron</param>
        /// <returns>インチ(10 の 3 乗単位)</returns>
        internal int ConvMicronMillimeterToInch(int micronMillimeter)
        {
            // Multiplies by 0.003937 and rounds; e.g. 25400 gives 100 and 1000 gives 4 (3.937
            // rounded).
            return Convert.ToInt32(Math.Round(((double)micronMillimeter) / 1000d * 3.937d));
        }

        /// <summary>
        /// インチをセンチメートルに変換する。
        /// </summary>
        /// <param name="inch">インチ</param>
        /// <returns>センチメートル</returns>
        internal int ConvInchToCentimeter(int inch)
        {
            // e.g. 10 gives 25 (25.4 rounded) and 3 gives 8 (7.62 rounded).
            return Convert.ToInt32(Math.Round(inch * 2.54));
        }

        /// <summary>
        /// 四捨五入函数
        /// </summary>
        /// <param name="dValue">round off対象数字</param>
        /// <param name="iDigits">小数点以下有効桁数</param>
        /// <returns>四捨五入後の数字</returns>
        internal double ToHalfAdjust(double dValue, int iDigits)

        {
            // Rounds half away from zero at iDigits decimals: 1.25 with one digit becomes
            // Floor(13.0)/10 = 1.3, and -1.25 becomes Ceiling(-13.0)/10 = -1.3.
            double dCoef = System.Math.Pow(10, iDigits);

            return dValue > 0 ? Math.Floor((dValue * dCoef) + 0.5) / dCoef : Math.Ceiling((dValue * dCoef) - 0.5) / dCoef;
        }

        /// <summary>
        /// エラーコードからエラーメッセージを取得します。
        /// </summary>
        /// <param name="error">エラーコード</param>
        /// <returns>エラーメッセージ</returns>
        internal string GetFormatMessage(uint error)
        {
            // Value of the Win32 FORMAT_MESSAGE_IGNORE_INSERTS flag, so insert sequences in the
            // message text are left unexpanded.
            uint FORMAT_MESSAGE_IGNORE_INSERTS = 4096;
            StringBuilder message = new StringBuilder(8096);
            Win32Wrapper.FormatMessage(FORMAT_MESSAGE_IGNORE_INSERTS, IntPtr.Zero, error, (uint)System.Globalization.CultureInfo.CurrentCulture.LCID, message, message.Capacity, IntPtr.Zero);

            // Line breaks are removed so the text fits on the single log line the callers build.
            message.Replace("\r", "");
            message.Replace("\n", "");
            return message.ToString();
        }

        /// <summary>
        /// ページ設定のログを出力する。
        /// </summary>
        /// <param name="pageNo">ページ番号</param>
        /// <param name="pageSettings">ページ設定</param>
        internal void WritePageSettingsLog(int pageNo, PageSettings pageSettings)
        {
            Logger.Debug(String.Format("########## PageSettings ({0} Page) ##########", pageNo));
            Logger.Debug(String.Format("PaperSize=[{0}]", pageSettings.PaperSize));
            Logger.Debug(String.Format("PaperSource=[{0}]", pageSettings.PaperSource));
            Logger.Debug(String.Format("Landscape=[{0}]", pageSettings.Landscape));
            Logger.Debug(String.Format("Duplex=[{0}]", pageSettings.PrinterSettings.Duplex));
            Logger.Debug("#############################################");
        }

        /// <summary>
        /// APIエラー情報を格納する
        /// </summary>
        /// <param name="apiName">API名称</param>
        /// <param name="errCode">APIエラーコード</param>
        internal static IDictionary SetApiErrorInfo(String apiName, int errCode)
        {
            // A null or empty apiName becomes "" and a zero errCode becomes ""; e.g.
            // ("OpenPrinter", 5) gives APINAME "OpenPrinter" and ERRCODE "5".
            IDictionary apiErrDic = new Hashtable();
            apiErrDic.Add("APINAME", (!String.IsNullOrEmpty(apiName))? apiName : "");
            apiErrDic.Add("ERRCODE", (errCode != 0)            ? errCode.ToString() : "");
            return apiErrDic;
        }

        /// <summary>
        /// Splits on commas and converts each part with Convert.ToInt32, which accepts surrounding
        /// spaces; an empty, non-numeric or out-of-range part makes the whole result null.
        /// </summary>
        private int[] ParsePrintPages(string printPages)
        {
            try
            {
                List<int> pageNumbers = new List<int>();
                var pages = printPages.Split(',');
                foreach (var page in pages)
                {
                    pageNumbers.Add(Convert.ToInt32(page));
                }

                return pageNumbers.ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Subclasses run the job, cancel it and release data; ExecutePrint and AbortPrint return
        /// the job's result object.
        /// </summary>
        public abstract ClientPrintEventArgs ExecutePrint();
        public abstract ClientPrintEventArgs AbortPrint();
        public abstract void Dispose(bool isDisposePrintData);
    }
}
