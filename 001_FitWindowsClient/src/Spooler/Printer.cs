/*
 * Holds one printer's connection, retry, port-range and status-watch settings plus its live status
 * flags, built from a property dictionary. The constructor requires a printer name and an address
 * and fills optional timeouts with defaults. It throws when status watching or port range is
 * switched on but the keys that go with it are missing, and it resolves a host string to an IP
 * address. Every property setter writes the new value to the Debug log, so the logger must exist
 * before any property is assigned. LprThread reads PrintProtocol, PrinterName and IpAdder from
 * this object when sending a job.
 */
namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// 印刷デバイス情報格納クラス
    /// </summary>
    public class Printer : SpoolerConstants
    {
        /// <summary>
        /// Backing fields for the public properties below. The constructor and the rest of the
        /// class read and write them through those properties, which log each change.
        /// </summary>
        private string _sPrinterName;
        /// <summary>
        /// Holds one of the PrinterConstants.PRINT_PROTOCOL_ values, or 0 when the setting was
        /// missing or not a number.
        /// </summary>
        private int _iPrintProtocol;
        private int _iConnectionTimeoutSec;
        private int _iConnectionRetryIntervalSec;
        private int _iTcpTimeoutSecForCommandPhase;
        private int _iSendTimeoutSecForDataPhase;
        private int _iReceiveTimeoutSecForDataEnd;
        /// <summary>
        /// The constructor sets these to fixed values, 10 retries and 20 seconds, instead of
        /// reading them from the properties.
        /// </summary>
        private int _iMaxNackRetry;
        private int _iNackRetryIntervalSec;
        private bool _bIsUsePortRange;
        /// <summary>
        /// These stay 0 unless port-range use is switched on and both bounds are supplied.
        /// </summary>
        private int _iMinPortNo;
        private int _iMaxPortNo;
        /// <summary>
        /// The status-watch settings are filled only when IsWatchStatus is true at construction;
        /// otherwise the three numbers keep their default 0.
        /// </summary>
        private bool _bIsWatchStatus;
        private int _iStatusProtocol;
        private int _iStatusIntervalSec;
        private int _iStatusTimeoutSec;
        private int _iOneConnectionTimeoutSec;
        /// <summary>
        /// Runtime state. The constructor sets it to not ready, not printing, no error or warning,
        /// unknown status and no description; it is changed afterwards only through the setters.
        /// </summary>
        private int _iStatus;
        private bool _bIsPrinting;
        private string _sSysDescr;
        private bool _bIsError;
        private bool _bIsReady;
        private bool _bIsWarning;

        // サブスレッド
        private StatusThread _stStatusThread;
        /// <summary>
        /// Either taken directly from the properties or resolved from a host string; the
        /// constructor throws if the key is absent or holds another type.
        /// </summary>
        private System.Net.IPAddress _ipIpAdder;

        /// <summary>
        /// Optional; null when the key is absent from the properties.
        /// </summary>
        private string _sQueueName;
        private string _sOutputDest;

        /// <summary>
        /// 印刷デバイス格納クラスコンストラクタ
        /// </summary>
        /// <param name="properties"></param>
        /// <param name="logger"></param>
        public Printer(System.Collections.IDictionary properties, Fit.Windows.Client.Logging.ILogger logger)
        {
            string logprefix = "Printer : Constructer : ";
            // Must come first. Every property setter below logs through Logger, so an unset Logger
            // would make the first assignment fail with NullReferenceException.
            this.Logger = logger;

            // Shared scratch value for every TryParse below. TryParse writes 0 on failure, so a
            // bad entry never inherits the previously parsed setting.
            int tmpInt = 0;

            // System.Convert.ToString turns a missing (null) entry into an empty string, so both
            // an absent key and an empty name reach the throw.
            if (!string.IsNullOrEmpty(System.Convert.ToString(properties[C_PRINTER_PRINTERNAME])))
            {
                this.PrinterName = System.Convert.ToString(properties[C_PRINTER_PRINTERNAME]);
            }
            else
            {
                throw new System.Exception(string.Format("{0}PrinterName is Required", logprefix));
            }

            // There is no presence check here: a missing or non-numeric protocol becomes 0, which
            // matches none of the PRINT_PROTOCOL_ constants.
            int.TryParse(System.Convert.ToString(properties[C_PRINTER_PRINTPROTOCOL]), out tmpInt);
            this.PrintProtocol = tmpInt;

            // Status watching is optional. When the key is present, Convert.ToBoolean accepts a
            // bool or the text "True" or "False" in any case, and it throws FormatException on
            // other text.
            if (properties[C_PRINTER_WATCHSTATUS] != null)
            {
                this.IsWatchStatus = System.Convert.ToBoolean(properties[C_PRINTER_WATCHSTATUS]);

                if (this.IsWatchStatus)
                {
                    // With watching on, the three status keys are mandatory. A key that is present
                    // but not numeric still yields 0 instead of an error.
                    if (properties[C_PRINTER_STATUSPROTOCOL] != null)
                    {
                        int.TryParse(System.Convert.ToString(properties[C_PRINTER_STATUSPROTOCOL]), out tmpInt);
                        this.StatusProtocol = tmpInt;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("{0}StatusProtocol On Watch status is not required when", logprefix));
                    }

                    if (properties[C_PRINTER_STATUSINTERVAL] != null)
                    {
                        int.TryParse(System.Convert.ToString(properties[C_PRINTER_STATUSINTERVAL]), out tmpInt);
                        this.StatusIntervalSec = tmpInt;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("{0}StatusInterval On Watch status is not required when", logprefix));
                    }

                    if (properties[C_PRINTER_STATUSTIMEOUT] != null)
                    {
                        int.TryParse(System.Convert.ToString(properties[C_PRINTER_STATUSTIMEOUT]), out tmpInt);
                        this.StatusTimeoutSec = tmpInt;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("{0}StatusTimeOut On Watch status is not required when", logprefix));
                    }
                }
            }
            else
            {
                this.IsWatchStatus = false;
            }
            // Fixed at 30 seconds; no property key feeds this value.
            this.OneConnectionTimeoutSec = 30;

            // Each of the five timeouts below follows the same rule: an absent key gives 30
            // seconds, and a present but unparseable value gives 0. For example, "abc" leaves
            // ConnectionTimeoutSec at 0.
            if (properties[C_PRINTER_CONNECTTIMEOUT] != null)
            {
                int.TryParse(System.Convert.ToString(properties[C_PRINTER_CONNECTTIMEOUT]), out tmpInt);
                this.ConnectionTimeoutSec = tmpInt;
            }
            else
            {
                this.ConnectionTimeoutSec = 30;
            }

            if (properties[C_PRINTER_CONNECTRETRY] != null)
            {
                int.TryParse(System.Convert.ToString(properties[C_PRINTER_CONNECTRETRY]), out tmpInt);
                this.ConnectionRetryIntervalSec = tmpInt;
            }
            else
            {
                this.ConnectionRetryIntervalSec = 30;
            }

            if (properties[C_PRINTER_TCPTIMEOUT_COMMAND] != null)
            {
                int.TryParse(System.Convert.ToString(properties[C_PRINTER_TCPTIMEOUT_COMMAND]), out tmpInt);
                this.TcpTimeoutSecForCommandPhase = tmpInt;
            }
            else
            {
                this.TcpTimeoutSecForCommandPhase = 30;
            }

            if (properties[C_PRINTER_TCPTIMEOUT_DATA] != null)
            {
                int.TryParse(System.Convert.ToString(properties[C_PRINTER_TCPTIMEOUT_DATA]), out tmpInt);
                this.SendTimeoutSecForDataPhase = tmpInt;
            }
            else
            {
                this.SendTimeoutSecForDataPhase = 30;
            }

            if (properties[C_PRINTER_RECIVETIMEOUTDATAEND] != null)
            {
                int.TryParse(System.Convert.ToString(properties[C_PRINTER_RECIVETIMEOUTDATAEND]), out tmpInt);
                this.ReceiveTimeoutSecForDataEnd = tmpInt;
            }
            else
            {
                this.ReceiveTimeoutSecForDataEnd = 30;
            }

            this.MaxNackRetry = 10;

            this.NackRetryIntervalSec = 20;

            // Port range follows the status-watch pattern. The switch is optional, but when it is
            // true, both the MinPortNo and MaxPortNo keys must exist or the constructor throws.
            if (properties[C_PRINTER_USEPORTRANGE] != null)
            {
                this.IsUsePortRange = System.Convert.ToBoolean(properties[C_PRINTER_USEPORTRANGE]);

                if (this.IsUsePortRange)
                {
                    if (properties[C_PRINTER_MINPORT] != null)
                    {
                        int.TryParse(System.Convert.ToString(properties[C_PRINTER_MINPORT]), out tmpInt);
                        this.MinPortNo = tmpInt;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("{0}MinPortNo On Watch status is not required when", logprefix));
                    }

                    if (properties[C_PRINTER_MAXPORT] != null)
                    {
                        int.TryParse(System.Convert.ToString(properties[C_PRINTER_MAXPORT]), out tmpInt);
                        this.MaxPortNo = tmpInt;
                    }
                    else
                    {
                        throw new System.Exception(string.Format("{0}MaxPortNo On Watch status is not required when", logprefix));
                    }
                }
            }
            else
            {
                this.IsUsePortRange = false;
            }

            // Runtime status always starts from this neutral state, whatever the properties
            // contain.
            this.IsReady = false;
            this.Status = StatusCode.PRINTER_STATUS_UNKNOWN;
            this.IsPrinting = false;
            this.IsError = false;
            this.IsWarning = false;
            this.SysDescr = null;

            // StatusThread stays null until something assigns it through the setter.
            this.StatusThread = null;

            // The address is mandatory and may be given either as an IPAddress object, used as is,
            // or as a string that is resolved.
            if (properties[C_PRINTER_IPADDER] != null)
            {
                if (properties[C_PRINTER_IPADDER] is System.Net.IPAddress)
                {
                    this.IpAdder = (System.Net.IPAddress)properties[C_PRINTER_IPADDER];
                    Logger.Debug(string.Format("{0}IPAddress [IP={1}]", logprefix, this.IpAdder.ToString()));
                }
                else if (properties[C_PRINTER_IPADDER] is string)
                {
                    // Dns.GetHostEntry accepts a host name or an address literal and throws if
                    // resolution fails. The loop keeps the first IPv4 or IPv6 entry in the
                    // returned order and stops there.
                    foreach (System.Net.IPAddress ip in System.Net.Dns.GetHostEntry(System.Convert.ToString(properties[C_PRINTER_IPADDER])).AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            Logger.Debug(string.Format("{0}IPAddress IPv4 [IP={1}]", logprefix, ip.ToString()));
                            this.IpAdder = ip;
                            break;
                        }
                        else if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                        {
                            Logger.Debug(string.Format("{0}IPAddress IPv6 [IP={1}]", logprefix, ip.ToString()));
                            this.IpAdder = ip;
                            break;
                        }
                    }
                }
                else
                {
                    // Any other object type, such as a boxed number, ends construction with an
                    // exception.
                    Logger.Debug(string.Format("{0}IPAddress Cast Error [IPADDER = {1}]", logprefix, System.Convert.ToString(properties[C_PRINTER_IPADDER])));
                    throw new System.Exception("IPAddress acquisition Error!");
                }
            }
            else
            {
                Logger.Debug(string.Format("{0}IPAddress Null Error!", logprefix));
                throw new System.Exception("IPAddress is Required Error!");
            }

            Logger.Debug(string.Format("{0}CastIPAddress Success! [IPADDER = {1}]", logprefix, this.IpAdder.ToString()));


            // Queue name and output destination are optional and are stored as null when absent,
            // not as empty strings.
            if (properties[C_PRINTER_QUEUENAME] != null)
            {
                this.QueueName = System.Convert.ToString(properties[C_PRINTER_QUEUENAME]);
            }
            else
            {
                this.QueueName = null;
            }

            if (properties[C_PRINTER_OUTPUTDEST] != null)
            {
                this.OutputDest = System.Convert.ToString(properties[C_PRINTER_OUTPUTDEST]);
            }
            else
            {
                this.OutputDest = null;
            }

            // Dumps the final value of every setting at Debug level. Most were already logged by
            // their setters as they were assigned, so they appear twice in the log.
            Logger.Debug(string.Format("{0}PrinterName=[{1}]", logprefix, this.PrinterName));
            Logger.Debug(string.Format("{0}PrintProtocol=[{1}]", logprefix, this.PrintProtocol));
            Logger.Debug(string.Format("{0}IsWatchStatus=[{1}]", logprefix, this.IsWatchStatus));
            Logger.Debug(string.Format("{0}StatusProtocol=[{1}]", logprefix, this.StatusProtocol));
            Logger.Debug(string.Format("{0}StatusIntervalSec=[{1}]", logprefix, this.StatusIntervalSec));
            Logger.Debug(string.Format("{0}StatusTimeoutSec=[{1}]", logprefix, this.StatusTimeoutSec));
            Logger.Debug(string.Format("{0}OneConnectionTimeoutSec=[{1}]", logprefix, this.OneConnectionTimeoutSec));
            Logger.Debug(string.Format("{0}ConnectionRetryIntervalSec=[{1}]", logprefix, this.ConnectionRetryIntervalSec));
            Logger.Debug(string.Format("{0}TcpTimeoutSecForCommandPhase=[{1}]", logprefix, this.TcpTimeoutSecForCommandPhase));
            Logger.Debug(string.Format("{0}SendTimeoutSecForDataPhase=[{1}]", logprefix, this.SendTimeoutSecForDataPhase));
            Logger.Debug(string.Format("{0}ReceiveTimeoutSecForDataEnd=[{1}]", logprefix, this.ReceiveTimeoutSecForDataEnd));
            Logger.Debug(string.Format("{0}MaxNackRetry=[{1}]", logprefix, this.MaxNackRetry));
            Logger.Debug(string.Format("{0}NackRetryIntervalSec=[{1}]", logprefix, this.NackRetryIntervalSec));
            Logger.Debug(string.Format("{0}IsUsePortRange=[{1}]", logprefix, this.IsUsePortRange));
            Logger.Debug(string.Format("{0}MinPortNo=[{1}]", logprefix, this.MinPortNo));
            Logger.Debug(string.Format("{0}MaxPortNo=[{1}]", logprefix, this.MaxPortNo));
            Logger.Debug(string.Format("{0}IsReady=[{1}]", logprefix, this.IsReady));
            Logger.Debug(string.Format("{0}Status=[{1}]", logprefix, this.Status));
            Logger.Debug(string.Format("{0}IsPrinting=[{1}]", logprefix, this.IsPrinting));
            Logger.Debug(string.Format("{0}IsError=[{1}]", logprefix, this.IsError));
            Logger.Debug(string.Format("{0}IsWarning=[{1}]", logprefix, this.IsWarning));
            Logger.Debug(string.Format("{0}SysDescr=[{1}]", logprefix, this.SysDescr));
            Logger.Debug(string.Format("{0}IpAdder[{1}]", logprefix, this.IpAdder.ToString()));
            Logger.Debug(string.Format("{0}QueueName[{1}]", logprefix, this.QueueName));
            Logger.Debug(string.Format("{0}OutputDest[{1}]", logprefix, this.OutputDest));

        }

        /// <summary>
        /// Assigned only in the constructor; the private setter keeps code outside the class from
        /// replacing it.
        /// </summary>
        public Fit.Windows.Client.Logging.ILogger Logger { get; private set; }

        /// <summary>
        /// LPDプリント出力先ジョブキュー名を取得、設定する。
        /// </summary>
        public string OutputDest
        {
            get
            {
                return this._sOutputDest;
            }
            set
            {
                // Like every setter in this class, this stores the value first and then logs it; a
                // null string is formatted as empty brackets.
                this._sOutputDest = value;
                this.Logger.Debug(string.Format("Printer : OutputDest(SET) : OutputDest=[{0}]", this._sOutputDest));
            }
        }


        /// <summary>
        /// IPアドレスを取得、設定する。
        /// </summary>
        public System.Net.IPAddress IpAdder
        {
            get
            {
                return this._ipIpAdder;
            }
            set
            {
                // Unlike the string setters, this one calls ToString on the value while logging.
                // Assigning null therefore throws NullReferenceException after the field has
                // already been overwritten.
                this._ipIpAdder = value;
                this.Logger.Debug(string.Format("Printer : IpAdder(SET) : IpAdder=[{0}]", this._ipIpAdder.ToString()));
            }
        }

        /// <summary>
        /// Optional queue name copied from the properties; null when not configured.
        /// </summary>
        public string QueueName
        {
            get
            {
                return this._sQueueName;
            }
            set
            {
                this._sQueueName = value;
                this.Logger.Debug(string.Format("Printer : QueueName(SET) : QueueName=[{0}]", this._sQueueName));
            }
        }
        /// <summary>
        /// プリンタ名を取得、設定する。
        /// </summary>
        public string PrinterName
        {
            get
            {
                return this._sPrinterName;
            }
            // The constructor guarantees a non-empty name, but this public setter accepts any
            // later value, including null.
            set
            {
                this._sPrinterName = value;
                this.Logger.Debug(string.Format("Printer : PrinterName(SET) : PrinterName=[{0}]", this._sPrinterName));
            }
        }

        /// <summary>
        /// 印刷プロトコルを取得、設定する。
        /// </summary>
        public int PrintProtocol
        {
            get
            {
                return this._iPrintProtocol;
            }
            // LprThread.RunThread compares this value against the PRINT_PROTOCOL_ constants. The
            // setter stores any integer without checking it against them.
            set
            {
                this._iPrintProtocol = value;
                this.Logger.Debug(string.Format("Printer : PrintProtocol(SET) : PrintProtocol=[{0}]", this._iPrintProtocol));
            }
        }

        /// <summary>
        /// 接続タイムアウトを取得、設定する。
        /// </summary>
        public int ConnectionTimeoutSec
        {
            get
            {
                return this._iConnectionTimeoutSec;
            }
            // Like the other timeout and interval setters, this stores the value without a range
            // check, so 0 or negative values pass through unchanged.
            set
            {
                this._iConnectionTimeoutSec = value;
                this.Logger.Debug(string.Format("Printer : ConnectionTimeoutSec(SET) : ConnectionTimeoutSec=[{0}]", this._iConnectionTimeoutSec));
            }
        }

        /// <summary>
        /// 接続リトライ間隔を取得、設定する。
        /// </summary>
        public int ConnectionRetryIntervalSec
        {
            get
            {
                return this._iConnectionRetryIntervalSec;
            }
            set
            {
                this._iConnectionRetryIntervalSec = value;
                this.Logger.Debug(string.Format("Printer : ConnectionRetryIntervalSec(SET) : ConnectionRetryIntervalSec=[{0}]", this._iConnectionRetryIntervalSec));
            }
        }

        /// <summary>
        /// TCPタイムアウトを取得、設定する。
        /// </summary>
        public int TcpTimeoutSecForCommandPhase
        {
            get
            {
                return this._iTcpTimeoutSecForCommandPhase;
            }
            set
            {
                this._iTcpTimeoutSecForCommandPhase = value;
                this.Logger.Debug(string.Format("Printer : TcpTimeoutSecForCommandPhase(SET) : TcpTimeoutSecForCommandPhase=[{0}]", this._iTcpTimeoutSecForCommandPhase));
            }
        }
        /// <summary>
        /// TCPデータ送信タイムアウトを取得、設定する。
        /// </summary>
        public int SendTimeoutSecForDataPhase
        {
            get
            {
                return this._iSendTimeoutSecForDataPhase;
            }
            set
            {
                this._iSendTimeoutSecForDataPhase = value;
                this.Logger.Debug(string.Format("Printer : SendTimeoutSecForDataPhase(SET) : SendTimeoutSecForDataPhase=[{0}]", this._iSendTimeoutSecForDataPhase));
            }
        }
        /// <summary>
        /// TCPレシーブデータタイムアウトを取得、設定する。
        /// </summary>
        public int ReceiveTimeoutSecForDataEnd
        {
            get
            {
                return this._iReceiveTimeoutSecForDataEnd;
            }
            set
            {
                this._iReceiveTimeoutSecForDataEnd = value;
                this.Logger.Debug(string.Format("Printer : ReceiveTimeoutSecForDataEnd(SET) : ReceiveTimeoutSecForDataEnd=[{0}]", this._iReceiveTimeoutSecForDataEnd));
            }
        }

        /// <summary>
        /// 最大NACKリトライ回数を取得、設定する。
        /// </summary>
        public int MaxNackRetry
        {
            // The constructor sets this to 10, and the field is written only here, so this setter
            // is the only way to change it afterwards.
            get
            {
                return this._iMaxNackRetry;
            }
            set
            {
                this._iMaxNackRetry = value;
                this.Logger.Debug(string.Format("Printer : MaxNackRetry(SET) : MaxNackRetry=[{0}]", this._iMaxNackRetry));
            }
        }


        /// <summary>
        /// NACKリトライ間隔を取得、設定する。
        /// </summary>
        public int NackRetryIntervalSec
        {
            get
            {
                return this._iNackRetryIntervalSec;
            }
            // The constructor sets this to 20; it can be changed later only through this setter.
            set
            {
                this._iNackRetryIntervalSec = value;
                this.Logger.Debug(string.Format("Printer : NackRetryIntervalSec(SET) : NackRetryIntervalSec=[{0}]", this._iNackRetryIntervalSec));
            }
        }
        /// <summary>
        /// リトライポート範囲指定の有無を取得、設定する。
        /// </summary>
        public bool IsUsePortRange
        {
            get
            {
                return this._bIsUsePortRange;
            }
            // When this is false at construction, MinPortNo and MaxPortNo are left at 0.
            set
            {
                this._bIsUsePortRange = value;
                this.Logger.Debug(string.Format("Printer : IsUsePortRange(SET) : IsUsePortRange=[{0}]", this._bIsUsePortRange));
            }
        }

        /// <summary>
        /// リトライポート始点を取得、設定する。
        /// </summary>
        public int MinPortNo
        {
            get
            {
                return this._iMinPortNo;
            }
            set
            {
                this._iMinPortNo = value;
                this.Logger.Debug(string.Format("Printer : MinPortNo(SET) : MinPortNo=[{0}]", this._iMinPortNo));
            }
        }

        /// <summary>
        /// リトライポート終点を取得、設定する。
        /// </summary>
        public int MaxPortNo
        {
            get
            {
                return this._iMaxPortNo;
            }
            set
            {
                this._iMaxPortNo = value;
                this.Logger.Debug(string.Format("Printer : MaxPortNo(SET) : MaxPortNo=[{0}]", this._iMaxPortNo));
            }
        }

        /// <summary>
        /// ステータス監視の有無を取得、設定する。
        /// </summary>
        public bool IsWatchStatus
        {
            get
            {
                return this._bIsWatchStatus;
            }
            // Turning this on after construction does not fill StatusProtocol, StatusIntervalSec
            // or StatusTimeoutSec. The constructor checks those keys only while reading the flag.
            set
            {
                this._bIsWatchStatus = value;
                this.Logger.Debug(string.Format("Printer : IsWatchStatus(SET) : IsWatchStatus=[{0}]", this._bIsWatchStatus));
            }
        }

        /// <summary>
        /// ステータスプロトコルを取得、設定する。
        /// </summary>
        public int StatusProtocol
        {
            get
            {
                return this._iStatusProtocol;
            }
            set
            {
                this._iStatusProtocol = value;
                this.Logger.Debug(string.Format("Printer : StatusProtocol(SET) : StatusProtocol=[{0}]", this._iStatusProtocol));
            }
        }

        /// <summary>
        /// ステータス取得間隔を取得、設定する。
        /// </summary>
        public int StatusIntervalSec
        {
            get
            {
                return this._iStatusIntervalSec;
            }
            set
            {
                this._iStatusIntervalSec = value;
                this.Logger.Debug(string.Format("Printer : StatusIntervalSec(SET) : StatusIntervalSec=[{0}]", this._iStatusIntervalSec));
            }
        }

        /// <summary>
        /// ステータス取得処理全体タイムアウトを取得、設定する。
        /// </summary>
        public int StatusTimeoutSec
        {
            get
            {
                return this._iStatusTimeoutSec;
            }
            set
            {
                this._iStatusTimeoutSec = value;
                this.Logger.Debug(string.Format("Printer : StatusTimeoutSec(SET) : StatusTimeoutSec=[{0}]", this._iStatusTimeoutSec));
            }
        }

        /// <summary>
        /// 1回のステータス取得の応答待ちタイムアウトを取得、設定する。
        /// </summary>
        public int OneConnectionTimeoutSec
        {
            get
            {
                return this._iOneConnectionTimeoutSec;
            }
            // The constructor always sets this to 30, independent of ConnectionTimeoutSec and the
            // properties.
            set
            {
                this._iOneConnectionTimeoutSec = value;
                this.Logger.Debug(string.Format("Printer : OneConnectionTimeoutSec(SET) : OneConnectionTimeoutSec=[{0}]", this._iOneConnectionTimeoutSec));
            }
        }

        /// <summary>
        /// プリンターステータスを取得、設定する。
        /// </summary>
        public int Status
        {
            get
            {
                return this._iStatus;
            }
            // Starts as StatusCode.PRINTER_STATUS_UNKNOWN; since the property is a plain int, any
            // value is accepted.
            set
            {
                this._iStatus = value;
                this.Logger.Debug(string.Format("Printer : Status(SET) : Status=[{0}]", this._iStatus));
            }
        }


        /// <summary>
        /// 印刷中フラグを取得、設定する。
        /// </summary>
        public bool IsPrinting
        {
            get
            {
                return this._bIsPrinting;
            }
            set
            {
                // Starts false at construction.
                this._bIsPrinting = value;
                this.Logger.Debug(string.Format("Printer : IsPrinting(SET) : IsPrinting=[{0}]", this._bIsPrinting));
            }
        }


        /// <summary>
        /// ステータス取得時の機器情報を取得、設定する。
        /// </summary>
        public string SysDescr
        {
            get
            {
                return this._sSysDescr;
            }
            // Starts null, so it is logged as empty brackets until a description is assigned.
            set
            {
                this._sSysDescr = value;
                this.Logger.Debug(string.Format("Printer : SysDescr(SET) : SysDescr=[{0}]", this._sSysDescr));
            }
        }


        /// <summary>
        /// エラーフラグを取得、設定する。
        /// </summary>
        public bool IsError
        {
            get
            {
                return this._bIsError;
            }
            set
            {
                this._bIsError = value;
                this.Logger.Debug(string.Format("Printer : IsError(SET) : IsError=[{0}]", this._bIsError));
            }
        }


        /// <summary>
        /// 印刷可能フラグを取得、設定する。
        /// </summary>
        public bool IsReady
        {
            get
            {
                return this._bIsReady;
            }
            set
            {
                this._bIsReady = value;
                this.Logger.Debug(string.Format("Printer : IsReady(SET) : IsReady=[{0}]", this._bIsReady));
            }
        }


        /// <summary>
        /// ワーニングフラグを取得、設定する。
        /// </summary>
        public bool IsWarning
        {
            get
            {
                return this._bIsWarning;
            }
            set
            {
                this._bIsWarning = value;
                this.Logger.Debug(string.Format("Printer : IsWarning(SET) : IsWarning=[{0}]", this._bIsWarning));
            }
        }

        /// <summary>
        /// ステータス取得部分スレッドを取得、設定する。
        /// </summary>
        public StatusThread StatusThread
        {
            get
            {
                return this._stStatusThread;
            }
            // Null after construction. string.Format prints the object's ToString result here, or
            // empty brackets when null.
            set
            {
                this._stStatusThread = value;
                this.Logger.Debug(string.Format("Printer : StatusThread(SET) : StatusThread=[{0}]", this._stStatusThread));
            }
        }
    }

}
