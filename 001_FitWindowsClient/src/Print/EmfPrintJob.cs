/*
 * Sends enhanced metafile pages to a Windows printer through GDI and spooler calls. ExecutePrint
 * reads the tray mode and, when raw print data was supplied and ShowWpfPrintDialog returns true,
 * fills _EmfList with the chosen pages before calling Print. Print creates a printer DC,
 * optionally with a DEVMODE built from the first page header, starts the spooler document, opens a
 * printer handle and hands both to PrintPage. PrintPage loops over the pages, reapplying device
 * settings when the page header changes and playing each metafile between StartPage and EndPage.
 * Failures go through AbortPrint, which sets _IsPrintCancel and Abort status; the page loop checks
 * the flag, and ExecutePrint uses it to choose the reported status.
 */
using System;
using System.Collections.Generic;
using Fit.Windows.Client.Logging;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Printing;
using Fit.Windows.Data;
using Fit.Windows.Client.Util;
using Fit.Windows.Client.Properties;
using System.Collections;
using Fit.Windows.Data.Types;

namespace Fit.Windows.Client.Print
{
    class EmfPrintJob : PrintJobBase
    {
        /// <summary>
        /// Win32 printer access right and job status bits, plus GetDeviceCaps indices for physical
        /// size in millimetres, printable area in pixels and horizontal dots per inch.
        /// </summary>
        private const uint PRINTER_ACCESS_USE = 0x00000008;
        private const int JOB_STATUS_ERROR = 0x00000002;
        private const int JOB_STATUS_DELETING = 0x00000004;
        private const int HORZSIZE = 4;
        private const int VERTSIZE = 6;
        private const int HORZRES = 8;
        private const int VERTRES = 10;
        private const int LOGPIXELSX = 88;

        /// <summary>
        /// Sum of the metafile byte lengths already sent, copied into PrintedSize after every page.
        /// </summary>
        protected long _PrintedSize;
        /// <summary>
        /// Zero-based position in _EmfList of the next page to print; it is kept between calls, so
        /// Print uses whatever value it holds.
        /// </summary>
        protected int _PrintingPage;
        protected IPrintData[] _PrintDatas;

        protected PrintDataList _EmfList;
        protected bool _IsPrintCancel;
        protected DmPrinterSettings _DmPrinterSettings;
        protected IntPtr PrinterHandle { get; private set; }

        /// <summary>
        /// The base constructor runs first, so _DmPrinterSettings is built after the base class has
        /// set up its fields.
        /// </summary>
        EmfPrintJob(IDictionary properties, ILogger logger)
            : base(properties, logger)
        {
            _DmPrinterSettings = new DmPrinterSettings(logger, _Profile, properties);
        }

        /// <summary>
        /// _EmfList starts empty here; ExecutePrint fills it from printDatas.
        /// </summary>
        public EmfPrintJob(IPrintData[] printDatas, IDictionary properties, ILogger logger)
            : this(properties, logger)
        {
            _EmfList = new PrintDataList();
            _PrintDatas = printDatas;
        }

        /// <summary>
        /// _PrintDatas stays null, so ExecutePrint skips the dialog branch and prints whatever the
        /// parser-backed list holds.
        /// </summary>
        public EmfPrintJob(PrintDataParser parser, IDictionary properties, ILogger logger)
            : this(properties, logger)
        {
            _EmfList = new PrintDataList(parser);
        }

