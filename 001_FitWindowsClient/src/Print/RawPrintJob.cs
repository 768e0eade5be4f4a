/*
 * Sends already formatted printer data to a print queue without rendering it. ExecutePrint picks
 * one of two paths. PrintProcessOld writes every Raw stream into a System.Printing job and polls
 * its status under a timer. PrintProcess opens the printer through Win32, starts a RAW document,
 * and lets PrintPage write each Raw stream with WritePrinter. Both paths record status, error
 * code, exception, byte count and printed pages in the inherited _ClientPrintEventArgs; AbortPrint
 * sets _IsPrintCancel and an Abort result, which PrintPage and EndPrint check between items.
 */
using System;
using System.IO;
using System.Timers;
using System.Printing;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Fit.Windows.Data;
using Fit.Windows.Client.Util;
using Fit.Windows.Client.Logging;

namespace Fit.Windows.Client.Print
{
    /// <summary>
    /// RAWデータ印刷を担当するオブジェクトです。
    /// </summary>
    class RawPrintJob : PrintJobBase
    {
        #region Variable
        /// <summary>
        /// Zero-based count of finished data items; it indexes _PrintPages when a page list is set.
        /// </summary>
        protected int            _PrintingPage;
        /// <summary>
        /// Running total of bytes that WritePrinter reports as written on the Win32 path.
        /// </summary>
        protected long           _PrintedSize;
        protected IPrintData[]   _PrintDatas;
        protected Raw[]          _RawPrintDatas;
        /// <summary>
        /// Set by AbortPrint, by the spooler status check or by a failed item; PrintPage stops at
        /// the next item once it is set.
        /// </summary>
        protected bool           _IsPrintCancel;
        /// <summary>
        /// Last handle returned by OpenPrinter.
        /// </summary>
        protected IntPtr PrinterHandle
        {
            get;
            private set;
        }

        /// <summary>
        /// Spooler job that the old path writes to and then polls.
        /// </summary>
        PrintSystemJobInfo printJob;
        /// <summary>
        /// Set by the timer callback, which runs on a thread-pool thread, to end the polling loop
        /// and report a timeout.
        /// </summary>
        bool _IsTimeout;
        bool _IsLoop;
        #endregion

        #region ctor
        /// <summary>
        /// 新しいオブジェクトを生成します。
        /// </summary>
        /// <param name="printDatas">印刷データ保持オブジェクト</param>
        /// <param name="properties">プロパティ</param>
        /// <param name="logger">ロガー</param>
        public RawPrintJob(IPrintData[] printDatas, IDictionary properties, ILogger logger)
            : base(properties, logger)
        {
            _PrintDatas = printDatas;
        }
        #endregion

        /// <summary>
        /// PrintDataParserオブジェクトからPrintJobオブジェクトを生成する。
        /// </summary>
        /// <param name="parser">PrintDataParserオブジェクト</param>
        /// <param name="properties">プロパティ</param>
        /// <param name="logger">ロガー</param>
        public RawPrintJob(PrintDataParser parser, IDictionary properties, ILogger logger)
            : base(properties, logger)
        {
            // The parser runs here, so parse errors surface from the constructor.
            _PrintDatas = parser.DoParse();
        }

        /// <summary>
        /// 印刷処理実行
        /// </summary>
        /// <returns>印刷処理結果</returns>
        public override ClientPrintEventArgs ExecutePrint()
        {
            Logger.Debug("RawPrintJob.ExecutePrint start");

            // RawPrintType selects the path: Old uses the System.Printing queue API, and any other
            // value uses the Win32 spooler calls.
            if (Convert.ToInt32(_Properties["RawPrintType"]) == (int)RawPrintType.Old) // old
            {
                _ClientPrintEventArgs = PrintProcessOld();
            }
            else
            {
                _ClientPrintEventArgs = PrintProcess();
            }
            
            Logger.Debug(String.Format("RawPrintJob.ExecutePrint end / RC=[{0}]", _ClientPrintEventArgs.ResultStatus));
            return _ClientPrintEventArgs;
        }

