/*
 * Polls one network printer over SNMP in a loop and reports its status to the spooler whenever it
 * changes. The constructor copies the printer's address, protocol, interval and timeout. RunThred
 * first reads sysDescr.0 to confirm that the agent answers, switching between SNMP versions 1 and
 * 2 after an I/O failure. Once that read succeeds, it calls GetHostResourceMIBStatus, which reads
 * the Host Resources MIB printer status and error bits and turns them into one status code. A
 * result that differs from the printer's stored Status or IsPrinting goes to
 * Spooler.SetPrinterStatus and OnPrinterStatusChange, while SetStatusProtocol and EndRequest steer
 * the running loop from outside.
 */
using Fit.Windows.Client.Logging;
using System;
using System.Net;
using System.Threading;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// プリンタの状態(StatusCode)を取得するためのクラス
    /// </summary>
    public class StatusThread : StatusCode
    {
        /// <summary>
        /// プリンタオブジェクト
        /// </summary>
        private Printer _printer;

        /// <summary>
        /// プリンタ名
        /// </summary>
        private string _name;

        /// <summary>
        /// ステータス取得を行うプリンタのアドレス
        /// </summary>
        private IPAddress _agent;

        /// <summary>
        /// プリンタステータスの取得プロトコル
        /// </summary>
        private int _protocol;

        /// <summary>
        /// ステータスの取得と更新を行うインターバル（秒）<br>
        /// 負値であった場合はステータスを取得しないことを意味する。
        /// </summary>
        private int _intervalSec;

        /// <summary>
        /// プリンタのステータスを取得するタイムアウト（秒）
        /// </summary>
        private int _timeoutSec;

        /// <summary>
        /// SNMPバージョン
        /// </summary>
        private int _snmpVer;

        /// <summary>
        /// 終了要求フラグ
        /// </summary>
        private bool _endRequest;

        /// <summary>
        /// スプーラーインスタンス
        /// </summary>
        private Spooler _Spooler;

        /// <summary>
        /// プリンタ処理用定数クラス
        /// </summary>
        private PrinterConstants prtConst = new PrinterConstants();


        /// <summary>
        /// ロガー
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// 新規スレッドオブジェクトを作成する。
        /// </summary>
        /// <param name="printer">状態を取得するプリンタの情報</param>
        /// <param name="spooler">スプーラー</param>
        /// <param name="logger">ロガー</param>
        public StatusThread(Printer printer, Spooler spooler, ILogger logger)
        {
            this.Logger = logger;
            string sMethodName = string.Format("StatusThread[{0}] : constructor : ", printer.PrinterName);

            // ステータス取得を行うプリンタの情報を保持する
            this._Spooler = spooler;
            this._printer = printer;
            this._name = printer.PrinterName;
            this._protocol = printer.StatusProtocol;
            this._intervalSec = printer.StatusIntervalSec;
            this._timeoutSec = printer.StatusTimeoutSec;

            // Every new instance starts on SNMP version 1; RunThred flips it between 1 and 2 each
            // time the sysDescr probe fails with an IOException, so the version that works is kept
            // for the life of this object.
            this._snmpVer = 1;
            this._endRequest = false;

            this._agent = printer.IpAdder;

            // The agent address is dereferenced here, so the printer must already carry an IpAdder
            // when this object is built.
            this.Logger.Debug(string.Format("{0}agent=[{1}] interval=[{2}](sec) timeout=[{3}]", sMethodName, this._agent.ToString(), this._intervalSec, this._timeoutSec));
        }

        /// <summary>
        /// Host Resorce MIBを使ってプリンタステータスを取得する
        /// </summary>
        /// <returns>プリンタのステータスコード</returns>
        /// <seealso cref="Snmp.Get(string[],int)"></seealso>
        public int GetHostResourceMIBStatus()
        {
            string sMethodName = string.Format("StatusThread[{0}] : GetHostResourceMIBStatus ver=[{1}] : ", this._name, this._snmpVer);

            int status = 0;

            int state;
            int detected_state;
            // hrPrinterStatus, hrPrinterDetectedErrorState
            string[] targets = { "1.3.6.1.2.1.25.3.5.1.1.1", "1.3.6.1.2.1.25.3.5.1.2.1" };
            // A fresh Snmp client is built on every call, so a version switch or a timeout change
            // made since the last pass is used at once; the results are read by position, in the
            // same order as targets.
            Snmp snmp = new Snmp(this._name, this._agent, Logger, this._Spooler.Encode, this._snmpVer);

            // ----- プリンタコントローラオブジェクト hrPrinterStatus -----
            SnmpOid[] obj_mib = snmp.Get(targets, this._timeoutSec);
            // Any exception from the Get call (for example SnmpObjectNotFoundException or
            // IOException) is not caught here and passes up to RunThred, which then reports the
            // printer as unknown.
            state = obj_mib[0].OValueInt;
            // Only the first octet of hrPrinterDetectedErrorState is read. In the Host Resources
            // MIB its bits run from the high bit down: 128 lowPaper, 64 noPaper, 32 lowToner, 16
            // noToner, 8 doorOpen, 4 jammed, 2 offline, 1 serviceRequested. An empty value is
            // read as no error bits.
            detected_state = obj_mib[1].OValueBytes.Length > 0 ? obj_mib[1].OValueBytes[0] : 0;
            this.Logger.Debug(string.Format("{0}hrPrinterDetectedErrorState=[{1}]", sMethodName, detected_state));

            switch (state)
            {
                // While printing, the error bits are ignored and the raw value 32768 is returned;
                // RunThred reads that bit as the printing flag and then masks it away, so this
                // value is never reported as it stands.
                case PrinterConstants.hrPrinterStatus_printing:
                    status = 32768;
                    this.Logger.Debug(string.Format("{0}status=[Idle(Printing)]", sMethodName));
                    break;
                case PrinterConstants.hrPrinterStatus_idle:
                    // When idle, only the two "low" warnings are checked, and toner wins over
                    // paper: detected_state 160 (128 + 32) gives toner near empty, and 128 alone
                    // gives paper near empty.
                    if ((detected_state & 32) != 0)
                    {
                        status = PRINTER_STATUS_TONER_NEAR_EMPTY;
                        this.Logger.Debug(string.Format("{0}status=[Toner near empty]", sMethodName));
                    }
                    else if ((detected_state & 128) != 0)
                    {
                        status = PRINTER_STATUS_PAPER_NEAR_EMPTY;
                        this.Logger.Debug(string.Format("{0}status=[Paper near empty]", sMethodName));
                    }
                    else
                    {
                        status = PRINTER_STATUS_IDLE;
                        this.Logger.Debug(string.Format("{0}status=[Idle]", sMethodName));
                    }
                    break;
                case PrinterConstants.hrPrinterStatus_warmup:
                    status = PRINTER_STATUS_WARMING_UP;
                    this.Logger.Debug(string.Format("{0}status=[Warm Up]", sMethodName));
                    break;

                default:
                    // For any other hrPrinterStatus value, the error bits are tested in a fixed
                    // order of priority: jam, door open, no paper, no toner, service requested,
                    // then offline. For example, detected_state 12 (8 + 4) gives paper jam,
                    // because the jam bit is checked before the door bit.
                    if ((detected_state & 4) != 0)
                    {
                        status = PRINTER_STATUS_PAPER_JAM;
                        this.Logger.Debug(string.Format("{0}status=[Paper jam]", sMethodName));
                    }
                    else if ((detected_state & 8) != 0)
                    {
                        status = PRINTER_STATUS_COVER_OPEN;
                        this.Logger.Debug(string.Format("{0}status=[Cover open]", sMethodName));
                    }
                    else if ((detected_state & 64) != 0)
                    {
                        status = PRINTER_STATUS_PAPER_EMPTY;
                        this.Logger.Debug(string.Format("{0}status=[Paper empty]", sMethodName));
                    }
                    else if ((detected_state & 16) != 0)
                    {
                        status = PRINTER_STATUS_TONER_EMPTY;
                        this.Logger.Debug(string.Format("{0}status=[Toner empty]", sMethodName));
                    }
                    else if ((detected_state & 1) != 0)
                    {
                        // The service-requested bit means power save only for the protocol variant
                        // that asks for that mapping; for the plain Host Resources MIB protocol it
                        // is reported as a service call.
                        if (this._protocol == PrinterConstants.STATUS_PROTOCOL_HOST_RESOURCE_MIB_SERVICECALL_TO_POWERSAVE)
                        {
                            status = PRINTER_STATUS_POWERSAVE;
                            this.Logger.Debug(string.Format("{0}status=[Power save]", sMethodName));
                        }
                        else
                        {
                            status = PRINTER_STATUS_SERVICE_CALL;
                            this.Logger.Debug(string.Format("{0}status=[Service call]", sMethodName));
                        }
                    }
                    else if ((detected_state & 2) != 0)
                    {
                        status = PRINTER_STATUS_OFFLINE;
                        this.Logger.Debug(string.Format("{0}status=[Offline]", sMethodName));
                    }
                    else
                    {
                        // With none of the known bits set, an unrecognised printer state is
                        // treated as idle rather than unknown.
                        status = PRINTER_STATUS_IDLE;
                        this.Logger.Debug(string.Format("{0}status=[Other-->Idle]", sMethodName));
                    }
                    break;
            }

            return status;
        }

        /// <summary>
        /// SNMPエージェントから，system.systemDescrに対応するOIDのオブジェクトの値(OIDは、1.3.6.1.2.1.1.1.0)を文字列として取得する。
        /// </summary>
        /// <returns>SNMPエージェントから取得した{@code sysDescr}の値</returns>
        private string GetSysDescr0()
        {
            string sMethodName = string.Format("StatusThread[{0}] : GetSysDescr0 ver=[{1}] : ", this._name, this._snmpVer);

            string value = null;
            Snmp snmp = new Snmp(this._name, this._agent, Logger, this._Spooler.Encode, this._snmpVer);

            // ----- プリンタコントローラオブジェクト sysDescr -----
            string target = "1.3.6.1.2.1.1.1.0";
            // The value is only logged and returned; RunThred stores it on the printer, and a
            // non-null sysDescr is what allows status polling to start.
            value = snmp.Get(target, this._timeoutSec).OValueString;
            this.Logger.Debug(string.Format("{0}system.sysDescr.0=[{1}]", sMethodName, value));
            return value;
        }

        /// <summary>
        /// プリンタステータスの取得プロトコル、インターバル、タイムアウトを設定する
        /// </summary>
        public void SetStatusProtocol(int newStatusProtocol, int newIntervalSec, int newTimeoutSec)
        {
            string sMethodName = string.Format("StatusThread[{0}] : SetStatusProtocol : ", this._name);

            this.Logger.Debug(string.Format("{0}statusProtocol=[{1}] intervalSec=[{2}] timeoutSec=[{3}]", sMethodName, newStatusProtocol, newIntervalSec, newTimeoutSec));
            // These fields are read again by the running loop: the protocol at the next pass, the
            // timeout at the next SNMP call, and the interval in the sleep loop's condition each
            // second, so a new interval takes effect even in the middle of a sleep.
            this._protocol = newStatusProtocol;
            this._intervalSec = newIntervalSec;
            this._timeoutSec = newTimeoutSec;
        }

        /// <summary>
        /// プリンタステータス取得スレッドに終了要求が出されているかを取得する
        /// </summary>
        /// <returns>終了要求されている場合は<tt>true</tt>、それ以外は<tt>false</tt></returns>
        public bool IsCancel()
        {
            // Only reports the flag that EndRequest sets; nothing in this class ever clears it
            // again.
            return this._endRequest;
        }

        /// <summary>
        /// プリンタステータスを取得するスレッドに終了通知する
        /// </summary>
        public void EndRequest()
        {
            // The loop sees this at the top of each pass and at each one-second step of the sleep,
            // so it stops within about a second once any SNMP call in progress has returned.
            this._endRequest = true;
        }

        /// <summary>
        /// プリンタのステータスを取得
        /// </summary>
        /// <seealso cref="Printer.Status"></seealso>
        /// <seealso cref="IsCancel"></seealso>
        /// <seealso cref="Spooler.OnPrinterStatusChange(LprPrinterEventArgs)"></seealso>
        /// <seealso cref="LprPrinterEventArgs"></seealso>
        /// <seealso cref="Logger"></seealso>
        /// <seealso cref="GetSysDescr0"></seealso>
        /// <seealso cref="SnmpObjectNotFoundException"></seealso>
        public void RunThred()
        {
            string sMethodName = string.Format("StatusThread[{0}] : RunThred : ", this._name);

            this.Logger.Debug(string.Format("{0}start! snmpVer=[{1}]", sMethodName, this._snmpVer));

            // One event-args object is created and reused for every notification, with its fields
            // overwritten each time.
            LprPrinterEventArgs LprPrtEventargs = new LprPrinterEventArgs();

            // The loop starts from the printer's current values, so no event is raised until a
            // poll yields something different.
            int previous_status = this._printer.Status;
            bool previous_isPrinting = this._printer.IsPrinting;

            while (true)
            {
                if (this._endRequest)
                {
                    this.Logger.Debug(string.Format("{0}end request found.(main loop)", sMethodName));
                    break;
                }

                // A negative interval turns polling off: the loop only sleeps one second and
                // checks the end request again, and the printer's status is never touched while
                // this lasts.
                if (this._intervalSec < 0)
                {
                    // インターバルが負値のときはstatusを取得しない。
                    // 1秒スリープしてcontinue
                    try
                    {
                        this.Logger.Debug(string.Format("{0}ThreadSleep{1}", sMethodName, 1000));
                        System.Threading.Thread.Sleep(1000);
                        continue;
                    }
                    catch (ThreadInterruptedException mm)
                    {
                        this.Logger.Warn(string.Format("{0}catch ThreadInterruptedException", sMethodName), mm);
                        throw new ThreadInterruptedException();
                    }
                }

                try
                {
                    // system.sysDescr.0を取得してみる。
                    // 前回取得できていれば取得をスキップします。
                    if (this._printer.SysDescr == null)
                    {
                        // An IOException here is handled locally, so the outer catch does not run,
                        // the status is left as it was, and sysDescr stays null; the next pass
                        // then retries with the other SNMP version.
                        try
                        {
                            string sysDescr = GetSysDescr0();
                            this.Logger.Debug(string.Format("{0}system.sysDescr.0=[{1}]", sMethodName, sysDescr));
                            this._printer.SysDescr = sysDescr;
                        }
                        catch (System.IO.IOException)
                        {
                            this.Logger.Warn(string.Format("{0}catch IOException snmpVer=[{1}]", sMethodName, this._snmpVer));
                            //Ver.1 → 2 or 2 → 1にversionを切り替える
                            if (this._snmpVer == 1)
                            {
                                this._snmpVer = 2;
                            }
                            else
                            {
                                this._snmpVer = 1;
                            }
                        }
                    }

                    // If the probe failed on this pass, the polling and masking below are skipped,
                    // and the previous status and printing flag are compared unchanged, which
                    // raises no event.
                    if (this._printer.SysDescr != null)
                    {
                        // プロトコルが1または2の場合はHost Resource MIBで取得する
                        int _protocol_cv = this._protocol;
                        // Any other protocol value leaves previous_status as it was, so only the
                        // printing bit and the mask below are applied to the old value.
                        if (_protocol_cv == PrinterConstants.STATUS_PROTOCOL_HOST_RESOURCE_MIB || _protocol_cv == PrinterConstants.STATUS_PROTOCOL_HOST_RESOURCE_MIB_SERVICECALL_TO_POWERSAVE)
                        {
                            previous_status = GetHostResourceMIBStatus();
                        }

                        // The printing flag comes from the 32768 value that
                        // GetHostResourceMIBStatus returns for a printer that is printing.
                        previous_isPrinting = (previous_status & 32768) == 32768;

                        // 印刷中フラグを消す
                        previous_status = previous_status & PRINTER_STATUS_UNKNOWN;
                    }
                }
                catch (ThreadInterruptedException e3)
                {
                    this.Logger.Warn(string.Format("{0}catch ThreadInterruptedException", sMethodName), e3);
                    // An interrupt while polling ends RunThred quietly, whereas an interrupt
                    // during a sleep is thrown again to the caller.
                    break;
                }
                catch (Exception e) when (e is SnmpObjectNotFoundException || e is System.IO.IOException)
                {
                    // OIDが見つからなかった場合は、sysDescrにnullを入れて、次回ループ時にSNMPで取得しに行く
                    // 他のプリンタステータスは初期化して、状態不明にする
                    this._printer.SysDescr = null;
                    previous_isPrinting = false;
                    // If an OID is missing or the printer does not answer, the printer is reported as
                    // unknown and not printing.
                    // sysDescr is cleared so the next pass probes the agent from the start again.
                    previous_status = PRINTER_STATUS_UNKNOWN;
                }

                // プリンタのステータスが前回と変化していた場合に通知
                if ((previous_status != this._printer.Status) || (previous_isPrinting != this._printer.IsPrinting))
                {
                    // The new values go to the spooler first; the comparison above reads the
                    // printer's stored Status and IsPrinting, so this keeps the same values from
                    // raising an event on the next pass.
                    this._Spooler.SetPrinterStatus(previous_isPrinting, previous_status, this._printer.PrinterName);  // Printerにステータスをセットして

                    try
                    {
                        // The event carries the new status in StatusCode, while
                        // printerResultStatus is always set to the unknown code; the printer name
                        // is filled in by the finally block whatever happens.
                        LprPrtEventargs.printerResultStatus = PRINTER_STATUS_UNKNOWN;
                        LprPrtEventargs.StatusCode = previous_status;
                        LprPrtEventargs.Exception = null;
                    }
                    catch (InvalidCastException cce)
                    {
                        LprPrtEventargs.Exception = cce;
                    }
                    finally
                    {
                        LprPrtEventargs.PrinterName = this._printer.PrinterName;
                    }

                    this._Spooler.OnPrinterStatusChange(LprPrtEventargs);
                }

                // ---  ステータス確認スリープ  ---
                for (int count = 0; count < this._intervalSec; count++)
                {
                    // With an interval of 0 this loop body never runs, so the next poll starts at
                    // once, with no pause between passes.
                    if (this._endRequest)
                    {
                        this.Logger.Debug(string.Format("{0}end request found.(sleep)", sMethodName));
                        return;
                    }

                    try
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                    catch (ThreadInterruptedException ie)
                    {
                        this.Logger.Warn(string.Format("{0}catch ThreadInterruptedException", sMethodName), ie);
                        // A new ThreadInterruptedException is thrown in place of the caught one,
                        // so the interrupt leaves RunThred and reaches whatever started the
                        // thread.
                        throw new ThreadInterruptedException();
                    }
                }
            }
        }
    }
}
