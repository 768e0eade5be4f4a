/*
 * Gathers the numeric codes the spooler shares: print-protocol selectors compared against
 * Printer.PrintProtocol, status-protocol selectors, printer status values, SNMP request and
 * data-type bytes, a table of object identifier names, and assembly-internal message IDs and
 * result codes. Most members are constants read through the class name. objectIdentifiers is an
 * instance field, so reading it needs an instance of the class. LprThread.RunThread gives separate
 * branches to protocols 5 and 8, to 2, and to -1 and -2, and sends every other protocol value
 * through its plain LPR branch.
 */
namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// SPOOLER用定数
    /// </summary>
    public class PrinterConstants
    {
        /// <summary>
        /// 無視していいよ
        /// </summary>
        public const int PRINT_PROTOCOL_TRASH = -1;

        /// <summary>
        /// 無視していいよPart2
        /// </summary>
        public const int PRINT_PROTOCOL_TRASH2 = -2;

        /// <summary>
        /// LPRプロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_LPR = 1;


        /// <summary>
        /// LPRプロトコル 周波数低減処理
        /// </summary>
        public const int PRINT_PROTOCOL_LPR_FAST = 7;
        /// <summary>
        /// RAWプロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_RAW = 2;

        /// <summary>
        /// 圧縮RAWプロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_ZIPPED_RAW = 9;
        
        /// <summary>
        /// IPPプロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_IPP = 3;

        /// <summary>
        /// イメージプリントプロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_IMAGE = 4;

        /// <summary>
        /// LPRプロトコル(Lprm送信(ジョブキャンセル))付加版
        /// </summary>
        public const int PRINT_PROTOCOL_LPR_AND_LPRM = 5;

        /// <summary>
        /// LPRプロトコル(Lprm送信(ジョブキャンセル))付加版 周波数低減処理
        /// </summary>
        public const int PRINT_PROTOCOL_LPR_AND_LPRM_FAST = 8;

        /// <summary>
        /// ウィンドウズスプーラー経由プロトコル
        /// </summary>
        public const int PRINT_PROTOCOL_WIN_SPOOLER = 6;

        /// <summary>
        /// ステータス取得プロトコル 取得しない
        /// </summary>
        public const int STATUS_PROTOCOL_NOT_USE = 0;

        /// <summary>
        /// ステータス取得プロトコル  Host Resource MIB経由
        /// </summary>
        public const int STATUS_PROTOCOL_HOST_RESOURCE_MIB = 1;

        /// <summary>
        /// ステータス取得プロトコル  Host Resource MIB経由(普通紙送り戻し指令あり)
        /// </summary>
        public const int STATUS_PROTOCOL_HOST_RESOURCE_MIB_SERVICECALL_TO_POWERSAVE = 2;
 
        /// <summary>
        /// Host Resource MIB指定
        /// </summary>
        public readonly string[][] objectIdentifiers = new string[][] {
			new string[] { "iso", "1", "1"},
			new string[] { "internet", "iso.3.6.1", "1.3.6.1"},
			new string[] { "directory", "internet.1", "1.3.6.1.1"},
			new string[] { "mgmt", "internet.2", "1.3.6.1.2.", },
			new string[] { "mib-2", "mgmt.1", "1.3.6.1.2.1"},
			new string[] { "system", "mib-2.1", "1.3.6.1.2.1.1"},
			new string[] { "sysDescr", "system.1", "1.3.6.1.2.1.1.1"},
			new string[] { "experimental", "internet.3", "1.3.6.1.3"},
			new string[] { "private", "internet.4", "1.3.6.1.4"},
			new string[] { "enterprises", "private.1", "1.3.6.1.4.1"},
			new string[] { "RicohPrivateMIB", "enterprises.367", "1.3.6.1.4.1.367"},
			new string[] { "security", "internet.5", "1.3.6.1.5",},
			new string[] { "snmpV2", "internet.6", "1.3.6.1.6",},
			new string[] { "snmpDomains", "snmpV2.1", "1.3.6.1.6.1"},
			new string[] { "snmpProxys", "snmpV2.2", "1.3.6.1.6.2"},
			new string[] { "snmpModules", "snmpV2.3", "1.3.6.1.6.3"}
		};

        /// <summary>
        /// hrPrinterStatusの定義値idle（印刷準備完了、idleがとりえる値）
        /// </summary>
        public const int hrPrinterStatus_idle = 3;

        /// <summary>
        /// hrPrinterStatusの定義値printing（印刷中、printingがとりえる値）
        /// </summary>
        public const int hrPrinterStatus_printing = 4;

        /// <summary>
        /// hrPrinterStatusの定義値warmup（ウォームアップ中、warmupがとりえる値）
        /// </summary>
        public const int hrPrinterStatus_warmup = 5;

        /// <summary>
        /// SNMP GET REQUEST コマンド
        /// </summary>
        public static sbyte SnmpCmdGet = unchecked((sbyte)0xa0);

        /// <summary>
        /// SNMP GETNEXT REQUEST コマンド
        /// </summary>
        public static sbyte SnmpCmdGetNext = unchecked((sbyte)0xa1);

        // DataType
        /// <summary>
        /// データクラス指定、整数
        /// </summary>
        public const int DataTypeInteger = 0x02;

        /// <summary>
        /// データクラス指定、ビット列
        /// </summary>
        public const int DataTypeBitString = 0x03;


        /// <summary>
        /// データクラス指定、8ビット符号なし整数列
        /// </summary>
        public const int DataTypeOctetString = 0x04;

        /// <summary>
        /// データクラス指定、ヌル
        /// </summary>
        public const int DataTypeNull = 0x05;


        /// <summary>
        /// データクラス指定、オブジェクト識別子
        /// </summary>
        public const int DataTypeObjectIdentifier = 0x06;

        /// <summary>
        /// ID_UNKNOWN and ID_RES_UNKNOWN below both hold 255, so a comparison against either one
        /// matches the same value.
        /// </summary>
        internal const int ID_UNKNOWN = 255;

        /// <summary>
        /// Commands 1 to 7 pair with responses 65 to 71, each response being its command plus 64.
        /// For example, ID_CMD_SET_JOB 2 answers with ID_RES_SET_JOB 66.
        /// </summary>
        internal const int ID_CMD_ADD_PRINTER = 1;

        internal const int ID_RES_ADD_PRINTER = 65;

        internal const int ID_CMD_SET_JOB = 2;

        internal const int ID_RES_SET_JOB = 66;

        internal const int ID_CMD_SENDFILE = 3;

        internal const int ID_RES_SENDFILE = 67;

        internal const int ID_CMD_DEL_PRINTER = 4;

        internal const int ID_RES_DEL_PRINTER = 68;

        internal const int ID_CMD_PRINT_CANCEL = 5;

        internal const int ID_RES_PRINT_CANCEL = 69;

        internal const int ID_CMD_STATUS_PARAM = 6;

        internal const int ID_RES_STATUS_PARAM = 70;

        internal const int ID_CMD_UPDATE_STATUS = 7;

        internal const int ID_RES_UPDATE_STATUS = 71;

        /// <summary>
        /// The second command group, 129 to 132, pairs the same way: response = command + 64, so
        /// 129 gives 193 and 132 gives 196.
        /// </summary>
        internal const int ID_CMD_KEEPALIVE = 129;

        internal const int ID_RES_KEEPALIVE = 193;

        internal const int ID_CMD_CLOSE = 130;

        internal const int ID_RES_CLOSE = 194;

        internal const int ID_CMD_SET_PROPERTIES = 131;

        internal const int ID_RES_SET_PROPERTIES = 195;

        internal const int ID_CMD_WHO_ARE_YOU = 132;

        internal const int ID_RES_WHO_ARE_YOU = 196;

        internal const int ID_RES_UNKNOWN = 255;

        /// <summary>
        /// 241 lies outside both command/response groups and has no command partner.
        /// </summary>
        internal const int ID_TRAP_STATUS_CHANGE = 241;

        /// <summary>
        /// LprThread.RunThread stores these in LprPrintEventArgs.ResultCode: RESULT_OK after a
        /// normal end, including the trash protocols; RESULT_INTERRUPT after
        /// ThreadInterruptedException; and RESULT_NG after any other exception.
        /// </summary>
        internal const int RESULT_OK = 1;

        internal const int RESULT_CONTINUE = 2;

        internal const int RESULT_NG = 3;

        internal const int RESULT_INTERRUPT = 4;

        internal const int RESULT_DUMMY = 5;

    }
}