        public override ClientPrintEventArgs ExecutePrint()
        {
            Logger.Debug("EmfPrintJob.ExecutePrint start");
            PrintController.MemoryInfoLog(Logger);

            try
            {
                if (!string.IsNullOrEmpty(_OutputPrinterName))
                {
                    Logger.Debug(string.Format("PrinterName=[{0}]", _OutputPrinterName));
                }
                if (!string.IsNullOrEmpty(_DocumentName))
                {
                    Logger.Debug(string.Format("DocumentName=[{0}]", _DocumentName));
                }

                // Read before any printing so that later steps use the tray mode of the target
                // printer.
                _TrayMode = GetTrayMode(_Properties, _Profile, _OutputPrinterName);

                bool isDialogClosed = false;
                // With no raw print data the dialog step is skipped and isDialogClosed stays
                // false, so printing goes ahead.
                if (_PrintDatas != null && _PrintDatas.Length > 0)
                {
                    if (ShowWpfPrintDialog(_PrintDatas, _Properties))
                    {
                        if (_PrintPages != null)
                        {
                            for (int i = 0; i < _PrintPages.Length; i++)
                            {
                                // _PrintPages holds 1-based page numbers; {2, 4} adds
                                // _PrintDatas[1] and _PrintDatas[3].
                                _EmfList.Add(_PrintDatas[_PrintPages[i] - 1]);
                            }
                        }
                        else
                        {
                            _EmfList.AddRange(_PrintDatas);
                        }
                    }
                    else
                    {
                        _ClientPrintEventArgs.ResultStatus = ResultStatus.DialogClosed;
                        isDialogClosed = true;
                    }
                }

                // Printing is skipped when the dialog returned false or when an abort was already
                // recorded.
                if (!isDialogClosed && _ClientPrintEventArgs.ResultStatus != ResultStatus.Abort)
                {
                    Print();
                }
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(Logger, ex);

                // An exception raised after a cancel is reported as Abort, not as Error.
                if (!_IsPrintCancel)
                {
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = ex;
                }
                else
                {
                    // abortの場合
                    _ClientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                    _ClientPrintEventArgs.ResultCode = -1;
                    _ClientPrintEventArgs.Exception = new Exception(Resources.Text_ErrorMsg_Aborted);
                }
            }
            Logger.Debug(string.Format("EmfPrintJob.ExecutePrint end / RC=[{0}]", _ClientPrintEventArgs.ResultStatus));
            return _ClientPrintEventArgs;
        }

