/*
 * Manages LPR print jobs and printers by handing each printer operation to a PrintersManager and
 * each job operation to a JobsManager. The constructor creates both managers over collections this
 * class owns. The two DoPrint overloads check the document, printer and stream, and report any
 * failure through the PrintResult event. If the checks pass, they attach the stream to the job and
 * pass it to JobsManager.Print. PrintResult and PrinterStatusChange are raised through internal On
 * methods with this spooler as sender. Constructors chain from the logger-only one, which sets a
 * 64 KB send buffer and the default encoding. Dispose interrupts printing, then ends every
 * printer's requests.
 */
using System;
using System.Collections;
using System.Text;
using Fit.Windows.Client.Logging;
using System.Diagnostics;
using System.IO;
using log4net.Repository.Hierarchy;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// LPR/SNMPプロトコルでのプリンタの印刷要求の管理を行います。
    /// </summary>
    /// <remarks>
    /// <br>Update history : 2012/02/10</br>
    /// <br>Revision      : 1.53</br>
    /// </remarks>
    /// <seealso cref="Fit.Windows.Client.Spooler.Printer"/>
    /// <seealso cref="Fit.Windows.Client.Spooler.Job"/>
    public class Spooler
    {
        /// <summary>
        /// 印刷完了時の通知コールバックのデリゲート
        /// </summary>
        /// <remarks>
        /// <c>PrintResult</c>イベントのイベント処理メソッドを表します。
        /// </remarks>
        /// <param name="sender">イベントを送出したオブジェクト</param>
        /// <param name="e">通知した印刷結果情報のクラス</param>
        public delegate void PrintResultEventHandler(
            object sender, LprPrintEventArgs e);

        /// <summary>
        /// プリンタの状態通知コールバックのデリゲート
        /// </summary>
        /// <remarks>
        /// <c>PrinterStatusChange</c>イベントのイベント処理メソッドを表します。
        /// </remarks>
        /// <param name="sender">イベントを送出したオブジェクト</param>
        /// <param name="e">状態情報を通知したプリンター情報のクラス</param>
        public delegate void PrinterEventHandler(
            object sender, LprPrinterEventArgs e);

        #region イベント

        /// <summary>
        /// <c>PrintResult</c>イベントの発生を要求します。
        /// </summary>
        /// <remarks>
        /// <c>OnPrintResult</c>を呼び出すことにより<c>PrintResult</c>イベントの
        /// 発生を明示的に要求できます。
        /// メソッドの呼び出しによって<see cref="PrintResultEventHandler"/>により定義される
        /// イベント処理メソッドを通じて登録されているすべてのオブジェクトに通知されます。
        /// 印刷アプリケーションが印刷結果の通知を受け取るためには、
        /// 通知を受けるオブジェクトが<see cref="OnPrintResult"/>メソッドで
        /// <c>LprnetApp</c>に登録しておく必要があります。
        /// </remarks>
        /// <param name="e"><c>LprPrintEventArgs</c>から派生したクラス</param>
        /// <seealso cref="LprPrintEventArgs"/>
        public event PrintResultEventHandler PrintResult;

        /// <summary>
        /// Calls handlers only when one is registered; with none, the result is dropped without
        /// notice. DoPrint calls this on every failed check.
        /// </summary>
        internal void OnPrintResult(LprPrintEventArgs e)
        {
            if (PrintResult != null)
            {
                PrintResult(this, e);
            }
        }

        /// <summary>
        /// <c>PrinterStatusChange</c>イベントの発生を要求します。
        /// </summary>
        public event PrinterEventHandler PrinterStatusChange;
        /// <summary>
        /// Same pattern for status changes. Nothing in this class calls it, so only code holding
        /// the internal method raises the event.
        /// </summary>
        internal void OnPrinterStatusChange(LprPrinterEventArgs e)
        {
            if (PrinterStatusChange != null)
            {
                PrinterStatusChange(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Shared with the managers: the constructor passes both collections by ref to
        /// PrintersManager and JobsManager, and GetJobCount counts _colJobsManage directly.
        /// </summary>
        private System.Collections.ObjectModel.Collection<Printer> _colPrintersManage;
        private System.Collections.ObjectModel.Collection<Job> _colJobsManage;
        internal PrintersManager _printersManage;
        internal JobsManager _jobsManage;

        /// <summary>
        /// Compat26モードを使用可能にする場合は<c>true</c>を、使用不能にする場合は<c>false</c>をセットします。
        /// </summary>
        /// <value>
        /// 		<c>true</c> :Compat26モードは可能</br>
        /// 		<c>false</c>:Compat26モードは不能</br>
        /// </value>
        internal bool IsCompat26 { get; set; }

        /// <summary>
        /// 送信バッファサイズ（in kilo bytes、byte#1024）
        /// </summary>
        /// <value>
        /// 送信バッファサイズ（KByte単位数値／デフォルト値=64KB）
        /// </value>
        internal int PrintBufferSizeKB { get; set; }

        /// <summary>
        /// エナジーレベル保存用同期オブジェクト
        /// </summary>
        internal object EnergyLockObject { get; set; }

        /// <summary>
        /// Passed to both managers and used by DoPrint. The constructor makes sure it is never
        /// null.
        /// </summary>
        private ILogger _logger;

        public log4net.Repository.Hierarchy.Logger Logger { get; private set; }

        internal Encoding Encode { get; set; }

        // @return 
        private ILogger GetLogger()
        {
            // Each call makes a session logger keyed by a fresh GUID, so every Spooler built
            // without a logger gets its own. If none comes back, the shared DummyLogger instance
            // is used instead.
            SuffixAddLogger loggers
               = new SuffixAddLogger(GetLogSettings(), null);
            var logger = loggers.GetSessionLogger(Guid.NewGuid().ToString());
            if (logger == null)
            {
                return DummyLogger.DummyInstance;
            }
            return logger;
        }

        // @return 
        private LogSettings GetLogSettings()
        {
            // Logs at Info level into the folder that holds the running process's main module
            // file.
            return new LogSettings()
            {
                LogLevel = StandardLogger.Level.Info,
                LogFolder = Path.GetDirectoryName(
                   Process.GetCurrentProcess().MainModule.FileVersionInfo.FileName)
            };
        }

        /// <summary>
        /// 指定したパラメータで<see cref="Spooler"/> クラスの新しいインスタンスを生成初期化します。
        /// </summary>
        /// <remarks>
        /// <br>バッファのデフォルトサイズは、64KByteです。</br>
        /// </remarks>
        /// <param name="logger">デバッグ出力処理</param>
        public Spooler(ILogger logger)
        {
            // The collections are created before the managers, so the refs passed below point at
            // live objects.
            _colPrintersManage = new System.Collections.ObjectModel.Collection<Printer>();
            _colJobsManage = new System.Collections.ObjectModel.Collection<Job>();
            // The fallback logger is chosen first, so the managers never get a null logger.
            if (logger != null)
            {
                _logger = logger;
            }
            else
            {
                _logger = GetLogger();
            }
            // Each manager gets this spooler as its owner, plus the shared collection and the
            // chosen logger.
            _printersManage = new PrintersManager(this, ref _colPrintersManage, _logger);
            _jobsManage = new JobsManager(this, ref _colJobsManage, _logger);

            // The other constructors change these defaults after chaining here. EnergyLockObject
            // starts null.
            this.EnergyLockObject = null;
            this.PrintBufferSizeKB = 64;
            this.Encode = Encoding.Default;
        }

        /// <summary>
        /// 指定したパラメータで<see cref="Spooler"/> クラスの新しいインスタンスを生成初期化します。
        /// </summary>
        /// <remarks>
        /// <br>引数iPrintBufferSizeKBに0以下を指定した場合、64KByteになります。</br>
        /// </remarks>
        /// <param name="logger">デバッグ出力処理</param>
        /// <param name="iPrintBufferSizeKB">送信バッファのサイズ（KByte単位数値）</param>
        public Spooler(ILogger logger, int iPrintBufferSizeKB)
            : this(logger)
        {
            // Sizes of zero or below fall back to 64. So 0 and -5 both give 64 KB, while 1 gives 1
            // KB.
            if (iPrintBufferSizeKB < 1)
                this.PrintBufferSizeKB = 64;
            else
                this.PrintBufferSizeKB = iPrintBufferSizeKB;
        }

        /// <summary>
        /// 指定したパラメータで<see cref="Spooler"/> クラスの新しいインスタンスを生成初期化します。
        /// </summary>
        /// <remarks>
        /// <br>引数iPrintBufferSizeKBに0以下を指定した場合、64KByteになります。</br>
        /// </remarks>
        /// <param name="logger">デバッグ出力処理</param>
        /// <param name="iPrintBufferSizeKB">送信バッファのサイズ（KByte単位数値）</param>
        /// <param name="encod">encoding</param>
        public Spooler(ILogger logger, int iPrintBufferSizeKB, Encoding encod) : this(logger, iPrintBufferSizeKB)
        {
            // Null keeps Encoding.Default, which the chained constructor has already set.
            if (encod == null)
                Encode = Encoding.Default;
            else
                Encode = encod;
        }

        /// <summary>
        /// 指定された名称のプリンタをスプーラーに追加します。
        /// </summary>
        /// <param name="printer">プリンタのインスタンス</param>
        public void AddPrinter(Printer printer)
        {
            _printersManage.AddPrinter(printer);
        }

        /// <summary>
        /// 指定された名称のプリンタをスプーラーから削除します。
        /// </summary>
        /// <param name="printerName">プリンタの名称文字列</param>
        public void DelPrinter(string printerName)
        {
            _printersManage.DelPrinter(printerName);
        }

        /// <summary>
        /// 全てのプリンタをスプーラーから削除します。
        /// </summary>
        public void DelAllPrinter()
        {
            _printersManage.DelAllPrinter();
        }

        /// <summary>
        /// 指定された名称のプリンタ情報を取得します。
        /// </summary>
        /// <param name="printerName">プリンタの名称文字列</param>
        /// <returns>プリンタのインスタンス</returns>
        public Printer GetPrinter(string printerName)
        {
            // The lookup goes through the PrintersManager indexer, which decides what an unknown
            // name returns.
            return _printersManage[printerName];
        }

        /// <summary>
        /// プリンタの存在をチェックします。
        /// </summary>
        /// <param name="sPrinterName">プリンタ名の文字列</param>
        /// <returns>
        /// 	<c>true</c> if [exists printer] [the specified printer name]; otherwise, <c>false</c>.
        /// </returns>
        public bool ExistsPrinter(string sPrinterName)
        {
            return _printersManage.ExistsPrinter(sPrinterName);
        }

        /// <summary>
        /// プリンタ情報の数を取得します。
        /// </summary>
        /// <returns>プリンタ情報の数</returns>
        public int GetPrinterCount()
        {
            return _printersManage.GetPrinterCount;
        }

        /// <summary>
        /// 現在のプリンタの状態を取得します。
        /// </summary>
        /// <param name="sPrinterName">プリンタ名の文字列</param>
        /// <returns>プリンタの状態</returns>
        public int GetPrinterStatus(string sPrinterName)
        {
            return _printersManage.GetPrinterStatus(sPrinterName);
        }

        /// <summary>
        /// プリンタ名一覧を取得します。
        /// </summary>
        /// <returns>プリンタ名一覧の文字列配列情報</returns>
        public ArrayList GetPrinterNameList()
        {
            return _printersManage.GetPrinterNameList;
        }

        /// <summary>
        /// 印刷ジョブをスプーラーに追加します。
        /// </summary>
        /// <remarks>
        /// 追加した印刷ジョブを印刷アプリケーションで操作するために<see cref="Job"/>クラスのインスタンスが返ります。
        /// また、返される文書番号は、印刷アプリケーションが印刷ジョブを操作する<c>LprnetApp</c>クラスの各メソッドの
        /// 引数として使用されています。
        /// </remarks>
        /// <param name="job">ジョブIDの文字列</param>
        public void AddJob(Job job)
        {
            _jobsManage.AddJob(job);
        }

        /// <summary>
        /// 指定した印刷ジョブをスプーラーから削除します。
        /// </summary>
        /// <param name="iNo">印刷ジョブをジョブ情報一覧から検索するためのインデックスにアクセスするキー</param>

        public void DelJob(int iNo)
        {
            _jobsManage.DelJob(iNo);
        }

        /// <summary>
        /// 全ての印刷ジョブをスプーラーから削除します。
        /// </summary>
        public void DelAllJob()
        {
            _jobsManage.DelAllJob();
        }

        /// <summary>
        /// 指定したプリンタに確定している印刷ジョブをキャンセルします。
        /// </summary>
        /// <remarks>
        /// <c>CancelJob</c>は、指定したプリンタが印刷処理中、または印刷待ち中の印刷ジョブをキャンセルします。
        /// </remarks>
        /// <param name="docNo"><see cref="AddJob"/>メソッドで追加した文書番号</param>
        /// <param name="sPrinterName">プリンタ名文字列</param>
        public void CancelJob(int docNo, string sPrinterName)
        {
            _jobsManage.CancelJob(docNo, sPrinterName);
        }

        /// <summary>
        /// 指定した文書番号から情報を取得します。
        /// </summary>
        /// <param name="iDocNo">指定した文書番号の印刷ジョブ</param>
        /// <returns>印刷ジョブのインスタンス</returns>
        public Job GetJob(int iDocNo)
        {
            return _jobsManage[iDocNo];
        }

        /// <summary>
        /// 現在の印刷ジョブ情報の数を取得します。
        /// </summary>
        /// <returns>印刷ジョブ情報の数</returns>
        public int GetJobCount()
        {
            // Counts the job collection itself rather than asking JobsManager.
            return _colJobsManage.Count;
        }

        /// <summary>
        /// 印刷ジョブ名一覧を取得します。
        /// </summary>
        /// <returns>印刷ジョブ名一覧の文字列配列情報</returns>
        public ArrayList GetJobNameList()
        {
            return _jobsManage.GetJobNameList;
        }

        /// <summary>
        /// 指定した文書番号の印刷ジョブの存在をチェックします。
        /// </summary>
        /// <param name="iDocNo">指定した文書番号の印刷ジョブ情報</param>
        /// <returns>
        /// 指定した文書番号の印刷ジョブが<c>true</c>存在する。<c>false</c>存在しない。
        /// </returns>
        public bool ExistsJob(int iDocNo)
        {
            return _jobsManage.ExistsJob(iDocNo);
        }

        /// <summary>
        /// 指定した文書名の印刷ジョブの存在をチェックします。
        /// </summary>
        /// <param name="sDocName">印刷ジョブ情報の文書名</param>
        /// <returns>
        /// 指定した文書名の印刷ジョブが<c>true</c>存在する。<c>false</c>存在しない。
        /// </returns>
        public bool ExistsJob(string sDocName)
        {
            return _jobsManage.ExistsJob(sDocName);
        }

        /// <summary>
        /// プリンタで印刷中・ビジーの印刷ジョブの状態情報をクリアします。 
        /// </summary>
        /// <param name="iDocNo">指定した文書番号の印刷ジョブ</param>
        public void ClearPrinteing(int iDocNo)
        {
            _jobsManage.ClearPrinteing(iDocNo);
        }

        /// <summary>
        /// プリンタとのコネクションと印刷ジョブを管理するマネージャを生成初期化します。
        /// </summary>
        /// <remarks>
        /// <c>StartRequest</c>メソッドは、プリンタに対する印刷要求の処理を開始します。
        /// </remarks>
        /// <param name="spooler">印刷依頼マネージャ</param>
        /// <param name="sPrinterName">プリンタ名文字列</param>
        public void StartRequest(Spooler spooler, string sPrinterName)
        {
            // Passes on the spooler given as the argument, not this instance.
            _printersManage.StartRequest(spooler, sPrinterName);
        }

        /// <summary>
        /// プリンタコネクションマネージャの印刷要求処理を終了します。
        /// </summary>
        /// <remarks>
        /// <c>EndRequest</c>メソッドは、プリンタコネクションマネージャの処理を正常終了させ、終了するまでブロックします。
        /// </remarks>
        /// <param name="sPrinterName">
        /// プリンタ名文字列
        /// </param>
        public void EndRequest(string sPrinterName)
        {
            _printersManage.EndRequest(sPrinterName);
        }

        /// <summary>
        /// プリンタの状態を設定します。
        /// </summary>
        /// <param name="printing">現在プリントの状況（空いているならfalse、使用で有るならtrue）</param>
        /// <param name="status">現在のプリンタの状態</param>
        /// <param name="sPrinterName">プリンタ名文字列</param>
        public void SetPrinterStatus(bool printing, int status, string sPrinterName)
        {
            _printersManage.SetPrinterStatus(printing, status, sPrinterName);
        }

        /// <summary>
        /// プリンタ情報の状態監視に使用するプロトコル、監視時間の取得間隔(単位:秒)、
        /// 監視時間のタイムアウト(単位:秒)を設定します。
        /// </summary>
        /// <param name="iStatusProtocol">状態監視に使用するプロトコル</param>
        /// <param name="iIntervalSec">監視時間の取得間隔(単位:秒)</param>
        /// <param name="iTimeoutSec">監視時間のタイムアウト(単位:秒)</param>
        /// <param name="sPrinterName">プリンタ名文字列</param>
        public void SetStatusProtocol(int iStatusProtocol, int iIntervalSec, int iTimeoutSec, string sPrinterName)
        {
            _printersManage.SetStatusProtocol(iStatusProtocol, iIntervalSec, iTimeoutSec, sPrinterName);
        }

        /// <summary>
        /// 印刷処理を中断し、全てのプリンタの印刷要求処理を終了します。
        /// </summary>
        /// <seealso cref="DelAllJob"/>
        public void Dispose()
        {
            // Jobs are interrupted first, and then request handling is ended for all printers.
            // This method removes no jobs or printers from the collections.
            _jobsManage.PrintInterrupt();
            _printersManage.AllEndRequest();
        }

        /// <summary>
        /// 印刷処理１を行います。文書番号指定版。
        /// </summary>
        /// <param name="iDocNo">文書番号</param>
        /// <param name="sPrinterName">プリンタ名</param>
        /// <param name="fStream"><c>FileStream</c>のストリーム情報</param>
        /// <returns>
        /// 印刷処理に成功した場合<c>true</c>を,失敗した場合<c>false</c>を返します。
        /// </returns>
        public bool DoPrint(int iDocNo, string sPrinterName, Stream fStream)
        {
            // where is null, so the log prefix reads "Spooler[] : DoPrint1 : ".
            string where = null;
            string WHERE = String.Format("Spooler[{0}] : DoPrint1 : ", where);
            bool ret = true;
            Job job = null;
            Printer printer = null;
            LprPrintEventArgs e = new LprPrintEventArgs();
            // The event args start out as a failure. Each failed check below fills in DocName and
            // DocNo. When several checks fail, the last one's values are reported.
            e.ResultStatus = PrintResultStatus.PRINT_RESULT_FAILURE;
            e.ResultCode = StatusCode.PRINT_RESULT_FAILURE;
            e.Exception = null;   // Can't check Exception!
            // All three checks run whatever the earlier ones found. The name and stream checks
            // read DocName through the job indexer before the job is known to exist.
            if (String.IsNullOrEmpty(sPrinterName))
            {
                _logger.Debug(String.Format("{0}PrinterName Arguments is NULL!", WHERE));
                e.DocName = _jobsManage[iDocNo].DocName;
                e.DocNo = iDocNo;
                ret = false;
            }
            if (fStream == null)
            {
                _logger.Debug(String.Format("{0}Stream Arguments is NULL!", WHERE));
                e.DocName = _jobsManage[iDocNo].DocName;
                e.DocNo = iDocNo;
                ret = false;
            }
            // A missing job is reported with DocName null and DocNo 0.
            if (!ExistsJob(iDocNo))
            {
                _logger.Debug(String.Format("{0}DocNo doesn't exist", WHERE));
                e.DocName = null;
                e.DocNo = 0;
                ret = false;
            }

            // Indexer exceptions are logged and swallowed, leaving job null. The null check
            // applies only when the earlier checks passed.
            try
            {
                job = _jobsManage[iDocNo];
                if (ret && job == null)
                {
                    _logger.Debug(String.Format("{0}job is NULL!", WHERE));
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(String.Format("{0}catch Exception", WHERE), ex);
            }

            // Any failed check raises PrintResult once and returns false before any printer is
            // looked up.
            if (!ret)
            {
                // イベント通知
                OnPrintResult(e);
                return ret;
            }
            e = null;

            try
            {
                // An unregistered printer gets its own failure event with the job's name and
                // number, and the method returns false.
                printer = _printersManage[sPrinterName];
                if (printer == null)
                {
                    _logger.Debug(String.Format("{0}printer is NULL!", WHERE));
                    // 未登録のプリンタは失敗として通知する
                    OnPrintResult(new LprPrintEventArgs() { ResultStatus = PrintResultStatus.PRINT_RESULT_FAILURE, ResultCode = StatusCode.PRINT_RESULT_FAILURE, DocName = job.DocName, DocNo = iDocNo });
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(String.Format("{0}catch Exception", WHERE), ex);
            }

            // Print receives only the document number, so the stream has to be set on the job
            // first.
            try
            {
                // 印刷データのストリームをジョブに設定する
                job.DocStream = fStream;
                _logger.Debug(String.Format("{0}Print Start!", WHERE));
                // If Print throws, the exception is logged and the method returns false. No
                // PrintResult event is raised here for it.
                _jobsManage.Print(this, printer, job.DocNo);
                ret = true;
            }
            catch (Exception ex)
            {
                _logger.Warn(String.Format("{0}catch Exception", WHERE), ex);
                ret = false;
            }
            // This line is logged even when Print threw; false is returned in that case.
            _logger.Debug(String.Format("{0}Print Normal End!", WHERE));
            return ret;
        }

        /// <summary>
        /// 印刷処理をジョブ名で行います。
        /// </summary>
        /// <param name="sDocName">ジョブ名</param>
        /// <param name="sPrinterName">プリンタ名</param>
        /// <param name="fStream"><c>FileStream</c>のストリーム情報</param>
        /// <returns>
        /// 印刷処理に成功した場合<c>true</c>を,失敗した場合<c>false</c>を返します。
        /// </returns>
        public bool DoPrint(string sDocName, string sPrinterName, Stream fStream)
        {
            // Follows the same flow as the number overload, with the checks in another order. The
            // printer is looked up during the checks, and the job is fetched only after they all
            // pass.
            string where = null;
            string WHERE = String.Format("Spooler[{0}] : DoPrint2 : ", where);
            bool ret = true;
            Job job = null;
            Printer printer = null;
            LprPrintEventArgs e = new LprPrintEventArgs();
            e.ResultStatus = PrintResultStatus.PRINT_RESULT_FAILURE;
            e.ResultCode = StatusCode.PRINT_RESULT_FAILURE;
            e.Exception = null;   // Can't check Exception!

            // An empty name is reported with DocName null and DocNo 0. Later failed checks
            // overwrite these.
            if (String.IsNullOrEmpty(sDocName))
            {
                _logger.Debug(String.Format("{0}DocName Arguments is NULL!", WHERE));
                e.DocName = null;
                e.DocNo = 0;
                ret = false;
            }
            if (String.IsNullOrEmpty(sPrinterName))
            {
                _logger.Debug(String.Format("{0}PrinterName Arguments is NULL!", WHERE));
                e.DocName = sDocName;
                // DocNo comes from the job found by name through the JobsManager indexer.
                e.DocNo = _jobsManage[sDocName].DocNo;
                ret = false;
            }
            if (fStream == null)
            {
                _logger.Debug(String.Format("{0}Stream Arguments is NULL!", WHERE));
                e.DocName = sDocName;
                e.DocNo = _jobsManage[sDocName].DocNo;
                ret = false;
            }
            // A missing job is reported with the given name and DocNo 0.
            if (!ExistsJob(sDocName))
            {
                _logger.Debug(String.Format("{0}DocNo doesn't exist", WHERE));
                e.DocName = sDocName;
                e.DocNo = 0;
                ret = false;
            }

            try
            {
                // A lookup exception is logged and swallowed, so ret keeps whatever the checks
                // above left.
                printer = _printersManage[sPrinterName];
                if (ret && printer == null)
                {
                    _logger.Debug(String.Format("{0}printer is NULL!", WHERE));
                    e.DocName = sDocName;
                    e.DocNo = _jobsManage[sDocName].DocNo;
                    ret = false;
                }
            }
            catch (Exception ex)
            {
                _logger.Warn(String.Format("{0}catch Exception", WHERE), ex);
            }

            // Any failure raises PrintResult once and returns false without fetching the job.
            if (!ret)
            {
                // イベント通知
                OnPrintResult(e);
                return ret;
            }
            e = null;

            try
            {
                // The job is fetched only now. A throw from the indexer or from Print makes the
                // method return false.
                job = _jobsManage[sDocName];
                job.DocStream = fStream;
                _logger.Debug(String.Format("{0}Print Start!", WHERE));
                _jobsManage.Print(this, printer, job.DocNo);
                ret = true;
            }
            catch (Exception ex)
            {
                _logger.Warn(String.Format("{0}catch Exception", WHERE), ex);
                ret = false;
            }
            _logger.Debug(String.Format("{0}Print Normal End!", WHERE));
            return ret;
        }
    }
}