        private ClientPrintEventArgs PrintProcessOld()
        {
            Logger.Debug("RawPrintJob.PrintProcessOld start");
            try
            {
                // The array itself must be a Raw[]; an IPrintData[] that merely holds Raw items
                // fails this cast and ends in the catch below as Error.
                Raw[] dataset = (Raw[])_PrintDatas;

                PrintServer ps = new LocalPrintServer();
                Logger.Debug(String.Format("PrinterName=[{0}]", this._OutputPrinterName));

                // A UNC name such as \\server\queue splits into "", "", "server", "queue": the
                // first non-empty token becomes the server \\server, and the last one becomes the
                // queue name, replacing _OutputPrinterName.
                if (System.IO.Path.IsPathRooted(this._OutputPrinterName))
                {
                    String computerName = String.Empty;
                    foreach (string token in this._OutputPrinterName.Split(System.IO.Path.DirectorySeparatorChar))
                    {
                        if (!String.IsNullOrEmpty(token))
                        {
                            if (String.IsNullOrEmpty(computerName))
                            {
                                computerName = "\\\\" + token;
                            }
                            else
                            {
                                this._OutputPrinterName = token;
                            }
                        }
                    }
                    ps = new PrintServer(computerName);
                }

                PrintQueue pq = ps.GetPrintQueue(this._OutputPrinterName);

                // AddJob creates the spooler job, and its JobStream receives the raw bytes.
                printJob = pq.AddJob(this._DocumentName);
                Stream str = printJob.JobStream;
                bool writeFailed = false;
                try
                {
                    foreach (Raw data in dataset)
	                {
                        // Copies each data stream in 1024-byte blocks, adds every block to
                        // PrintedSize, and disposes the data once its stream is read to the end.
                        byte[] buffer = new byte[1024];
                        int cnt = 0;
                        while ((cnt = data.Stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            str.Write(buffer, 0, cnt);
                            _ClientPrintEventArgs.PrintedSize += cnt;
                        }
                        data.Dispose();
	                }
                }
                catch (Exception ex)
                {
                    Fit.Windows.Client.Util.ExceptionLog.detailLog(Logger, ex);
                    // The job is cancelled on a write failure, and the status loop below is
                    // skipped so the Error result stays.
                    writeFailed = true;
                    printJob.Cancel();
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = ex;
                }
                finally
                {
                    if (str != null) { str.Close(); }
                }
                _IsLoop = !writeFailed;
                // RawPrintTimeout is in seconds with a default of 60, e.g. 30 gives a 30000 ms
                // timer; a zero or negative value creates no timer, the status loop then does not
                // run, and ResultStatus keeps its prior value.
                double printTimeout = 60 * 1000;
                if (_Properties.Contains("RawPrintTimeout"))
                {
                    printTimeout = Convert.ToDouble(_Properties["RawPrintTimeout"]) * 1000d;
                }
                Logger.Debug(String.Format("timer value of raw-print(msec) = [{0}]", printTimeout));
                Timer timer = null;
                if (printTimeout > 0)
                {
                    timer = new Timer();
                    timer.Interval = printTimeout;
                    timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                    timer.Enabled = true;
                }
                // Polls without a pause until the job reports Error, Spooling or Deleted, or until
                // the timer fires; Spooling already counts as success, so this does not wait for
                // the printer to finish.
                while (_IsLoop && timer != null)
                {
                    switch (printJob.JobStatus)
                    {
                        case PrintJobStatus.Error:
                            _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                            _ClientPrintEventArgs.ResultCode = -1;
                            _ClientPrintEventArgs.Exception = new Exception(String.Format("{0} [{1}]", "Print Error.", this._OutputPrinterName));
                            _IsLoop = false;
                            break;
                        case PrintJobStatus.Spooling:
                        case PrintJobStatus.Deleted:
                            _ClientPrintEventArgs.ResultStatus = ResultStatus.Success;
                            _ClientPrintEventArgs.ResultCode = 0;
                            _IsLoop = false;
                            break;
                        default:
                            break;
                    }
                    // Refresh reloads JobStatus from the spooler; without it every pass would see
                    // the same value.
                    printJob.Refresh();
                }
                if (timer != null) { timer.Enabled = false; }
                // A timeout throws into the catch below, which turns it into an Error result.
                if (_IsTimeout)
                {
                    throw new Exception(String.Format("{0} [{1}]", "Print Timeout Error.", this._OutputPrinterName));
                }
            }
            catch (Exception ex)
            {
                Fit.Windows.Client.Util.ExceptionLog.detailLog(Logger, ex);
                _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                _ClientPrintEventArgs.ResultCode = -1;
                _ClientPrintEventArgs.Exception = ex;
            }
            Logger.Debug(String.Format("RawPrintJob.PrintProcessOld end / RC=[{0}]", _ClientPrintEventArgs.ResultStatus));
            return _ClientPrintEventArgs;
        }

        /// <summary>
        /// 印刷処理の全体の流れ
        /// </summary>
        /// <returns>印刷処理結果</returns>
        public ClientPrintEventArgs PrintProcess()
        {
            Logger.Debug("RawPrintJob.PrintProcess start");
            try
            {
                // 出力プリンタ名
                if (!String.IsNullOrEmpty(_OutputPrinterName))
                {
                    Logger.Debug(String.Format("PrinterName=[{0}]", _OutputPrinterName));
                }
                // 印刷ジョブの表示名
                if (!String.IsNullOrEmpty(_DocumentName))
                {
                    Logger.Debug(String.Format("DocumentName=[{0}]", _DocumentName));
                }

                if (_PrintDatas != null && _PrintDatas.Length > 0)
                {
                    _RawPrintDatas = (Raw[])_PrintDatas;
                }

                // Printing is skipped when the result already says Abort, e.g. after an earlier
                // AbortPrint.
                if (_ClientPrintEventArgs.ResultStatus != ResultStatus.Abort)
                {
                    Print();
                }
            }
            catch (Exception ex)
            {
                Fit.Windows.Client.Util.ExceptionLog.detailLog(Logger, ex);

                // An exception after a cancel is reported as Abort with the localized abort
                // message, not as Error.
                if (_IsPrintCancel == false)
                {
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = ex;
                }
                else
                {
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = new Exception(Properties.Resources.Text_ErrorMsg_Aborted);
                }
            }

            Logger.Debug(String.Format("RawPrintJob.PrintProcess end / RC=[{0}]", _ClientPrintEventArgs.ResultStatus));
            return _ClientPrintEventArgs;
        }

        /// <summary>
        /// 印刷処理を行う
        /// </summary>
        protected void Print()
        {
            Logger.Debug("RawPrintJob.Print() - start");

            PrintController.MemoryInfoLog(Logger, "Print start");

            // The RAW data type makes the spooler pass the bytes to the printer without rendering
            // them.
            Win32Wrapper.DOCINFOA diDocInfo = new Win32Wrapper.DOCINFOA();
            diDocInfo.pDocName    = this._DocumentName;
            diDocInfo.pOutputFile = string.Empty;
            diDocInfo.pDataType   = "RAW";
            if (!string.IsNullOrEmpty(_OutputPrinterName))
            {
                _ClientPrintEventArgs.PrinterName = _OutputPrinterName;
                Logger.Debug(String.Format("PrinterName=[{0}]", _OutputPrinterName));
            }

            IntPtr hPrinter = IntPtr.Zero;

            if (Win32Wrapper.OpenPrinter(_OutputPrinterName, out hPrinter, 0))
            {
                PrinterHandle = hPrinter;

                // Level 1 takes the DOCINFO above; a positive return is the spooler job ID, while
                // zero means failure, with the reason in the last Win32 error.
                int jobId = Win32Wrapper.StartDocPrinter(hPrinter, 1, diDocInfo);
                if (jobId > 0)
                {
                    // JobID保持
                    PrintJobBase.PrintJobID = jobId;
                    // The job ID goes both to the static property, which PrintPage uses to query
                    // this job's status, and to the result object.
                    _ClientPrintEventArgs.PrintJobID = jobId;

                    Logger.Debug(String.Format("[StartDocPrinter({0})] JobId=[{1}]", _OutputPrinterName, jobId));
                    try
                    {
                        PrintPage(hPrinter);

                        // 印刷終了
                        if (!Win32Wrapper.EndDocPrinter(hPrinter))
                        {
                            // A failed EndDocPrinter only records ApiErrorInfo; the result status
                            // set during printing is kept.
                            int errCode = Marshal.GetLastWin32Error();
                            string formatMessage = GetFormatMessage((uint)errCode);
                            Logger.Debug(String.Format("EndDocPrinter Error... Prn=[{0}], Err=[{1}]{2}", _OutputPrinterName, errCode, formatMessage));
                            _ClientPrintEventArgs.ApiErrorInfo = SetApiErrorInfo("EndDocPrinter", errCode);
                        }

                        // Closed here; if PrintPage throws, the catch below ends the document
                        // and closes the printer.
                        if (hPrinter != IntPtr.Zero)
                        {
                            Win32Wrapper.ClosePrinter(hPrinter);
                            hPrinter = IntPtr.Zero;
                        }
                    }
                    catch (Exception ex)
                    {
                        Fit.Windows.Client.Util.ExceptionLog.detailLog(Logger, ex);

                        if (hPrinter != IntPtr.Zero)
                        {
                            Win32Wrapper.EndDocPrinter(hPrinter);
                            Win32Wrapper.ClosePrinter(hPrinter);
                            hPrinter = IntPtr.Zero;
                        }

                        // AbortPrint overwrites any status with Abort, so an exception escaping
                        // PrintPage ends as Abort.
                        AbortPrint();
                        Logger.Debug(String.Format("Aborted Prn=[{0}]", _OutputPrinterName), ex);
                    }
                }
                else
                {
                    // StartDocPrinterのエラー
                    int errCode = Marshal.GetLastWin32Error();
                    string formatMessage = GetFormatMessage((uint)errCode);
                    Logger.Debug(String.Format("StartDocPrinter Error... Prn=[{0}], Err=[{1}]{2}", _OutputPrinterName, errCode, formatMessage));
                    _ClientPrintEventArgs.ApiErrorInfo = SetApiErrorInfo("StartDocPrinter", errCode);

                    // StartDocPrinterエラーでプリンタを閉じる
                    if (hPrinter != IntPtr.Zero)
                    {
                        Win32Wrapper.ClosePrinter(hPrinter);
                        hPrinter = IntPtr.Zero;
                    }

                    // 印刷中止
                    AbortPrint();
                }
            }
            else
            {
                // OpenPrinterのエラー
                int errCode = Marshal.GetLastWin32Error();
                // Nothing was opened, so only the error code is recorded before aborting.
                Logger.Error(String.Format("[OpenPrinter({0})] Error Code=[{1}]\n", _OutputPrinterName, errCode));
                _ClientPrintEventArgs.ApiErrorInfo = SetApiErrorInfo("OpenPrinter", errCode);

                // 印刷中止
                AbortPrint();
            }

            PrintController.MemoryInfoLog(Logger, "Print End");

            Logger.Debug("RawPrintJob.Print() - end");
        }

        /// <summary>
        /// ページ印刷
        /// </summary>
        protected virtual void PrintPage(IntPtr hPrinter)
        {
            // Each Raw item is checked, written and disposed in turn; a cancel or a failure breaks
            // the loop, and the remaining items are left for Dispose.
            foreach (Raw rawData in _RawPrintDatas)
            {
                try
                {
                    // Checked only when the printer's traymap section enables CheckJobStatus; the
                    // spooler status is then read before every item.
                    if (IsCheckJobStatus(_Properties, _Profile, _OutputPrinterName))
                    {
                        int status = PrinterInfo.GetJobStatus(hPrinter, PrintJobID, Logger);
                        Logger.Debug(String.Format("status = [{0}]", status));
                        // A job in error or being deleted in the spooler status stops the
                        // remaining data.
                        if ((status & (int)Win32Wrapper.JOB_STATUS.ERROR) > 0)
                        {
                            _IsPrintCancel = true;
                        }
                        if ((status & (int)Win32Wrapper.JOB_STATUS.DELETING) > 0)
                        {
                            _IsPrintCancel = true;
                        }
                    }
                    // The flag may also come from AbortPrint or an earlier item, so a cancel takes
                    // effect here, between items, and not inside an item's write loop.
                    if (_IsPrintCancel)
                    {
                        AbortPrint();
                        break;
                    }

                    IntPtr hPrintBuffer = new IntPtr(0);
                    byte[] buff = new byte[1024];
                    int cnt = 0;

                    // Each chunk is copied to unmanaged memory because WritePrinter takes a
                    // pointer. A failed write is logged and ends the data with an error.
                    while ((cnt = rawData.Stream.Read(buff, 0, buff.Length)) > 0)
                    {
                        hPrintBuffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(cnt);
                        System.Runtime.InteropServices.Marshal.Copy(buff, 0, hPrintBuffer, cnt);

                        int dwWritten = 0;
                        if (!Win32Wrapper.WritePrinter(hPrinter, hPrintBuffer, cnt, out dwWritten))
                        {
                            int errCode = Marshal.GetLastWin32Error();
                            string formatMessage = GetFormatMessage((uint)errCode);
                            Logger.Error(String.Format("WritePrinter Error... Prn=[{0}], Err=[{1}]{2}", _OutputPrinterName, errCode, formatMessage));
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(hPrintBuffer);
                            throw new Exception(String.Format("{0} [{1}]", "WritePrinter Error.", _OutputPrinterName));
                        }
                        // dwWritten is the count the spooler accepted; the running total is copied
                        // to the result once the item is complete.
                        _PrintedSize += dwWritten;
                        Logger.Debug(String.Format("WritePrinter [{0}] bytes written. total=[{1}] bytes", dwWritten, _PrintedSize));
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(hPrintBuffer);
                    }

                    // EndPrint throws unless ResultStatus is still Success, so a cancel during
                    // this item is routed into the catch below.
                    EndPrint();
                    _ClientPrintEventArgs.PrintedSize = _PrintedSize;
                    // With a page list the reported page is taken from it by position, e.g.
                    // PrintPages "5,2" sorted to [2,5] reports 2 then 5; without one it reports 1,
                    // 2, 3 and so on.
                    if (_PrintPages != null)
                    {
                        _ClientPrintEventArgs.AddPrintedPage(_PrintPages[_PrintingPage]);
                    }
                    else
                    {
                        _ClientPrintEventArgs.AddPrintedPage(_PrintingPage + 1);
                    }
                    _PrintingPage++;
                }
                catch (Exception ex)
                {
                    Fit.Windows.Client.Util.ExceptionLog.detailLog(Logger, ex);
                    // An Abort status is kept as it is; any other failure becomes Error with this
                    // exception, and the loop stops.
                    if (_ClientPrintEventArgs.ResultStatus == ResultStatus.Abort)
                    {
                        Logger.Warn("Detect abort.");
                    }
                    else
                    {
                        Logger.Warn(ex.Message, ex);
                        _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                        _ClientPrintEventArgs.ResultCode = -1;
                        _ClientPrintEventArgs.Exception = ex;
                    }
                    _IsPrintCancel = true;
                    break;
                }
                finally
                {
                    // The current item is disposed even when the loop breaks out of it.
                    if (rawData != null)
                    {
                        rawData.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each item. When the job is cancelled it marks Abort and throws an empty
        /// exception. With any other non-Success status it throws an EndPrint error, and otherwise
        /// it returns.
        /// </summary>
        private void EndPrint()
        {
            Logger.Debug(String.Format("EndPrint start / [{0}]bytes", _PrintedSize));

            if (_IsPrintCancel)
            {
                AbortPrint();
            }

            if (_ClientPrintEventArgs.ResultStatus != ResultStatus.Success)
            {
                if (_IsPrintCancel == false)
                    throw new Exception(String.Format("{0} [{1}]", "EndPrint Error.", _OutputPrinterName));
                else
                    throw new Exception();
            }

            Logger.Debug(String.Format("EndPrint end / Result=[{0}]", _ClientPrintEventArgs.ResultStatus));
        }

        /// <summary>
        /// Runs on a thread-pool thread when the timeout elapses; clearing _IsLoop ends the polling
        /// in PrintProcessOld, and _IsTimeout makes that method throw.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _IsTimeout = true;
            _IsLoop = false;
        }

        /// <summary>
        /// PrintController.PrintProcess() 印刷中止の場合に、このメソッドが呼ばれる。
        /// </summary>
        public override ClientPrintEventArgs AbortPrint()
        {
            Logger.Debug("AbortPrint()");
            try
            {
                // Sets the flag that PrintPage and EndPrint check, then replaces the result with
                // Abort and the localized abort message.
                _IsPrintCancel = true;

                _ClientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                _ClientPrintEventArgs.ResultCode = -1;
                _ClientPrintEventArgs.Exception = new Exception(Properties.Resources.Text_ErrorMsg_Aborted);
            }
            catch (Exception ex)
            {
                _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                _ClientPrintEventArgs.ResultCode = -1;
                _ClientPrintEventArgs.Exception = ex;
            }

            return _ClientPrintEventArgs;
        }

        /// <summary>
        /// 印刷データを解放します。
        /// </summary>
        public override void Dispose(bool isDisposePrintData)
        {
            // Only when the argument is true are the print data disposed, each item passed to the
            // constructor in turn.
            if (isDisposePrintData)
            {
                foreach (IPrintData printData in _PrintDatas)
                {
                    printData.Dispose();
                }
            }
        }

        /// <summary>
        /// プリンタステータスのチェックをするかどうか。
        /// </summary>
        protected bool IsCheckJobStatus(IDictionary properties, WinProfile profile, string printerName)
        {
            // Looks up CheckJobStatus in the profile section named after the printer, with false
            // when it is not set.
            return profile.GetProperty(printerName, "CheckJobStatus", false);
        }
    }
}