        /// <summary>
        /// Creates the printer DC, wraps the page loop in StartDoc and EndDoc, and releases the
        /// printer handles and the DC in every case where they were created.
        /// </summary>
        protected void Print()
        {
            Logger.Debug("EmfPrintJob.Print() - start");
            PrintController.MemoryInfoLog(Logger, "Print Start");

            IntPtr hDrvDevModeTrg = IntPtr.Zero;

            IntPtr hDc;
            Win32Wrapper.DOCINFO docInfo;

            docInfo = new Win32Wrapper.DOCINFO();
            docInfo.fwType = 0;
            docInfo.lpszDatatype = null;
            docInfo.lpszDocName = _DocumentName;
            docInfo.lpszOutput = null;
            // Set last because Marshal.SizeOf measures the struct; the spooler reads this size
            // field.
            docInfo.cbSize = Marshal.SizeOf(docInfo);

            if (!string.IsNullOrEmpty(_OutputPrinterName))
            {
                _ClientPrintEventArgs.PrinterName = _OutputPrinterName;
                Logger.Debug(string.Format("PrinterName=[{0}]", _OutputPrinterName));
            }

            Win32Wrapper.PRINTER_INFO_2 pPrinter = PrinterInfo.GetPrinterInfo(_OutputPrinterName);

            Logger.Debug(string.Format("pDriverName=[{0}]", pPrinter.pDriverName));

            // Without driver settings the DC is created with no DEVMODE pointer, so the printer
            // keeps its own defaults.
            if (!_IsUseDriverSettings)
            {
                hDc = Win32Wrapper.CreateDC("WINSPOOL"
                                              , _OutputPrinterName
                                              , null
                                              , IntPtr.Zero);
            }
            else
            {
                IntPtr hPrinter = IntPtr.Zero;
                byte[] resultDevmode = null;
                // At the start _PrintingPage is 0, so the first page header shapes the DEVMODE for
                // the whole DC.
                Emf ftEmf = (Emf)_EmfList[_PrintingPage];
                int trayMode = GetTrayMode(_Properties, _Profile, _OutputPrinterName);


                int lastError = 0;
                Win32Wrapper.PRINTER_DEFAULTS defaults =
                           new Win32Wrapper.PRINTER_DEFAULTS();
                // On failure the API error is recorded and the job is aborted before any DC
                // exists, so the method returns without StartDoc or DeleteDC.
                if (!Win32Wrapper.OpenPrinter(_OutputPrinterName, out hPrinter, ref defaults))
                {
                    PrintController.MemoryInfoLog(Logger, "OpenPrinter Error");
                    lastError = Marshal.GetLastWin32Error();
                    Logger.Error(string.Format("[OpenPrinter({0})] Error Code=[{1}]\n", _OutputPrinterName, lastError));
                    _ClientPrintEventArgs.ApiErrorInfo = PrintJobBase.SetApiErrorInfo("OpenPrinter", lastError);
                    Logger.Debug("EmfPrintJob.Print() - end(OpenPrinter Failed)");
                    AbortPrint();
                    return;
                }
                _DmPrinterSettings.SetDeviceModeStructureEx(IntPtr.Zero, ftEmf.Header, hPrinter, _OutputPrinterName, ref _BufferDevMode, out resultDevmode, pPrinter.pPortName, trayMode, _IsUseDriverSettings, true, IntPtr.Zero);

                // CreateDC takes the DEVMODE as an unmanaged pointer, so the bytes are copied into
                // global memory, which is freed once CreateDC returns.
                hDrvDevModeTrg = Marshal.AllocHGlobal(resultDevmode.Length);
                Marshal.Copy(resultDevmode, 0, hDrvDevModeTrg, resultDevmode.Length);
                hDc = Win32Wrapper.CreateDC("WINSPOOL"
                                              , _OutputPrinterName
                                              , null // 印刷ポート。nullでよい。
                                              , hDrvDevModeTrg);

                // This handle was needed only to build the DEVMODE; a close failure is logged but
                // printing continues.
                if (hPrinter != IntPtr.Zero && !Win32Wrapper.ClosePrinter(hPrinter))
                {
                    PrintController.MemoryInfoLog(Logger, "ClosePrinter Error");
                    Logger.Warn(string.Format("ClosePrinter({0}) Error... Prn=[{1}]"
                                                 , hPrinter
                                                 , _OutputPrinterName));
                }

                if (hDrvDevModeTrg != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(hDrvDevModeTrg);
                }
            }

            if (hDc != IntPtr.Zero)
            {
                // StartDoc returns the spooler job ID; zero or less means the document could not
                // be started.
                int jobId = Win32Wrapper.StartDoc(hDc, docInfo);
                if (jobId > 0)
                {
                    // Stored on PrintJobBase as well because PrintPage queries the job status by
                    // this ID.
                    PrintJobBase.PrintJobID = jobId;
                    _ClientPrintEventArgs.PrintJobID = jobId;
                    Logger.Debug(string.Format("[StartDoc({0})] JobId=[{1}]", _OutputPrinterName, jobId));
                    IntPtr hPrinter = IntPtr.Zero;

                    try
                    {
                        // A second printer handle with use access, kept open for the page loop and
                        // its job status queries.
                        Win32Wrapper.PRINTER_DEFAULTS defaults =
                                   new Win32Wrapper.PRINTER_DEFAULTS();
                        defaults.pDatatype = IntPtr.Zero;
                        defaults.pDevMode = IntPtr.Zero;
                        defaults.DesiredAccess = PRINTER_ACCESS_USE;

                        if (!Win32Wrapper.OpenPrinter(_OutputPrinterName, out hPrinter, ref defaults))
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            throw new Exception(string.Format("[OpenPrinter({0})] Error Code=[{1}]", _OutputPrinterName, lastError));
                        }

                        // Exposes the open handle to derived classes while pages print.
                        PrinterHandle = hPrinter;

                        PrintPage(hDc, hPrinter, pPrinter);

                        // An EndDoc failure is thrown so that the catch below marks the job
                        // aborted.
                        if (Win32Wrapper.EndDoc(hDc) <= 0)
                        {
                            PrintController.MemoryInfoLog(Logger, "EndDoc Error");
                            throw new Exception(string.Format("EndDoc({0}) Error... Prn=[{1}]", hDc, _OutputPrinterName));
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionLog.detailLog(Logger, e);
                        AbortPrint();
                        Logger.Debug(string.Format("Aborted Prn=[{0}]", _OutputPrinterName), e);
                    }
                    finally
                    {
                        // Runs on success or failure so the handle from the second OpenPrinter is
                        // always closed.
                        if (hPrinter != IntPtr.Zero && !Win32Wrapper.ClosePrinter(hPrinter))
                        {
                            Logger.Warn(string.Format("ClosePrinter({0}) Error... Prn=[{1}]"
                                                         , hPrinter
                                                         , _OutputPrinterName));
                        }
                    }
                }
                else
                {
                    PrintController.MemoryInfoLog(Logger, "StartDoc Error");
                    Logger.Error(string.Format("StartDoc({0}) Error... Prn=[{1}]", hDc, _OutputPrinterName));
                    AbortPrint();
                }
            }
            else
            {
                PrintController.MemoryInfoLog(Logger, "CreateDC Error");
                Logger.Error(string.Format("CreateDC({0}, {1}, {2}, {3}) Error... Prn=[{4}]", "WINSPOOL", _OutputPrinterName, null, hDrvDevModeTrg, _OutputPrinterName));
                AbortPrint();
            }

            // Deletes the DC on every path where CreateDC succeeded.
            if (hDc != IntPtr.Zero && !Win32Wrapper.DeleteDC(hDc))
            {
                PrintController.MemoryInfoLog(Logger, "DeleteDC Error");
                Logger.Warn(string.Format("DeleteDC({0}) Error... Prn=[{1}]"
                                             , hDc
                                             , _OutputPrinterName));
            }

            PrintController.MemoryInfoLog(Logger, "Print End");
            Logger.Debug("EmfPrintJob.Print() - end");
        }

