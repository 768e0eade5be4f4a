/*
 * Prints data either from an IPrintData array or from a PrintDataParser built over a file path,
 * byte array or stream, using a property dictionary that is first filled with defaults. DoPrint
 * does everything on the calling thread and parses every page before printing. DoPrintThread runs
 * PrintThread on a new thread and builds the job straight from the parser. Both paths can first
 * show a printer selection dialog, then run the job, optionally poll the spooler, raise
 * PrintResult, and release the job and close the parser. The printJob field is shared so that
 * DoAbort, called from another thread, can reach the running job.
 */
namespace Fit.Windows.Client.Print
{
    #region using

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Printing;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Fit.Windows.Client.Util;
    using Fit.Windows.Data;
    using Fit.Windows.Data.Types;
    using Fit.Windows.Client.Logging;
    using Fit.Windows.Client.Print.Dialog.WPF;
    #endregion

    /// <summary>
    /// 印刷処理。
    /// </summary>
    public class PrintController
    {
        #region 変数

        /// <summary>
        /// Set by DoPrint or PrintThread once the job exists and read by DoAbort, possibly from
        /// another thread; it stays null until then.
        /// </summary>
        private IPrintJob printJob;
        /// <summary>
        /// Null when the instance was built from an IPrintData array; when it is set, it decides
        /// which data path both print methods take, and Dispose closes it.
        /// </summary>
        private PrintDataParser _PrintDataParser;
        /// <summary>
        /// Only used by DoPrint, and only when no parser exists; PrintThread falls back to it in
        /// the same case.
        /// </summary>
        private IPrintData[] _PrintDatas;
        /// <summary>
        /// The caller's dictionary with defaults added; the printer dialog writes the chosen
        /// printer name back into it, so the job built later sees that choice.
        /// </summary>
        private IDictionary _Properties;
        /// <summary>
        /// Worker running PrintThread; DoPrintThread joins it when IsWaitThread is true.
        /// </summary>
        private Thread _Thread;
        /// <summary>
        /// Set only when the logger was created here from LogId, and not when the caller passed
        /// one; it gates the status Info messages and every Logger.Close call.
        /// </summary>
        private string _LogId;

        #endregion

        #region プロパティ

        /// <summary>
        /// オーナーウィンドウ
        /// </summary>
        public Window Owner { get; set; }
        /// <summary>
        /// ロガー
        /// </summary>
        public ILogger Logger { get; private set; }
        /// <summary>
        /// 印刷の結果ステータス（ResyltStatus.Successが正常。それ以外の場合エラー）
        /// </summary>
        public ResultStatus Result { get; private set; }
        /// <summary>
        /// プリント作成後にデータを削除するか
        /// </summary>
        public bool IsDisposePrintData { get; set; }
        /// <summary>
        /// 印刷処理中か
        /// </summary>
        public bool IsBusy { get; private set; }

        #endregion

