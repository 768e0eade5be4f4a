/*
 * Holds the string constants used across the spooler. They are property key names for jobs and
 * printers, the LPR dummy queue name and end mark, SNMP OIDs and the community name, and the
 * response state strings. All members are const, so the abstract class is only a place to keep
 * them.
 */
using System;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// Spoolerで使用する定数の定義
    /// </summary>
    /// <remarks>
    /// <br>Update history : 2012/01/27</br>
    /// <br>Revision      : 1.39</br>
    /// </remarks>
    public abstract class SpoolerConstants
    {
        #region Job Property Constant
        /// <summary>
        /// Property key names for a job. Each value is the property name it labels.
        /// </summary>
        public const String C_JOB_USERNAME = "UserName";
        public const String C_JOB_DOCNO = "DocNo";
        public const String C_JOB_DOCNAME = "DocName";
        public const String C_JOB_BANNER = "Banner";
        public const String C_JOB_RAWFILELENGTH = "RawFileLength";
        /// <summary>
        /// Ends with a trailing space, unlike C_LPRTH_UNKNOWN, so the two strings never compare
        /// equal.
        /// </summary>
        public const String C_JOBMANAGE_UNKNOWN = "Unknown ";

        #endregion

        #region LPR protocol constant

        public const String C_LPR_QUEUE_DUMMY = "dummy";
        /// <summary>
        /// A single NUL character.
        /// </summary>
        public const String C_LPR_ENDMARK = "\0";

        // リコー独自のOID表示用
        public const String C_LPR_RICHO_DEF_OID = "1.3.6.1.2.1.1.1.0";
        public const String C_LPR_RICOH = "RICOH";

        // リコー固有のSNMP-DR定義のOID表示用
        public const String C_LPR_RICOH_SNMP_OID = "1.3.6.1.4.1.367.3.2.1.3.2.1.3.0";

        // ゼロックス独自のOID表示用
        public const String C_LPR_XEROX = "XEROX";

        // リコー固有のSNMP-DR定義のOID操作用
        public const String C_LPR_RICOH_SNMP_SEARCH_OID = "1.3.6.1.4.1.367.3.2.1.3.2.1.2.0";
        /// <summary>
        /// Ends with a dot, so one more arc must be added before it forms a complete OID.
        /// </summary>
        public const String C_LPR_RICOH_SNMP_TRACKID_OID = "1.3.6.1.4.1.367.3.2.1.3.2.1.1.1.7.";
        /// <summary>
        /// Holds the same OID string as the search constant above it.
        /// </summary>
        public const String C_LPR_RICOH_SNMP_GET_OID = "1.3.6.1.4.1.367.3.2.1.3.2.1.2.0";

        #region 応答の定義

        /// <summary>
        /// Response state names, from empty through aborted, written in camelCase.
        /// </summary>
        public const String C_LPR_EMPTY = "empty";
        public const String C_LPR_COMPLETE = "complete";
        public const String C_LPR_RECEIVING = "receiving";
        public const String C_LPR_RECEIVINGSTOPPED = "receivingStopped";
        public const String C_LPR_WAITING = "waiting";
        public const String C_LPR_WAITINGSTOPPED = "waitingStopped";
        public const String C_LPR_PROCESSING = "processing";
        public const String C_LPR_PROCESSINGSTOPPED = "processingStopped";
        public const String C_LPR_ABORTED = "aborted";

        public const String C_LPRTH_UNKNOWN = "Unknown";

        #endregion

        #endregion

        #region Printer Property Constant
        /// <summary>
        /// Printer property key names. C_PRINTER_IPADDER's value is spelled IpAdder, and the value
        /// of the data-phase TCP timeout key begins with Send.
        /// </summary>
        public const String C_PRINTER_PRINTERNAME = "PrinterName";
        public const String C_PRINTER_PORTSTR = "PortStr";
        public const String C_PRINTER_PRINTPROTOCOL = "PrintProtocol";
        public const String C_PRINTER_WATCHSTATUS = "WatchStatus";
        public const String C_PRINTER_STATUSPROTOCOL = "StatusProtocol";
        public const String C_PRINTER_STATUSINTERVAL = "StatusIntervalSec";
        public const String C_PRINTER_STATUSTIMEOUT = "StatusTimeoutSec";
        public const String C_PRINTER_CONNECTTIMEOUT = "ConnectionTimeoutSec";
        public const String C_PRINTER_CONNECTRETRY = "ConnectionRetryIntervalSec";
        public const String C_PRINTER_TCPTIMEOUT_COMMAND = "TcpTimeoutSecForCommandPhase";
        public const String C_PRINTER_TCPTIMEOUT_DATA = "SendTimeoutSecForDataPhase";
        public const String C_PRINTER_RECIVETIMEOUTDATAEND = "ReceiveTimeoutSecForDataEnd";
        public const String C_PRINTER_USEPORTRANGE = "UsePortRange";
        public const String C_PRINTER_MINPORT = "MinPortNo";
        public const String C_PRINTER_MAXPORT = "MaxPortNo";
        public const String C_PRINTER_IPADDER = "IpAdder";
        public const String C_PRINTER_QUEUENAME = "QueueName";
        // for Windows7 2012/01/18
        public const String C_PRINTER_OUTPUTDEST = "OutputDest";
        #endregion

        #region SNMP protocol constant
        // SNMP Community
        public const String C_SNMP_PUBLIC = "public";

        #region for Windows7 2012/01/18
        // rfc1514 Host Resources MIB : Device Status
        public const String C_STATUSTH_PRT_STAT_OID = "1.3.6.1.2.1.25.3.5.1.1.1";
        // rfc1514 Host Resources MIB : Detected Error
        public const String C_STATUSTH_PRT_DETECT_ERR_OID = "1.3.6.1.2.1.25.3.5.1.2.1";
        /// <summary>
        /// The same OID as the default OID constant above: the sysDescr.0 object. Every SNMP OID
        /// here begins with 1.3.6.1., the prefix the SnmpOid constructor requires.
        /// </summary>
        public const String C_STATUSTH_SYSDESCR0_OID = "1.3.6.1.2.1.1.1.0";
        #endregion

        #endregion
    }
}