        /// <summary>
        /// Prints pages from _PrintingPage onward until the list runs out, cancel is detected or a
        /// page fails. Exceptions are caught per page and turned into Abort or Error status, so
        /// nothing escapes to Print.
        /// </summary>
        protected virtual void PrintPage(IntPtr hDc, IntPtr hPrinter, Win32Wrapper.PRINTER_INFO_2 pPrinter)
        {
            Logger.Debug(string.Format("EmfPrintJob.PrintPage(hDc:0x{0,0:X5},hPrinter:0x0x{1,0:X5},pPrinter:0x0x{2,0:X5}) - start", hDc, hPrinter, pPrinter));

            // Stays false until a DEVMODE buffer exists, then stays true for every later page.
            bool isSetDevModeEx = false;
            Emf targetEmf = null;
            byte[] outResultDevMode = null;

            while (_EmfList.HasMorePages(_PrintingPage))
            {
                try
                {
                    int status;

                    // Spooler job status is checked only when the profile enables CheckJobStatus
                    // for this printer; the error or deleting bits count as a cancel.
                    if (IsCheckJobStatus(_Properties, _Profile, _OutputPrinterName))
                    {
                        status = PrinterInfo.GetJobStatus(hPrinter, PrintJobID, Logger);
                        Logger.Debug(string.Format("status = [{0}]", status));
                        if (((status) & JOB_STATUS_ERROR) > 0)
                        {
                            // エラー
                            _IsPrintCancel = true;
                        }
                        if (((status) & JOB_STATUS_DELETING) > 0)
                        {
                            // 取消し
                            _IsPrintCancel = true;
                        }
                    }

                    // A cancel flag from the status check, or from an earlier page, stops the loop
                    // before the next page starts.
                    if (_IsPrintCancel)
                    {
                        // 印刷中断処理
                        AbortPrint();
                        break;
                    }

                    Logger.Debug(string.Format("_PrintingPage:{0}", _PrintingPage));

                    targetEmf = (Emf)_EmfList[_PrintingPage];
                    Logger.Debug(string.Format("targetEmf:{0}", targetEmf));

                    _TrayMode = GetTrayMode(_Properties, _Profile, _OutputPrinterName);
                    if (_BufferDevMode != null)
                    {
                        isSetDevModeEx = true;
                    }
                    // Device settings are applied to the first page and again whenever a page
                    // header differs from the previous one. The DC returned then replaces hDc for
                    // the rest of this loop.
                    if (_PrintingPage == 0 || !targetEmf.Header.CompareTo(_PreviousEmfHeader))
                    {
                        hDc = _DmPrinterSettings.SetDeviceModeStructureEx(hDc, targetEmf.Header, hPrinter, _OutputPrinterName, ref _BufferDevMode, out outResultDevMode, pPrinter.pPortName, _TrayMode, _IsUseDriverSettings, isSetDevModeEx, IntPtr.Zero);
                        _ClientPrintEventArgs.ApiErrorInfo = _DmPrinterSettings.ErrorInfo;
                    }
                    _PreviousEmfHeader = targetEmf.Header;

                    // Physical printable size in millimetres and printable resolution in pixels;
                    // SetRectangle turns these into the target rectangle.
                    double nSizeMMx = Win32Wrapper.GetDeviceCaps(hDc, HORZSIZE);
                    double nSizeMMy = Win32Wrapper.GetDeviceCaps(hDc, VERTSIZE);
                    Logger.Debug(string.Format("nSizeMMx = [{0}] nSizeMMy = [{1}]", nSizeMMx, nSizeMMy));

                    int nPrnDotX = Win32Wrapper.GetDeviceCaps(hDc, HORZRES);  //プリンタのイメージングビルトの幅を返します。
                    int nPrnDotY = Win32Wrapper.GetDeviceCaps(hDc, VERTRES);  //プリンタのイメージングビルトの高さを返します。

                    Logger.Debug(string.Format("nPrnDotX = [{0}] nPrnDotY = [{1}]", nPrnDotX, nPrnDotY));

                    Logger.Debug(string.Format("EmfHeader.Reduce = [{0}]",targetEmf.Header.Reduce.IntValue));
                    // Any Reduce value other than NotReduced stretches the page to the full
                    // printable area.
                    bool isScaling = (targetEmf.Header.Reduce != Fit.Windows.Data.Types.ReduceType.NotReduced);
                    Logger.Debug(string.Format("IsScaling =[{0}]", isScaling));
                    Rectangle rc = SetRectangle(hDc
                                                 , targetEmf.Header.XSizeMicronMillimeters
                                                 , targetEmf.Header.YSizeMicronMillimeters
                                                 , nPrnDotX
                                                 , nPrnDotY
                                                 , nSizeMMx
                                                 , nSizeMMy
                                                 , isScaling);

                    if (Win32Wrapper.StartPage(hDc) <= 0)
                    {
                        PrintController.MemoryInfoLog(Logger, "StartPage Error");
                        throw new Exception(string.Format("StartPage({0}) Error... Prn=[{1}]", hDc, _OutputPrinterName));
                    }

                    DoPrintMetafile(hDc, targetEmf, rc);

                    if (Win32Wrapper.EndPage(hDc) <= 0)
                    {
                        PrintController.MemoryInfoLog(Logger, "EndPage Error");
                        throw new Exception(string.Format("EndPage({0}) Error... Prn=[{1}]", hDc, _OutputPrinterName));
                    }

                    // EndPrint throws unless the status is still Success, so a page after an abort
                    // or error ends the loop through the catch below.
                    EndPrint();

                    _PrintedSize += targetEmf.PrintData.Length;
                    // The page number reported is the user-chosen number when a subset was
                    // printed, otherwise the 1-based position, so the third page in the list is
                    // reported as 3.
                    if (_PrintPages != null)
                    {
                        _ClientPrintEventArgs.AddPrintedPage(_PrintPages[_PrintingPage]);
                    }
                    else
                    {
                        _ClientPrintEventArgs.AddPrintedPage(_PrintingPage + 1);
                    }
                    _ClientPrintEventArgs.PrintedSize = _PrintedSize;
                    _PrintingPage++;
                    continue;
                }
                catch (System.Exception e)
                {
                    ExceptionLog.detailLog(Logger, e);
                    // An abort status already recorded is kept; any other failure is reported as
                    // Error with the exception.
                    if (_ClientPrintEventArgs.ResultStatus == ResultStatus.Abort)
                    {
                        Logger.Warn("Detect abort.");
                    }
                    else
                    {
                        _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                        _ClientPrintEventArgs.ResultCode = -1;
                        _ClientPrintEventArgs.Exception = e;
                    }
                    _IsPrintCancel = true;
                    break;
                }
                finally
                {
                    // Each page's data is released after its attempt, printed or failed, so only
                    // one page's bytes are held at a time.
                    if (targetEmf != null)
                    {
                        targetEmf.ClearData();
                        targetEmf.ReleasePrintData();
                    }
                }
            }
            Logger.Debug("EmfPrintJob.PrintPage() - end");
        }

