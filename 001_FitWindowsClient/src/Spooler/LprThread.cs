/*
 * Sends one spooled job to one printer and reports the outcome back to the owning Spooler.
 * RunThread chooses a sender from the printer's PrintProtocol: Lpr, Raw, or nothing for the trash
 * protocols. It turns success, interruption or any other exception into an LprPrintEventArgs. In
 * its finally block it raises the result event, clears the printing flag and deletes the job.
 * Interrupt can be called from another thread, but it only sets IsInterrupt on whichever sender
 * RunThread has already created.
 */
namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// 印刷処理スレッドクラス
    /// </summary>
    public class LprThread : SpoolerConstants
    {
        /// <summary>
        /// _lpr and _raw stay null until RunThread creates one of them. Interrupt checks both for
        /// null, so a call made before creation, or for a trash protocol, flags nothing.
        /// </summary>
        private Lpr _lpr;
        private Spooler _spooler;
        private Printer _printer;
        private Job _job;
        /// <summary>
        /// Serves only as a log label. It holds C_LPRTH_UNKNOWN until RunThread rebuilds it from
        /// the job number and printer name; for example, DocNo 12 on printer P1 gives "No.12 P1".
        /// </summary>
        private string _DocInfo;
        private Fit.Windows.Client.Logging.ILogger _Logger;
        private System.Text.Encoding _enco;
        private Raw _raw;

        /// <summary>
        /// 印刷処理スレッドクラスコンストラクタ
        /// </summary>
        /// <param name="spooler"></param>
        /// <param name="printer"></param>
        /// <param name="job"></param>
        /// <param name="logger"></param>
        /// <param name="enco"></param>
        public LprThread(Spooler spooler, Printer printer, Job job, Fit.Windows.Client.Logging.ILogger logger, System.Text.Encoding enco)
        {
            this._spooler = spooler;
            this._printer = printer;
            this._job = job;
            this._enco = enco;
            this._DocInfo = C_LPRTH_UNKNOWN;
            this._lpr = null;
            this._raw = null;
            this._Logger = logger;
        }

        /// <summary>
        /// 印刷キャンセル
        /// </summary>
        public void Interrupt()
        {
            // Before RunThread has started, the prefix shows the C_LPRTH_UNKNOWN label set by the
            // constructor.
            string logPrefix;
            logPrefix = "LprThread[" + this._DocInfo + "] : Interrupt : ";
            
                this._Logger.Debug(string.Format("{0}Processing Start!", logPrefix));
            
            if (this._lpr != null)
            {
                this._lpr.IsInterrupt = true;
                this._Logger.Info(string.Format("{0}LprPrint SetCancel!", logPrefix));
            }
            if (this._raw != null)
            {
                this._raw.IsInterrupt = true;
                this._Logger.Info(string.Format("{0}RawPrint SetCancel!", logPrefix));
            }

            this._Logger.Debug(string.Format("{0}Processing End", logPrefix));
        }

        /// <summary>
        /// 印刷処理スレッド実行
        /// </summary>
        public void RunThread()
        {
            LprPrintEventArgs lprPrintEventArgs = new LprPrintEventArgs();

            _DocInfo = "No." + _job.DocNo + " " + _printer.PrinterName;

            string logPrefix;
            logPrefix = "LprThread[" + _DocInfo + "] : lprPrintEventArgs : ";
            _Logger.Debug(string.Format("{0}Processing Start!", logPrefix));
            try
            {
                 // Protocols 5 and 8 use the Lpr constructor that takes the extra true argument.
                 // -1 and -2 send nothing and still reach the success result. 2 uses Raw. Every
                 // other value goes to the plain Lpr branch, including 1, 3, 4, 6, 7, 9 and the 0
                 // that Printer stores for a missing or unparseable protocol.
                 if (_printer.PrintProtocol == PrinterConstants.PRINT_PROTOCOL_LPR_AND_LPRM || _printer.PrintProtocol == PrinterConstants.PRINT_PROTOCOL_LPR_AND_LPRM_FAST)
                {
                    _lpr = new Lpr(_printer, true, this._Logger, _enco, _spooler.PrintBufferSizeKB);
                    _Logger.Debug(string.Format("{0}IsPrinting Protocol={1}", logPrefix, _printer.PrintProtocol));
                    // The job is passed by ref, so Print may replace the _job field; the result
                    // fields and the finally block read _job only after this call.
                    _lpr.Print(ref this._job);
                }
                else if (_printer.PrintProtocol == PrinterConstants.PRINT_PROTOCOL_TRASH || _printer.PrintProtocol == PrinterConstants.PRINT_PROTOCOL_TRASH2)
                {
                    _Logger.Info(string.Format("{0}TRASH!", logPrefix));
                }
                else if(_printer.PrintProtocol == PrinterConstants.PRINT_PROTOCOL_RAW)
                {
                    _raw = new Raw(_printer, _spooler.PrintBufferSizeKB, this._Logger, _enco);
                    _raw.Print(ref this._job);
                }
                else            // LPR Protocol                 
                {
                    _lpr = new Lpr(_printer, _spooler.PrintBufferSizeKB, this._Logger, _enco);
                    _Logger.Debug(string.Format("{0}IsPrinting Protocol={1}", logPrefix, _printer.PrintProtocol));
                    _lpr.Print(ref this._job);
                }

                // Reached only when no exception escaped the chosen branch, so the trash protocols
                // are also reported as a success with RESULT_OK.
                lprPrintEventArgs.ResultStatus = PrintResultStatus.PRINT_RESULT_SUCCESS;
                lprPrintEventArgs.ResultCode = PrinterConstants.RESULT_OK;
                lprPrintEventArgs.DocName = _job.DocName;
                lprPrintEventArgs.DocNo = _job.DocNo;
                lprPrintEventArgs.Exception = null;
                lprPrintEventArgs.PrinterName = _printer.PrinterName;
                _Logger.Info(string.Format("{0}Normal end. DocName=[{1}(No.{2})] pages=[{3}] PrinterName=[{4}({5})]", logPrefix, _job.DocName, _job.DocNo, _job.PrintedPages, _printer.PrinterName, _printer.IpAdder.ToString()));

            }
            catch (System.Threading.ThreadInterruptedException e)
            {
                // This handler must stay ahead of the System.Exception one, because C# rejects a
                // general catch placed before a more specific one. Neither catch assigns
                // PrinterName, so listeners receive null for it on these paths.
                lprPrintEventArgs.ResultStatus = PrintResultStatus.PRINT_RESULT_INTERRUPT;
                lprPrintEventArgs.ResultCode = PrinterConstants.RESULT_INTERRUPT;
                lprPrintEventArgs.DocName = _job.DocName;
                lprPrintEventArgs.DocNo = _job.DocNo;
                lprPrintEventArgs.Exception = null;
                _Logger.Info(string.Format("{0}ThreadInterruptedException. DocName=[{1}(No.{2})] pages=[{3}] PrinterName=[{4}({5})]", logPrefix, _job.DocName, _job.DocNo, _job.PrintedPages, _printer.PrinterName, _printer.IpAdder.ToString()), e);
            }
            catch (System.Exception e)
            {
                // A socket or stream error, or any other error during sending, is reported as a failure.
                lprPrintEventArgs.ResultStatus = PrintResultStatus.PRINT_RESULT_FAILURE;
                lprPrintEventArgs.ResultCode = PrinterConstants.RESULT_NG;
                lprPrintEventArgs.DocName = _job.DocName;
                lprPrintEventArgs.DocNo = _job.DocNo;
                // The caught exception only goes to the log. The event carries a null Exception,
                // and only ResultStatus and ResultCode mark the failure.
                lprPrintEventArgs.Exception = null;
                _Logger.Info(string.Format("{0}IOException. DocName=[{1}(No.{2})] pages=[{3}] PrinterName=[{4}({5})]", logPrefix, _job.DocName, _job.DocNo, _job.PrintedPages, _printer.PrinterName, _printer.IpAdder.ToString()), e);
            }
            finally
            {
                _Logger.Debug(string.Format("{0}GenerationPrintResultsEvent", logPrefix));
                // Runs on every path, so each run of this method raises one result event, and it
                // fires before the job's flag is cleared and the job is deleted.
                _spooler.OnPrintResult(lprPrintEventArgs);

                // The job number is read once into a local and used for both the flag clear and
                // the deletion.
                int docNo = _job.DocNo;

                _Logger.Debug(string.Format("{0}PrintFlagCls", logPrefix));
                _spooler.ClearPrinteing(docNo);
                _Logger.Debug(string.Format("{0}JobDeleted", logPrefix));
                _spooler.DelJob(docNo);

            }
            
                _Logger.Debug(string.Format("{0}Processing End", logPrefix));            
        }
    }
}