        /// <summary>
        /// 印刷処理を行うコンストラクタ
        /// </summary>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        /// <exception cref="IOException">ファイルが開けなかった場合。</exception>
        /// <exception cref="System.UnauthorizedAccessException">アクセス権の無かった場合。</exception>
        /// <exception cref="ArgumentNullException">パスが null の場合。</exception>
        /// <exception cref="ArgumentException">空の文字列だった場合。</exception>
        private PrintController(IDictionary properties, ILogger logger)
        {
            // Defaults are applied first because GetLogger and the checks below need a non-null
            // dictionary.
            this._Properties = SetDefaultProperties(properties);
            this.Logger = GetLogger(this._Properties, logger);
            // A logger passed in by the caller is never closed by this class, because _LogId stays
            // null in that case.
            if (logger == null && this._Properties.Contains(PrintConstants.C_PROPERTIES_LOGID))
            {
                this._LogId = (String)(this._Properties[PrintConstants.C_PROPERTIES_LOGID]);
            }
            // Result starts as Error, so reading it before a print has finished reports failure.
            this.Result = ResultStatus.Error;
            this.IsBusy = false;
            // The default of true is overridden by IsDisposePrintData through Convert.ToBoolean,
            // which accepts a bool or a "true"/"false" string.
            this.IsDisposePrintData = true;
            if (this._Properties.Contains(PrintConstants.C_PROPERTIES_DISPOSE_PRINT_DATA))
            {
                this.IsDisposePrintData = Convert.ToBoolean(this._Properties[PrintConstants.C_PROPERTIES_DISPOSE_PRINT_DATA]);
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義データ指定）
        /// </summary>
        /// <param name="printDatas">様式定義データ</param>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        /// <exception cref="IOException">ファイルが開けなかった場合。</exception>
        /// <exception cref="System.UnauthorizedAccessException">アクセス権の無かった場合。</exception>
        /// <exception cref="ArgumentNullException">パスが null の場合。</exception>
        /// <exception cref="ArgumentException">空の文字列だった場合。</exception>
        public PrintController(IPrintData[] printDatas, IDictionary properties, ILogger logger) : this(properties, logger)
        {
            this._PrintDatas = printDatas;
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析ファイル指定）
        /// </summary>
        /// <param name="filePath">様式定義解析ファイルパス</param>
        /// <param name="properties">印刷条件を指定する</param>
        public PrintController(string filePath, IDictionary properties) : this(properties, null)
        {
            try
            {
                // A failure is logged with the logger already built above and then rethrown, so
                // the caller never receives a half-built instance.
                this._PrintDataParser = new PrintDataParser(filePath, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析ファイル指定）
        /// </summary>
        /// <param name="filePath">様式定義解析ファイルパス</param>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        public PrintController(string filePath, IDictionary properties, ILogger logger) : this(properties, logger)
        {
            try
            {
                this._PrintDataParser = new PrintDataParser(filePath, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析データ指定）。
        /// </summary>
        /// <param name="byteArrayData">様式定義解析データ</param>
        /// <param name="properties">印刷条件を指定する</param>
        public PrintController(byte[] byteArrayData, IDictionary properties) : this(properties, null)
        {
            try
            {
                this._PrintDataParser = new PrintDataParser(byteArrayData, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析データ指定）。
        /// </summary>
        /// <param name="byteArrayData">様式定義解析データ</param>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        public PrintController(byte[] byteArrayData, IDictionary properties, ILogger logger) : this(properties, logger)
        {
            try
            {
                this._PrintDataParser = new PrintDataParser(byteArrayData, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析のStreamデータ指定。）
        /// </summary>
        /// <param name="stream">様式定義解析データが読み込まれたStream</param>
        /// <param name="properties">印刷条件を指定する</param>
        public PrintController(Stream stream, IDictionary properties) : this(properties, null)
        {
            try
            {
                this._PrintDataParser = new PrintDataParser(stream, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析のStreamデータ指定。）
        /// </summary>
        /// <param name="stream">様式定義解析データが読み込まれたStream</param>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        public PrintController(Stream stream, IDictionary properties, ILogger logger) : this(properties, logger)
        {
            try
            {
                this._PrintDataParser = new PrintDataParser(stream, this.Logger);
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
        }
        /// <summary>
        /// 印刷処理を行うコンストラクタ（様式定義解析のStreamデータ指定。）
        /// </summary>
        /// <remarks>
        /// allowNonCompressData が false の場合、圧縮されていないデータは InvalidDataException となります。
        /// </remarks>
        /// <param name="stream">様式定義解析データが読み込まれたStream</param>
        /// <param name="properties">印刷条件を指定する</param>
        /// <param name="logger">ログを出力する。デフォルトは出力しない</param>
        /// <param name="allowNonCompressData">Streamデータに圧縮されていないデータを許可するか</param>
        public PrintController(Stream stream, IDictionary properties, ILogger logger, bool allowNonCompressData) : this(stream, properties, logger)
        {
            try
            {
                // Runs after the chained constructor has opened the parser. Unless uncompressed
                // data is allowed, it rejects it, and the catch block closes that parser because
                // the object never reaches the caller.
                if (!allowNonCompressData && !this._PrintDataParser.IsCompressData)
                {
                    throw new InvalidDataException("Uncompress Data");
                }
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                this._PrintDataParser.Close();
                throw ex;
            }
        }

        /// <summary>
        /// 印刷ジョブと様式定義解析ファイルのリソースを解放する
        /// </summary>
        /// <param name="printJob">印刷ジョブ</param>
        private void Dispose(IPrintJob printJob)
        {
            // Releases the job first, passing IsDisposePrintData, and then closes the parser.
            // Either one may be null; DoPrintThread calls this with null on cancel just to close
            // the parser.
            if (printJob != null)
            {
                printJob.Dispose(this.IsDisposePrintData);
            }
            if (this._PrintDataParser != null)
            {
                this._PrintDataParser.Close();
            }
        }

        #region 印刷イベント

        /// <summary>
        /// 印刷処理のデリゲート
        /// </summary>
        /// <param name="sender">本プラグインのクラス</param>
        /// <param name="e">印刷処理の結果</param>
        public delegate void ClientPrintEventHandler(object sender, ClientPrintEventArgs e);

        /// <summary>
        /// プリンタ選択ダイアログ表示のデリゲート
        /// </summary>
        /// <returns>OKボタンで抜けた場合はTrue。それ以外ではFalse。</returns>
        private delegate bool ShowWpfPrinterSelectDialogDelegate();

        /// <summary>
        /// 印刷処理結果
        /// </summary>
        public event ClientPrintEventHandler PrintResult;

        /// <summary>
        /// 印刷処理結果送出
        /// </summary>
        /// <param name="e">e</param>
        protected virtual void OnPrintResult(ClientPrintEventArgs e)
        {
            // Result and IsBusy are updated before the handlers run, so a handler reading them
            // sees the final state. In the threaded path this runs on the worker thread.
            Logger.Debug("PrintController.OnPrintResult()");
            this.Result = e.ResultStatus;
            this.IsBusy = false;
            if (PrintResult != null)
                PrintResult(this, e);
        }

        #endregion

        #region 印刷処理

        /// <summary>
        /// 印刷を順次処理createThread()で作成したスレッド内で行います
        /// PrinterSelectDialogMode(プリンタ選択ダイアログの表示モードが有効の場合)
        /// </summary>
        /// <returns>ResultStatus</returns>
        public ResultStatus DoPrintThread()
        {
            // Stays Success when the caller does not wait for the worker; the real outcome then
            // arrives only through PrintResult.
            ResultStatus result = ResultStatus.Success;

            Logger.Debug("PrintController.DoPrintThread() - start");
            if (!String.IsNullOrEmpty(this._LogId))
            {
                Logger.Info(Fit.Windows.Client.Properties.Resources.Log_StatusPrinting);
            }
            this.IsBusy = true;
            // The dialog is resolved on the calling thread, or through the UI dispatcher, before
            // any worker thread exists.
            if (this.ShowPrinterSelectDialog())
            {
                this._Thread = new Thread(this.PrintThread);
                this._Thread.Start();
                // 呼出し元がスレッドの終了を待つ場合は、印刷結果を返す
                if (Convert.ToBoolean(_Properties[PrintConstants.C_PROPERTIES_ISWAITTHREAD]))
                {
                    _Thread.Join();
                    result = this.Result;
                }
            }
            else
            {
                // ダイアログがキャンセルされた場合は中断として結果を通知する
                ClientPrintEventArgs clientPrintEventArgs = new ClientPrintEventArgs();
                // Cancel path: ResultCode -1 with Abort is reported. No job exists yet, so
                // Dispose(null) only closes the parser.
                clientPrintEventArgs.ResultCode = -1;
                result = ResultStatus.Abort;
                clientPrintEventArgs.ResultStatus = result;
                this.OnPrintResult(clientPrintEventArgs);
                this.Dispose(null);
                if (!String.IsNullOrEmpty(this._LogId))
                {
                    Logger.Info(Fit.Windows.Client.Properties.Resources.Log_StatusEnd);
                    Logger.Close();
                }
            }
            Logger.Debug(String.Format("PrintController.DoPrintThread() - end / RC=[{0}]", result));
            return result;
        }
        /// <summary>
        /// 印刷ダイアログを表示する
        /// <remarks>
        /// PrinterSelectDialogModeが指定された場合のみ表示を行います
        /// </remarks>
        /// <returns>Dialogの結果</returns>
        private bool ShowPrinterSelectDialog()
        {
            bool result = true;
            // Absent or false means no dialog and a result of true. Converting to a string first
            // lets both a bool and a "True"/"False" string work.
            if (_Properties.Contains(PrintConstants.C_PROPERTIES_PRINTER_SELECT_DIALOGMODE) && Convert.ToBoolean(Convert.ToString(_Properties[PrintConstants.C_PROPERTIES_PRINTER_SELECT_DIALOGMODE])))
            {
                System.Windows.Threading.Dispatcher dispatcher = null;
                // With no WPF Application, the dialog is shown directly on the current thread.
                if (System.Windows.Application.Current != null)
                {
                    dispatcher = System.Windows.Application.Current.Dispatcher;
                    // From a non-UI thread the dialog is marshalled with a synchronous Invoke, and
                    // the boxed bool it returns is unboxed.
                    if (dispatcher.CheckAccess())
                    {
                        if(!this.ShowWpfPrinterSelectDialog())
                        {
                            result = false;
                        }
                    }
                    else
                    {
                        result = (bool)dispatcher.Invoke(DispatcherPriority.Normal, new ShowWpfPrinterSelectDialogDelegate(this.ShowWpfPrinterSelectDialog));
                    }
                }
                else
                {
                    if (!this.ShowWpfPrinterSelectDialog())
                    {
                        result = false;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// ShowPrinterSelectDialog で利用するWPF版のプリンタ選択ダイアログ
        /// </summary>
        /// <returns>OKボタンで抜けた場合はTrue。それ以外ではFalse。</returns>
        private bool ShowWpfPrinterSelectDialog()
        {
            bool result = true;

            try
            {
                // The owner comes from DialogOwner, which SetDefaultProperties fills with Owner as
                // it was during construction; centring is applied only when it is non-null.
                Window ownerWindow = (Window)(this._Properties[PrintConstants.C_PROPERTIES_DIALOGOWNER]);
                SelectPrinterDialog selectPrinterDialog = new SelectPrinterDialog();
                // Preselects the printer named in OutputPrinterName, if there is one.
                if (_Properties.Contains(PrintConstants.C_PROPERTIES_OUTPUTPRINTERNAME))
                {
                    selectPrinterDialog.PrinterName = Convert.ToString(_Properties[PrintConstants.C_PROPERTIES_OUTPUTPRINTERNAME]);
                }
                selectPrinterDialog.Logger = this.Logger;
                if (ownerWindow != null)
                {
                    selectPrinterDialog.Owner = ownerWindow;
                    selectPrinterDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                }
                selectPrinterDialog.ShowDialog();
                // DialogResult is nullable; only an explicit true counts as OK. The choice is
                // stored in OutputPrinterName so that the job built afterwards prints there.
                if (selectPrinterDialog.DialogResult.HasValue && selectPrinterDialog.DialogResult.Value)
                {
                    _Properties[PrintConstants.C_PROPERTIES_OUTPUTPRINTERNAME] = selectPrinterDialog.PrinterName;
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }
        /// <summary>
        /// 印刷を順次処理を行うメソッド。
        /// </summary>
        private void PrintThread()
        {
            Logger.Debug("PrintController.PrintThreadStart() - start");
            this.IsBusy = true;
            // Stays null until either the job runs or the catch block builds a replacement, so
            // every later step has an args object.
            ClientPrintEventArgs clientPrintEventArgs = null;
            try
            {
                // The background path builds the job from the parser when there is one, otherwise
                // from the IPrintData array.
                printJob = _PrintDataParser != null ? GetPrintJob(_PrintDataParser, _PrintDataParser.Type) : GetPrintJob(_PrintDatas);
                Logger.Debug("PrintController.PrintThreadStart() - [GetPrintJob]");
                // ExecutePrint blocks this worker thread until the job returns its result.
                clientPrintEventArgs = printJob.ExecutePrint();
                Logger.Debug("PrintController.PrintThreadStart() - [ExecutePrint]");
                // A run that printed no pages is reported as Error whatever status the job
                // returned.
                if (clientPrintEventArgs.PrintedPageCount == 0)
                {
                    clientPrintEventArgs.ResultStatus = ResultStatus.Error;
                }
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);

                // These fresh args carry no printer name or job ID; the cancel that
                // CheckSpoolerStatus then attempts for Error fails quietly inside CancelPrintJob.
                clientPrintEventArgs = new ClientPrintEventArgs();
                clientPrintEventArgs.Exception = ex;
                clientPrintEventArgs.ResultStatus = ResultStatus.Error;
                if (!String.IsNullOrEmpty(this._LogId))
                {
                    Logger.Error(String.Format(Fit.Windows.Client.Properties.Resources.Log_StatusError, ex.Message));
                }
            }
            finally
            {
                try
                {
                    // Job and parser are released before the spooler is polled. A failure here is
                    // only logged, so it cannot change the result already computed.
                    this.Dispose(printJob);
                }
                catch (Exception ex)
                {
                    ExceptionLog.detailLog(this.Logger, ex);
                    Logger.Error(String.Format("PrintController.Dispose Error(PrintThread) : {0}", ex.Message), ex);
                }
            }

            // May turn the status into Success or SuccessKeepJob after polling, or cancel the
            // spooled job for a failed result.
            this.CheckSpoolerStatus(clientPrintEventArgs);
            Logger.Debug("PrintController.PrintThread() - [CheckSpoolerStatus]");
            this.Result = clientPrintEventArgs.ResultStatus;
            this.OnPrintResult(clientPrintEventArgs);
            Logger.Debug(String.Format("PrintController.PrintThreadStart() - end / RC=[{0}]", this.Result));
            // The logger is closed only after PrintResult handlers have run, so they can still log
            // through it.
            if (!String.IsNullOrEmpty(this._LogId))
            {
                Logger.Info(Fit.Windows.Client.Properties.Resources.Log_StatusEnd);
                Logger.Close();
            }
        }
        /// <summary>
        /// 印刷を順次処理を行う。
        /// </summary>
        /// <returns>結果状態。ResultStatus.Success 以外の場合印刷エラー。</returns>
        public ResultStatus DoPrint()
        {
            Logger.Debug("PrintController.DoPrint() - start");
            if (!String.IsNullOrEmpty(_LogId))
            {
                Logger.Info(Fit.Windows.Client.Properties.Resources.Log_StatusPrinting);
            }
            ClientPrintEventArgs clientPrintEventArgs = null;
            IPrintData[] printDatas = null;
            try
            {
                if (this.ShowPrinterSelectDialog())
                {
                    // 様式定義データを処理するするデータを決める
                    // 通常は様式定義解析ファイルから様式定義データを複製して利用する
                    // ファイルを利用しない場合は、様式定義データを指定された場合。指定がない場合はエラーでメソッドは抜ける
                    if (_PrintDatas != null && _PrintDataParser == null)
                    {
                        printDatas = _PrintDatas;
                    }
                    else if (_PrintDataParser != null)
                    {
                        printDatas = _PrintDataParser.DoParse();
                    }
                    // 印刷ジョブを取得して印刷を順次実行する
                    printJob = GetPrintJob(printDatas);
                    clientPrintEventArgs = printJob.ExecutePrint();

                    // Runs on the calling thread, so with IsStatusCheck enabled DoPrint blocks
                    // until the spooler reports an end state.
                    this.CheckSpoolerStatus(clientPrintEventArgs);
                }
                else
                {
                    // Dialog cancelled: Abort with ResultCode -1 is reported, and no job is
                    // created.
                    clientPrintEventArgs = new ClientPrintEventArgs();
                    clientPrintEventArgs.ResultCode = -1;
                    this.Result = ResultStatus.Abort;
                    clientPrintEventArgs.ResultStatus = ResultStatus.Abort;
                }
                // OnPrintResult has already set Result from the same args, so the assignment below
                // does not change the value.
                this.OnPrintResult(clientPrintEventArgs);
                this.Result = clientPrintEventArgs.ResultStatus;
                Logger.Debug(String.Format("PrintController.DoPrint() - end / RC=[{0}]", this.Result));
                if (!String.IsNullOrEmpty(this._LogId))
                {
                    Logger.Info(Fit.Windows.Client.Properties.Resources.Log_StatusEnd);
                }
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                if (!String.IsNullOrEmpty(this._LogId))
                {
                    Logger.Info(String.Format(Fit.Windows.Client.Properties.Resources.Log_StatusEnd, ex.Message));
                }
                throw ex;
            }
            catch (Exception ex)
            {
                ExceptionLog.detailLog(this.Logger, ex);
                if (!String.IsNullOrEmpty(this._LogId))
                {
                    Logger.Info(String.Format(Fit.Windows.Client.Properties.Resources.Log_StatusError, ex.Message));
                }
                throw ex;
            }
            finally
            {
                // Runs after success and after any rethrown exception. Close and Dispose failures
                // are only logged, so an exception already in flight is what the caller sees.
                try
                {
                    if (!String.IsNullOrEmpty(this._LogId))
                    {
                        Logger.Close();
                    }
                    this.Dispose(printJob);
                }
                catch (Exception ex)
                {
                    Logger.Error(String.Format("PrintController.Dispose Error(DoPrint) : {0}", ex.Message), ex);
                }
            }
            return this.Result;
        }
        /// <summary>
        /// スプーラの状態をチェックし、必要なら印刷キャンセルを行う
        /// </summary>
        /// <param name="clientPrintEventArgs">印刷処理結果</param>
        private void CheckSpoolerStatus(ClientPrintEventArgs clientPrintEventArgs)
        {
            // IsStatusCheck defaults to false, and Convert.ToBoolean of a missing key yields
            // false.
            bool statusCheck = Convert.ToBoolean(_Properties[PrintConstants.C_PROPERTIES_ISSTATUSCHECK]);
            Logger.Debug(String.Format("StatusCheck=[{0}]", statusCheck));

            // Polling happens only for a result that is not Error with the check enabled;
            // otherwise the else branch cancels any job that did not succeed.
            if (clientPrintEventArgs.ResultStatus != ResultStatus.Error && statusCheck)
            {
                Logger.Debug(String.Format("JobID[{0}] [JobStatus] Status check START!", clientPrintEventArgs.PrintJobID));

                int statusVal = 0;
                int cnt = 0;
                int sleepTime = 1000; // 1秒

                while (true)
                {
                    // An Abort status on the args cancels the spooled job and ends polling at
                    // once.
                    if (clientPrintEventArgs.ResultStatus == ResultStatus.Abort)
                    {
                        Logger.Debug(String.Format("JobID[{0}] [JobStatus] Abort request detected.", clientPrintEventArgs.PrintJobID));
                        this.CancelPrintJob(clientPrintEventArgs.PrinterName, clientPrintEventArgs.PrintJobID);
                        break;
                    }
                    // cnt counts polls. The status query receives the logger only when cnt reaches
                    // 10: the first such poll is the 11th, about ten seconds in, and after the
                    // reset every tenth poll gets it.
                    if (cnt == 10)
                    {
                        statusVal = PrinterInfo.GetJobStatus(clientPrintEventArgs.PrinterName, clientPrintEventArgs.PrintJobID, Logger);
                        cnt = 0;
                    }
                    else
                    {
                        statusVal = PrinterInfo.GetJobStatus(clientPrintEventArgs.PrinterName, clientPrintEventArgs.PrintJobID, null);
                    }
                    // GetJobStatus returning -1 is treated as normal completion of the job.
                    if (statusVal == -1)
                    {
                        clientPrintEventArgs.ResultStatus = ResultStatus.Success;
                        Logger.Debug(String.Format("JobID[{0}] [JobStatus] Normal End.", clientPrintEventArgs.PrintJobID));
                        break;
                    }
                    // PRINTED (128) with the job still in the queue means the spooler keeps the
                    // printed job. Without this exit the loop would wait forever for it.
                    if ((statusVal & (int)Win32Wrapper.JOB_STATUS.PRINTED) > 0) // スプール完了かつジョブ保持
                    {
                        clientPrintEventArgs.ResultStatus = ResultStatus.SuccessKeepJob;
                        Logger.Debug(String.Format("JobID[{0}] [JobStatus] Normal End.(keep job)", clientPrintEventArgs.PrintJobID));
                        break;
                    }
                    // Polls once per second until one of the exits above is taken.
                    Thread.Sleep(sleepTime);
                    cnt++;
                }

                Logger.Debug(String.Format("JobID[{0}] [JobStatus] Status check END", clientPrintEventArgs.PrintJobID));
            }
            else
            {
                // Covers Error and Abort, whether or not the check was enabled: the job is removed
                // from the queue.
                if (clientPrintEventArgs.ResultStatus != ResultStatus.Success && clientPrintEventArgs.ResultStatus != ResultStatus.SuccessKeepJob)
                {
                    Logger.Debug(String.Format("Delete Job Prn=[{0}], JobId=[{1}]", clientPrintEventArgs.PrinterName, clientPrintEventArgs.PrintJobID));
                    this.CancelPrintJob(clientPrintEventArgs.PrinterName, clientPrintEventArgs.PrintJobID);
                }
            }
        }
        /// <summary>
        /// 印刷ジョブを取得する。
        /// </summary>
        /// <remarks>
        /// 本プラグイン内でしか使われないメソッドなので、圧縮ファイルのサポート追加の検討しない。
        /// </remarks>
        /// <param name="printDatas">様式定義データ</param>
        /// <returns>印刷ジョブ</returns>
        private IPrintJob GetPrintJob(IPrintData[] printDatas)
        {
            Logger.Debug("PrintController.GetPrintJob - start");
            // Null or empty input throws ArgumentException carrying the parameter name as its
            // message.
            if (printDatas == null || printDatas.Length <= 0)
            {
                throw new ArgumentException(nameof(printDatas));
            }
            IPrintJob result = null;
            // The job type is taken from the first element only, and all elements go to that one
            // job. A DataType not listed leaves the result null.
            DataType dataType = printDatas[0].DataType;
            switch (dataType)
            {
                case DataType.Emf:
                    result = new EmfPrintJob(printDatas, _Properties, Logger);
                    break;
                case DataType.EmfPlus:
                    result = new EmfPlusPrintJob(printDatas, _Properties, Logger);
                    break;
                case DataType.RawData:
                    result = new RawPrintJob(printDatas, _Properties, Logger);
                    break;
            }
            Logger.Debug(String.Format("PrintController.GetPrintJob() - end / type=[{0}]", dataType));
            return result;
        }
        /// <summary>
        /// 印刷ジョブを取得する。
        /// </summary>
        /// <remarks>
        /// 本プラグイン内でしか使われないメソッドなので、圧縮ファイルのサポート追加の検討しない。
        /// </remarks>
        /// <param name="parser">様式定義解析ファイル</param>
        /// <param name="dataType">印刷データタイプ</param>
        /// <returns>印刷ジョブ</returns>
        private IPrintJob GetPrintJob(PrintDataParser parser, DataType dataType)
        {
            Logger.Debug("PrintController.GetPrintJob - start");
            IPrintJob result = null;
            // Same mapping as the array overload, but the job receives the parser itself and the
            // type comes from parser.Type.
            switch (dataType)
            {
                case DataType.Emf:
                    result = new EmfPrintJob(parser, _Properties, Logger);
                    break;
                case DataType.EmfPlus:
                    result = new EmfPlusPrintJob(parser, _Properties, Logger);
                    break;
                case DataType.RawData:
                    result = new RawPrintJob(parser, _Properties, Logger);
                    break;
            }
            Logger.Debug(String.Format("PrintController.GetPrintJob() - end / type=[{0}]", dataType));
            return result;
        }
        /// <summary>
        /// 印刷キャンセル
        /// </summary>
        /// <param name="printQueueName">プリンタキュー名</param>
        /// <param name="jobID">ジョブID</param>
        private void CancelPrintJob(String printQueueName, int jobID)
        {
            try
            {
                // Looks up the job through System.Printing on the local print server. A missing
                // job does nothing, and any exception is swallowed, so this cancel is best effort.
                LocalPrintServer printServer = new LocalPrintServer();
                PrintQueue printQueue = printServer.GetPrintQueue(printQueueName);
                PrintSystemJobInfo printSystemJobInfo = printQueue.GetJob(jobID);
                if (printSystemJobInfo != null)
                {
                    printSystemJobInfo.Cancel();
                }
            }
            catch
            {
                // 無視
            }
        }
        /// <summary>
        /// 印刷処理を中断する
        /// </summary>
        /// <returns>中断の結果</returns>
        public ResultStatus DoAbort()
        {
            Logger.Debug("PrintController.DoAbort() - start");

            ResultStatus status = ResultStatus.Error;
            // Returns Error when no job has been created yet, for example while the dialog is open
            // or before the worker starts; otherwise it returns the job's own abort result.
            if (printJob != null)
            {
                status = printJob.AbortPrint().ResultStatus;
            }

            Logger.Debug("PrintController.DoAbort() - end");
            return status;
        }

        #endregion

        #region 印刷処理メソッド

        /// <summary>
        /// Properties に初期値をセットする
        /// </summary>
        /// <param name="properties">印刷処理に指定するプロパティ</param>
        /// <returns>印刷処理で指定するプロパティの初期値があらかじめセットされた状態</returns>
        private IDictionary SetDefaultProperties(IDictionary properties)
        {
            // A null argument becomes a new Hashtable. Otherwise the caller's own dictionary
            // receives the added keys and is kept, so the caller sees them afterwards.
            if (properties == null)
            {
                properties = new Hashtable();
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_TRAYMODE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_TRAYMODE, TrayMode.InternalTables);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_PRINTDIALOGMODE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_PRINTDIALOGMODE, PrintDialogMode.NotUsePrintDialog);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_ISFEWMARGINMODE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_ISFEWMARGINMODE, false);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_SELECTPAPERMODE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_SELECTPAPERMODE, 0);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_DIALOGOWNER))
            {
                // Owner is read here, inside the constructor, so only its value at that moment is
                // stored.
                properties.Add(PrintConstants.C_PROPERTIES_DIALOGOWNER, this.Owner);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_TRAYSTARTIDX))
            {
                properties.Add(PrintConstants.C_PROPERTIES_TRAYSTARTIDX, 0);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_ISSWAPXYONDMPAPERUSER))
            {
                properties.Add(PrintConstants.C_PROPERTIES_ISSWAPXYONDMPAPERUSER, false);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_ISPAPERSIZEINCHIMODE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_ISPAPERSIZEINCHIMODE, false);
            }
            // Key written as a literal here rather than taken from PrintConstants.
            if (!properties.Contains("IsGcCollect"))
            {
                properties.Add("IsGcCollect", false);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_ISSTATUSCHECK))
            {
                properties.Add(PrintConstants.C_PROPERTIES_ISSTATUSCHECK, false);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_ISWAITTHREAD))
            {
                // Waiting is the default, which makes DoPrintThread return the worker's result.
                properties.Add(PrintConstants.C_PROPERTIES_ISWAITTHREAD, true);
            }
            if (!properties.Contains(PrintConstants.C_PROPERTIES_RAWPRINT_TYPE))
            {
                properties.Add(PrintConstants.C_PROPERTIES_RAWPRINT_TYPE, 0);
            }
            return properties;
        }
        /// <summary>
        /// ログオブジェクトを取得する。
        /// </summary>
        /// <param name="properties">ログ取得に必要なプロパティ</param>
        /// <param name="logger">ログオブジェクト。（外部から上位のロガを宣言する為のもの）</param>
        /// <returns>ログオブジェクト</returns>
        private ILogger GetLogger(IDictionary properties, ILogger logger)
        {
            LogSettings logSettings = GetLogSettings(properties);
            // A session logger is built only when no logger was passed, LogId is present and the
            // level is not None; otherwise the passed logger or the dummy is used.
            if (logger == null && properties.Contains(PrintConstants.C_PROPERTIES_LOGID) && logSettings.LogLevel != StandardLogger.Level.None)
            {
                string logSuffix = null;
                if (properties.Contains(PrintConstants.C_PROPERTIES_LOGSUFFIX))
                {
                    logSuffix = (string)properties[PrintConstants.C_PROPERTIES_LOGSUFFIX];
                }
                // LogSuffix is optional; a missing key passes null to SuffixAddLogger.
                logger = new SuffixAddLogger(logSettings, logSuffix).GetSessionLogger((string)properties[PrintConstants.C_PROPERTIES_LOGID]);
            }
            // The dummy instance means no caller has to check Logger for null.
            if (logger == null)
            {
                return DummyLogger.DummyInstance;
            }
            else
            {
                return logger;
            }
        }
        /// <summary>
        /// プロパティ内のログ用情報を取得する。
        /// </summary>
        /// <param name="properties">プロパティ</param>
        /// <returns>プロパティのログ用情報から取得したログ設定情報</returns>
        private LogSettings GetLogSettings(IDictionary properties)
        {
            LogSettings logSettings = new LogSettings();
            // Defaults to Info. Only "none" and "debug" change it, compared ignoring case; any
            // other string keeps Info.
            logSettings.LogLevel = StandardLogger.Level.Info;
            if (properties.Contains(PrintConstants.C_PROPERTIES_LOGLEVEL))
            {
                string logLevel = (string)properties[PrintConstants.C_PROPERTIES_LOGLEVEL];
                if (logLevel.Equals("none", StringComparison.CurrentCultureIgnoreCase))
                {
                    logSettings.LogLevel = StandardLogger.Level.None;
                }
                if (logLevel.Equals("debug", StringComparison.CurrentCultureIgnoreCase))
                {
                    logSettings.LogLevel = StandardLogger.Level.Debug;
                }
            }
            // LogFolder is copied only when present; otherwise it stays unset on the new
            // LogSettings.
            if (properties.Contains(PrintConstants.C_PROPERTIES_LOGFOLDER))
            {
                logSettings.LogFolder = (string)properties[PrintConstants.C_PROPERTIES_LOGFOLDER];
            }
            return logSettings;
        }

        #endregion

        #region 印刷処理メソッド

        /// <summary>
        /// Overload that logs without a process name; the empty string suppresses the procName
        /// suffix below.
        /// </summary>
        public static void MemoryInfoLog(ILogger logger)
        {
            MemoryInfoLog(logger, "");
        }
        public static void MemoryInfoLog(ILogger logger, string procName)
        {
            // Each size is divided by 1024 and printed with thousands separators; for example,
            // 52428800 bytes of private memory logs as 51,200.
            System.Diagnostics.Process cp = System.Diagnostics.Process.GetCurrentProcess();
            logger.Debug(String.Format("Used Memory Size [{0:###,###,##0}] [{1:###,###,##0}] [{2:###,###,##0}] [{3:###,###,##0}] [{4:###,###,##0}] {5}"
                , cp.PrivateMemorySize64 / 1024
                , cp.WorkingSet64 / 1024
                , cp.PeakWorkingSet64 / 1024
                , cp.VirtualMemorySize64 / 1024
                , cp.PeakVirtualMemorySize64 / 1024
                , "".Equals(procName) ? "" : "procName[" + procName + "]"));
            // Flags 0 and 1 ask GetGuiResources for the process's GDI and USER object counts.
            logger.Debug(String.Format("GDIObject=[{0}] UserObject=[{1}]", Win32Wrapper.GetGuiResources(cp.Handle, 0), Win32Wrapper.GetGuiResources(cp.Handle, 1)));
        }

        #endregion
    }
}