        /// <summary>
        /// Called after each page; turns a cancel or non-success status into an exception for
        /// PrintPage to catch, throwing an empty Exception when cancelled.
        /// </summary>
        private void EndPrint()
        {
            Logger.Debug(string.Format("EndPrint start / [{0}]Page", _PrintingPage + 1));
            if (_IsPrintCancel)
            {
                AbortPrint();
            }
            if (_ClientPrintEventArgs.ResultStatus != ResultStatus.Success)
            {
                if (!_IsPrintCancel)
                {
                    throw new Exception(string.Format("{0} [{1}]", "EndPrint Error.", _OutputPrinterName));
                }
                else
                {
                    throw new Exception();
                }
            }
            Logger.Debug(string.Format("EndPrint end / Result=[{0}]", _ClientPrintEventArgs.ResultStatus));
        }

        /// <summary>
        /// Computes the rectangle in device pixels that the metafile is played into. With scaling
        /// it covers the whole printable area less one pixel. Otherwise sizeX and sizeY are in
        /// micrometres: with 4800 px across 203 mm and a 210000 µm page, the ratio is 203/210 and
        /// the width is 4800*210/203 = 4965. In few-margin mode it is dpi*µm/25400, such as
        /// 600*210000/25400 = 4960; both axes use the horizontal dpi.
        /// </summary>
        protected virtual Rectangle SetRectangle(IntPtr hDc
                                                    , int sizeX
                                                    , int sizeY
                                                    , int nPrnDotX
                                                    , int nPrnDotY
                                                    , double nSizeMMx
                                                    , double nSizeMMy
                                                    , bool isScaling)
        {
            Rectangle rc = new Rectangle();
            rc.X = 0;
            rc.Y = 0;

            if (isScaling)
            {
                rc.Width = nPrnDotX - 1;
                rc.Height = nPrnDotY - 1;
            }
            else
            {
                Logger.Debug(string.Format("OutputMMx = [{0}] OutputMMy = [{1}]", sizeX, sizeY));
                double sizeRatio_x = nSizeMMx / ((double)sizeX / 1000.0);
                double sizeRatio_y = nSizeMMy / ((double)sizeY / 1000.0);

                // Convert.ToBoolean turns a missing key into false, so normal-margin mode is the
                // default.
                bool isFewMarginMode = Convert.ToBoolean(_Properties["IsFewMarginMode"]);
                Logger.Debug(string.Format("isFewMarginMode =[{0}]", isFewMarginMode));

                if (isFewMarginMode)
                {
                    rc.Width = (int)(Win32Wrapper.GetDeviceCaps(hDc, LOGPIXELSX) * (double)sizeX / 25400.0);
                    rc.Height = (int)(Win32Wrapper.GetDeviceCaps(hDc, LOGPIXELSX) * (double)sizeY / 25400.0);
                }
                else
                {
                    rc.Width = (int)(nPrnDotX / sizeRatio_x);
                    rc.Height = (int)(nPrnDotY / sizeRatio_y);
                }
                Logger.Debug(string.Format("rc.right = [{0}] rc.bottom = [{1}]", rc.Width, rc.Height));
            }
            return rc;
        }

        /// <summary>
        /// Rebuilds a metafile handle from the page bytes, plays it into the DC and deletes the
        /// handle again. Any failure throws, so the caller's catch decides the status.
        /// </summary>
        protected virtual bool DoPrintMetafile(IntPtr hDc, Emf targetEmf, Rectangle rect)
        {
            bool ret = true;
            bool deleteEmfRet = true;
            IntPtr hEmf = IntPtr.Zero;

            Win32Wrapper.RECT rMem;
            rMem = new Win32Wrapper.RECT();
            // SetRectangle as shown sets X and Y to 0, so Width and Height act as the right and
            // bottom edges.
            rMem.top = rect.X;
            rMem.left = rect.Y;
            rMem.right = rect.Width;
            rMem.bottom = rect.Height;

            hEmf = Win32Wrapper.SetEnhMetaFileBits(targetEmf.PrintData.Length, targetEmf.PrintData);
            if (hEmf == IntPtr.Zero)
            {
                PrintController.MemoryInfoLog(Logger, "SetEnhMetaFileBits Error");
                throw new Exception(string.Format("SetEnhMetaFileBit({0}, {1}) Error... Prn=[{2}])", targetEmf.PrintData.Length, targetEmf.PrintData, _OutputPrinterName));
            }

            PrintController.MemoryInfoLog(Logger, "PlayEnhMetaFile");
            int result = Win32Wrapper.PlayEnhMetaFile(hDc, hEmf, ref rMem);
            Logger.Debug(string.Format("*************** PlayEnhMetaFile=[{0}]", result));
            // PlayEnhMetaFile returns 0 on failure; the metafile handle is deleted before throwing
            // so it is not left open.
            if (result == 0)
            {
                // EMFを削除してエラーログを表示して終了。
                PrintController.MemoryInfoLog(Logger, "PlayEnhMetaFile Error");
                deleteEmfRet = Win32Wrapper.DeleteEnhMetaFile(hEmf);
                if (!deleteEmfRet)
                {
                    PrintController.MemoryInfoLog(Logger, "DeleteEnhMetaFile Error");
                    Logger.Warn(string.Format("DeleteEnhMetaFile Error... Prn=[{0}]", _OutputPrinterName));
                }
                throw new Exception(string.Format("PlayEnhMetaFile Error({0}, {1}, {2})... Prn=[{3}]", hDc, hEmf, rMem, _OutputPrinterName));
            }

            deleteEmfRet = Win32Wrapper.DeleteEnhMetaFile(hEmf);
            Logger.Debug(string.Format("*************** DeleteEnhMetaFile=[{0}]", deleteEmfRet));
            if (!deleteEmfRet)
            {
                PrintController.MemoryInfoLog(Logger, "DeleteEnhMetaFile Error");
                Logger.Warn(string.Format("DeleteEnhMetaFile Error... Prn=[{0}]", _OutputPrinterName));
            }
            return ret;
        }

        /// <summary>
        /// Only records the abort: it sets the cancel flag and the Abort status and makes no
        /// spooler call itself. The surrounding loop and Print stop on the flag. If building the
        /// abort message throws, Error status is recorded instead.
        /// </summary>
        public override ClientPrintEventArgs AbortPrint()
        {
            Logger.Debug("AbortPrint()");
            try
            {
                _IsPrintCancel = true;
                _ClientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                _ClientPrintEventArgs.ResultCode = -1;
                _ClientPrintEventArgs.Exception = new Exception(Resources.Text_ErrorMsg_Aborted);
            }
            catch (System.Exception e)
            {
                ExceptionLog.detailLog(Logger, e);
                _ClientPrintEventArgs.ResultStatus = ResultStatus.Error;
                _ClientPrintEventArgs.ResultCode = -1;
                _ClientPrintEventArgs.Exception = e;
            }

            return _ClientPrintEventArgs;
        }

        /// <summary>
        /// Page data is disposed only when asked to; otherwise the list is left to the caller.
        /// </summary>
        public override void Dispose(bool isDisposePrintData)
        {
            if (isDisposePrintData)
            {
                _EmfList.Dispose(isDisposePrintData);
            }
        }

        /// <summary>
        /// Starts from the TrayMode property (0 when missing) and lets the profile's EnumMode entry
        /// override it. The section name is the printer name, with PrinterPrefix put in front when
        /// that key is present, so prefix "P-" and printer "Office" look up "P-Office".
        /// </summary>
        protected int GetTrayMode(IDictionary properties, WinProfile profile, string printerName)
        {
            int tmpTrayMode = Convert.ToInt32(properties["TrayMode"]);

            if (properties.Contains("PrinterPrefix"))
            {
                string tmpPrinterName = (string)properties["PrinterPrefix"] + printerName;
                tmpTrayMode = profile.GetProperty(tmpPrinterName, "EnumMode", tmpTrayMode);
                Logger.Debug(string.Format("cpiPrinterName=[{0}], trayMode=[{1}]", tmpPrinterName, tmpTrayMode));
            }
            else
            {
                tmpTrayMode = profile.GetProperty(printerName, "EnumMode", tmpTrayMode);
                Logger.Debug(string.Format("printerName=[{0}], trayMode=[{1}]", printerName, tmpTrayMode));
            }

            return tmpTrayMode;
        }

        /// <summary>
        /// Only the profile is consulted, keyed by printer name and defaulting to false; the
        /// properties argument is not read.
        /// </summary>
        protected bool IsCheckJobStatus(IDictionary properties, WinProfile profile, string printerName)
        {
            return profile.GetProperty(printerName, "CheckJobStatus", false);
        }
    }
}
