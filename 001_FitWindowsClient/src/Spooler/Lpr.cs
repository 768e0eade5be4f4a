/*
 * Sends a print job to a network printer over the LPD protocol and, for some printer types,
 * watches the job afterwards through SNMP. Print is the entry point: it picks fast mode from the
 * printer's protocol, probes the printer type with CheckUseTrackID, and parses the job stream. It
 * then loops ConnectLpr and CmdPhase up to MaxNackRetry times before DataPhase streams the raw
 * data. SendToLpd and WaitAck carry every command and reply, and a cancel raised through
 * IsInterrupt surfaces as ThreadInterruptedException. After a cancel, an LPRM removal may be sent
 * on a fresh connection with IsInterruptMask set, and for IsTypeRicoh, SearchRicohJob and
 * GetRicohJob poll the printer's job table for status and printed pages.
 */
namespace Fit.Windows.Client.Spooler
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading;
    using Fit.Windows.Client.Logging;
    using Fit.Windows.Data;

    /// <summary>
    /// Lpr
    /// </summary>
    public class Lpr : SpoolerConstants
    {
        /// <summary>
        /// 出力ファイルNo.
        /// </summary>
        private static int DataNo;

        /// <summary>
        /// Gets or sets ドキュメント情報
        /// </summary>
        private string DocInfo { get; set; }

        /// <summary>
        /// Gets or sets ホスト名
        /// </summary>
        private string HostName { get; set; }

        /// <summary>
        /// Gets or sets シリアル番号
        /// </summary>
        private string SerialNo { get; set; }

        /// <summary>
        /// Gets or sets 制御ファイルを送信したか否か
        /// </summary>
        private bool IsSentCtrlFile { get; set; }

        /// <summary>
        /// Gets or sets LPRm使用可否
        /// </summary>
        private bool IsUseLprm { get; set; }

        /// <summary>
        /// Gets or sets 高速モード
        /// </summary>
        private bool IsFastMode { get; set; }

        /// <summary>
        /// Gets or sets トラックID
        /// </summary>
        private string TrackID { get; set; }

        /// <summary>
        /// Gets or sets RICOHタイプか否か
        /// </summary>
        private bool IsTypeRicoh { get; set; }

        /// <summary>
        /// Gets or sets XEROXタイプか否か
        /// </summary>
        private bool IsTypeXerox { get; set; }

        /// <summary>
        /// Gets or sets ジョブテーブルサイズ
        /// </summary>
        private int JobTableSize { get; set; }

        /// <summary>
        /// Gets or sets 中断処理中か否か
        /// </summary>
        private bool IsInterruptProc { get; set; }

        /// <summary>
        /// Gets or sets 中断マスクの有効無効
        /// </summary>
        private bool IsInterruptMask { get; set; }

        /// <summary>
        /// Gets or sets １回のコネクションタイムアウトのデフォルト設定時間[sec]
        /// </summary>
        protected int OneConnectionTimeoutSec { get; set; }

        /// <summary>
        /// Gets or sets １回のコネクションでタイムアウトした場合の接続リトライ時間の指定及びタイムアウト時間（非依存）の初期値
        /// </summary>
        protected int ConnectionTimeoutSec { get; set; }

        /// <summary>
        /// Gets or sets 接続リトライ間隔[sec]
        /// </summary>
        protected int ConnectionRetryIntervalSec { get; set; }

        /// <summary>
        /// Gets or sets TCP/IPによる通信時のタイムアウト時間の初期値（読み込み/書き込み共通）　コマンドフェーズ用
        /// </summary>
        protected int TcpTimeoutSecForCommandPhase { get; set; }

        /// <summary>
        /// Gets or sets TCP/IPによる通信時のタイムアウト時間の初期値（読み込み/書き込み共通）　データフェーズ用
        /// </summary>
        protected int SendTimeoutSecForDataPhase { get; set; }

        /// <summary>
        /// Gets or sets TCP/IPによる通信時のタイムアウト時間の初期値（読み込み/書き込み共通）　送信データの終了送信後
        /// </summary>
        protected int ReceiveTimeoutSecForDataEnd { get; set; }

        /// <summary>
        /// Gets or sets 印刷データ送信バッファサイズ[KB]
        /// </summary>
        private int PrintBuffSizeKB { get; set; }

        /// <summary>
        /// Gets or sets NACK受信時のリトライ回数
        /// </summary>
        private int MaxNackRetry { get; set; }

        /// <summary>
        /// Gets or sets NACK受信時のリトライ間隔[sec]
        /// </summary>
        private int NackRetryIntervalSec { get; set; }

        /// <summary>
        /// Gets or sets True:ポートを範囲指定する、False:しない（LPR OUT)
        /// </summary>
        private bool IsUsePortRange { get; set; }

        /// <summary>
        /// Gets or sets ポート番号最小値
        /// </summary>
        private int MinPortNo { get; set; }

        /// <summary>
        /// Gets or sets ポート番号最大値
        /// </summary>
        private int MaxPortNo { get; set; }

        /// <summary>
        /// Gets or sets プリンタ
        /// </summary>
        private Printer OutputPrinter { get; set; }

        /// <summary>
        /// Gets or sets IPAddress
        /// </summary>
        private IPAddress IpAdder { get; set; }

        /// <summary>
        /// Gets or sets プリントキュー
        /// </summary>
        private string QueueName { get; set; }

        /// <summary>
        /// Gets or sets 文字エンコード
        /// </summary>
        private Encoding Enco { get; set; }

        /// <summary>
        /// Gets or sets 印刷データサイズ
        /// </summary>
        private long RawDataLength { get; set; }

        /// <summary>
        /// Gets ロガー
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Gets or sets 中断発生
        /// </summary>
        public bool IsInterrupt { get; set; }
        
        /// <summary>
        /// Lprコンストラクタ
        /// </summary>
        /// <param name="printer">プリンタ</param>
        /// <param name="buffSize">buffSize</param>
        /// <param name="logger">ロガー</param>
        /// <param name="enco">文字エンコード</param>
        public Lpr(Printer printer, int buffSize, ILogger logger, Encoding enco)
        {
            // Lprコンストラクタ
            string debugPrefix = "Lpr : constructer : ";

            // Most settings are copied unchanged from the printer. The flags all start false, so a
            // fresh instance sends no LPRM, uses normal mode and has no cancel pending until Print
            // or a caller changes them. IsInterrupt is public and is the only cancel input that
            // IsCancel reads, unless IsInterruptMask is set.
            this.Logger = logger;
            // printer.IpAdder must not be null. The address log below calls ToString on it, so a
            // null address throws NullReferenceException inside the constructor.
            this.IpAdder = printer.IpAdder;
            this.QueueName = printer.QueueName;
            this.IsUseLprm = false;
            this.IsFastMode = false;
            this.TrackID = null;
            this.IsTypeRicoh = false;
            this.IsTypeXerox = false;
            this.JobTableSize = 0;
            this.IsInterruptProc = false;
            this.IsInterruptMask = false;
            this.IsInterrupt = false;
            // Enco is used only for the SNMP clients and for the LPRM command bytes. String
            // commands sent through SendToLpd(string) are encoded with Encoding.Default instead.
            this.Enco = enco;
            // A null or empty queue name is replaced by C_LPR_QUEUE_DUMMY. The queue name is the
            // operand of the receive-job command in CmdPhase and of the LPRM command, so an empty
            // name would send the command byte followed directly by the newline.
            if (string.IsNullOrEmpty(printer.QueueName))
            {
                this.Logger.Debug(string.Format("{0}queue ignore. use [dumy]\n", debugPrefix));
                this.QueueName = SpoolerConstants.C_LPR_QUEUE_DUMMY;
            }
            else
            {
                this.QueueName = printer.QueueName;
            }

            this.Logger.Debug(string.Format(
                "{0} address=[{1}] queue=[{2}]",
                debugPrefix,
                this.IpAdder.ToString(),
                this.QueueName));
            this.OneConnectionTimeoutSec = printer.OneConnectionTimeoutSec;
            // ConnectionTimeoutSec bounds the whole retry loop in ConnectLpr, and
            // ConnectionRetryIntervalSec is the sleep between failed attempts. For example, 30 and
            // 5 allow a new attempt roughly every 5 seconds until 30 seconds have passed since the
            // loop began, after which a SocketException is thrown.
            this.ConnectionTimeoutSec = printer.ConnectionTimeoutSec;
            this.ConnectionRetryIntervalSec = printer.ConnectionRetryIntervalSec;
            // The command-phase value sets the read and write timeouts right after each connect
            // and is also the SNMP request timeout. The data-phase value replaces the write
            // timeout in DataPhase, and ReceiveTimeoutSecForDataEnd replaces the read timeout for
            // the final reply. All three are seconds, multiplied by 1000 where they are applied.
            this.TcpTimeoutSecForCommandPhase = printer.TcpTimeoutSecForCommandPhase;
            this.SendTimeoutSecForDataPhase = printer.SendTimeoutSecForDataPhase;
            this.ReceiveTimeoutSecForDataEnd = printer.ReceiveTimeoutSecForDataEnd;
            // PrintBuffSizeKB is multiplied by 1024 to size the DataPhase transfer buffer. For
            // example, 64 gives chunks of at most 65,536 bytes per write.
            this.PrintBuffSizeKB = buffSize;
            // MaxNackRetry counts the total connect-and-command attempts in Print, not extra
            // retries after the first. A value of 3 allows three attempts, and 0 or less makes
            // Print throw the NACK retryout IOException without connecting at all.
            // NackRetryIntervalSec is slept one second at a time, so a cancel is noticed within a
            // second.
            this.MaxNackRetry = printer.MaxNackRetry;
            this.NackRetryIntervalSec = printer.NackRetryIntervalSec;
            // When IsUsePortRange is true, ConnectLpr binds the local end to a port from MinPortNo
            // to MaxPortNo inclusive. It moves to the next port after each failure and wraps from
            // MaxPortNo back to MinPortNo.
            this.IsUsePortRange = printer.IsUsePortRange;
            this.MinPortNo = printer.MinPortNo;
            this.MaxPortNo = printer.MaxPortNo;
            // OutputPrinter is kept for PrinterName, IpAdder and PrintProtocol, which Print and
            // CheckUseTrackID read later.
            this.OutputPrinter = printer;

            // デバッグ用
            this.Logger.Debug(string.Format(
                "{0}OneConnectionTimeoutSec={1}",
                debugPrefix,
                this.OneConnectionTimeoutSec));
            this.Logger.Debug(string.Format("{0}ConnectionTimeoutSec={1}", debugPrefix, this.ConnectionTimeoutSec));
            this.Logger.Debug(string.Format(
                "{0}ConnectionRetryIntervalSec={1}",
                debugPrefix,
                this.ConnectionRetryIntervalSec));
            this.Logger.Debug(string.Format(
                "{0}TcpTimeoutSecForCommandPhase={1}",
                debugPrefix,
                this.TcpTimeoutSecForCommandPhase));
            this.Logger.Debug(string.Format(
                "{0}SendTimeoutSecForDataPhase={1}",
                debugPrefix,
                this.SendTimeoutSecForDataPhase));
            this.Logger.Debug(string.Format(
                "{0}ReceiveTimeoutSecForDataEnd={1}", debugPrefix, this.ReceiveTimeoutSecForDataEnd));
            this.Logger.Debug(string.Format("{0}buffSize={1}", debugPrefix, this.PrintBuffSizeKB));
            this.Logger.Debug(string.Format("{0}MaxNackRetry={1}", debugPrefix, this.MaxNackRetry));
            this.Logger.Debug(string.Format("{0}NackRetryIntervalSec={1}", debugPrefix, this.NackRetryIntervalSec));
            this.Logger.Debug(string.Format("{0}IsUsePortRange={1}", debugPrefix, this.IsUsePortRange));
            this.Logger.Debug(string.Format("{0}MinPortNo={1}", debugPrefix, this.MinPortNo));
            this.Logger.Debug(string.Format("{0}MaxPortNo={1}", debugPrefix, this.MaxPortNo));
        }

        /// <summary>
        /// Lprコンストラクタ
        /// </summary>
        /// <param name="printer">プリンタ</param>
        /// <param name="useLprm">LPRm</param>
        /// <param name="logger">ロガー</param>
        /// <param name="enco">文字エンコード</param>
        /// <param name="buffSize">バッファサイズ</param>
        public Lpr(Printer printer, bool useLprm, ILogger logger, Encoding enco, int buffSize)
            : this(printer, buffSize, logger, enco)
        {
            // Lprコンストラクタ
            string debugPrefix = "Lpr : constructor( printer, useLprm ) : ";

            // Runs the first constructor in full, logs included, and then overrides only
            // IsUseLprm. The command-phase and generic data-phase cancel paths send LPRM only when
            // this flag is true, but the IsTypeRicoh cancel paths send it regardless.
            this.IsUseLprm = useLprm;

            // デバッグ用
            this.Logger.Debug(string.Format("{0}useLprm=[{1}]", debugPrefix, this.IsUseLprm));
        }

        /// <summary>
        /// ToFormatedString3
        /// </summary>
        /// <param name="data">データ</param>
        /// <returns>返却値</returns>
        private string ToFormatedString3(int data)
        {
            // フォーマット変換
            string target = "000" + data;
            // Prepends three zeros and keeps the last three characters. For example, 7 becomes
            // "0007" and then "007", and 123 becomes "000123" and then "123". With GetFileNo's
            // range of 1 to 999, this gives the three-digit job number used in the cfA and dfA
            // file names.
            return target.Substring(target.Length - 3);
        }

        /// <summary>
        /// GetFileNo
        /// </summary>
        /// <returns>返却値</returns>
        private int GetFileNo()
        {
            // DataNo is static, so the counter is shared by every Lpr instance in the process and
            // carries over between jobs. It runs from 1 to 999 and wraps, so 999 is followed by 1
            // and 0 is never returned.
            DataNo++;
            if (DataNo == 1000)
            {
                DataNo = 1;
            }

            return DataNo;
        }

        /// <summary>
        /// SendToLpd
        /// </summary>
        /// <param name="nws">nws</param>
        /// <param name="data">データ</param>
        /// <param name="len">長さ</param>
        /// <returns>返却値</returns>
        private bool SendToLpd(NetworkStream nws, sbyte[] data, int len)
        {
            // Lpdへの送信
            bool result = false;
            string debugPrefix = string.Format("Lpr[{0}] : sendToLpd : ", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start!", debugPrefix));

            // LPDに送信
            try
            {
                // The cancel check runs before each write, so a cancel stops the transfer at the
                // next chunk or command boundary. It is raised as ThreadInterruptedException,
                // which Print catches to decide whether to send LPRM.
                if (this.IsCancel() == false)
                {
                    this.Logger.Debug(string.Format("{0}Sending...", debugPrefix));
                    // Only the first len bytes of the converted array are written, so a partly
                    // filled DataPhase buffer sends only the bytes actually read. Each write is
                    // followed by Flush.
                    nws.Write(ToByteArray(data), 0, len);
                    nws.Flush();
                    // The method never returns false. It either returns true after the write or
                    // throws, so callers that test the result only ever see true.
                    result = true;
                }
                else
                {
                    this.Logger.Info(string.Format("{0}Detect cancel.", debugPrefix));
                    throw new ThreadInterruptedException("sendToLpd");
                }
            }
            catch (IOException e)
            {
                this.Logger.Warn(string.Format("{0}Catch IOException", debugPrefix), e);
                // IOException and ObjectDisposedException are logged with their cause and then
                // raised again as new exceptions of the same type. Callers can rely on the
                // exception type but receive neither the original message nor an inner exception.
                throw new IOException();
            }
            catch (ObjectDisposedException e)
            {
                this.Logger.Warn(string.Format("{0}Catch ObjectDisposedException", debugPrefix), e);
                throw new ObjectDisposedException(e.ObjectName);
            }

            this.Logger.Debug(string.Format("{0}Send Success!", debugPrefix));
            
            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End!", debugPrefix));
            return result;
        }

        /// <summary>
        /// SendToLpd
        /// </summary>
        /// <param name="nws">nws</param>
        /// <param name="str">文字列</param>
        /// <returns>返却値</returns>
        private bool SendToLpd(NetworkStream nws, string str)
        {
            // デバッグ用
            string debugPrefix = string.Format("Lpr[{0}] : SendToLpd :", this.DocInfo);
            // Encoding.Default is the system code page, not Enco. CmdPhase counts the control
            // file's bytes with the same encoding, so the length it announces matches the bytes
            // this overload later sends.
            Encoding sendEnco = Encoding.Default;
            sbyte[] sendByte;
            int sendByteCount;

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start!", debugPrefix));

            // The bytes are converted to sbyte here and back to byte in the array overload. Each
            // cast keeps the bit pattern, so the bytes on the wire equal the encoded string.
            sendByte = ToSByteArray(sendEnco.GetBytes(str));
            sendByteCount = sendByte.Length;

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End!", debugPrefix));

            // Routing through the array overload gives string commands the same cancel check and
            // exception handling as data chunks.
            return this.SendToLpd(nws, sendByte, sendByteCount);
        }

        /// <summary>
        /// WaitAck
        /// </summary>
        /// <param name="nws">nws</param>
        /// <returns>返却値</returns>
        private bool WaitAck(NetworkStream nws)
        {
            // The printer answers each step with a single byte, and zero means acknowledgement.
            // The buffer holds four bytes, but only the first is examined.
            byte[] ackNack = new byte[4];
            string debugPrefix = string.Format("Lpr[{0}] : WaitAck : ", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start!", debugPrefix));
            this.Logger.Debug(string.Format("{0}Ack/Nack waiting...", debugPrefix));

            try
            {
                // The read blocks until data arrives or the stream's ReadTimeout runs out. On
                // NetworkStream, a timeout is reported as IOException, which is logged and raised
                // again.
                nws.Read(ackNack, 0, 4);
                this.Logger.Debug(string.Format("{0}Reads From NetworkStream.", debugPrefix));
            }
            catch (IOException e)
            {
                this.Logger.Warn(string.Format("{0}chatch IOException!", debugPrefix), e);
                throw new IOException();
            }

            // Any non-zero first byte is treated as a negative reply. The stream is closed before
            // false is returned, so a caller must not write to nws after a false result.
            if (ackNack[0] != 0)
            {
                try
                {
                    nws.Close();
                    this.Logger.Debug(string.Format("{0}NetworkStreamClose.", debugPrefix));
                }
                catch (IOException e)
                {
                    this.Logger.Warn(string.Format("{0}chatch IOException!", debugPrefix), e);
                    throw new IOException();
                }

                this.Logger.Debug(string.Format("{0}NACK received.", debugPrefix));
                return false;
            }

            this.Logger.Debug(string.Format("{0}ACK received.", debugPrefix));
            
            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End!", debugPrefix));
            // True is returned only when the first byte read is zero.
            return true;
        }

        /// <summary>
        /// CmdPhase
        /// </summary>
        /// <param name="nws">nws</param>
        /// <param name="job">ジョブ</param>
        /// <returns>返却値</returns>
        private bool CmdPhase(NetworkStream nws, Job job)
        {
            // Runs the LPD command phase on an open stream in four steps: the receive-job request,
            // the control-file header, the control file itself, and the data-file header. It stops
            // with false at the first negative reply. Print treats false as a NACK and retries,
            // while true leaves the printer expecting exactly RawDataLength bytes, which DataPhase
            // must send next.
            string debugPrefix = string.Format("Lpr[{0}] : CmdPhase :", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start!", debugPrefix));

            // Lpd印刷ジョブ要求　データファイル（RawData）
            string str;

            // 制御ファイル
            string controlFileStr;

            // データファイルバイト数
            string dataFileString;

            // Lpd印刷ジョブ要求コマンド送信
            string reqPrnJP = string.Format("\u0002{0}\n", this.QueueName);

            // A 0x02 byte followed by the queue name and LF is the LPD "receive a printer job"
            // command.
            this.Logger.Debug(string.Format("{0}MainCommand : {1}", debugPrefix, reqPrnJP));
            // The return value is not checked because SendToLpd either returns true or throws.
            this.SendToLpd(nws, reqPrnJP);
            // A NACK closes the stream in WaitAck, so false is returned at once and Print retries
            // on a new connection.
            if (this.WaitAck(nws) == false)
            {
                return false;
            }

            // シリアル番号（ファイル名）を作成
            this.SerialNo = this.ToFormatedString3(this.GetFileNo());

            // 制御ファイル送信　（印刷に必要なパラメータが設定されているファイル）
            controlFileStr = string.Format("H{0}\n", this.HostName);
            // The control-file lines follow LPD letter codes. H is the sending host, J the job
            // name, P the user, and N the source file name, with DocName used for both J and N.
            controlFileStr += string.Format("J{0}\n", job.DocName);
            controlFileStr += string.Format("P{0}\n", job.UserName);
            controlFileStr += string.Format("N{0}\n", job.DocName);
            this.Logger.Debug(string.Format("{0}JobID=[none]", debugPrefix));
            // The l line prints the named data file with control characters left as they are, and
            // U asks the printer to delete it afterwards. Both name dfA plus the serial plus the
            // host, which must match the data-file header sent later. For example, serial 007 on
            // host PC1 gives dfA007PC1.
            controlFileStr += string.Format("ldfA{0}{1}\n", this.SerialNo, this.HostName);
            controlFileStr += string.Format("UdfA{0}{1}\n", this.SerialNo, this.HostName);

            // 文字列の長さ取得
            dataFileString = string.Format("\u0002{0} cfA{1}{2}\n", Encoding.Default.GetByteCount(controlFileStr), this.SerialNo, this.HostName);
            // The header is 0x02, the control file's byte count in Encoding.Default, a space, and
            // the name cfA plus the serial plus the host. The count excludes the NUL sent after
            // the file: a 60-byte control file is announced as 60, and 61 bytes go out.
            this.Logger.Debug(string.Format("{0}CFCommand : {1}", debugPrefix, dataFileString));
            this.SendToLpd(nws, dataFileString);
            if (this.WaitAck(nws) == false)
            {
                return false;
            }

            // CONTROLFILEをLPDに送信
            this.Logger.Debug(string.Format("{0}CF    : {1}", debugPrefix, controlFileStr));
            // The trailing NUL marks the end of the control file once the announced byte count has
            // been sent. The printer's reply to it is read next.
            this.SendToLpd(nws, string.Format("{0}\0", controlFileStr));
            if (this.WaitAck(nws) == false)
            {
                return false;
            }
            // Only the branch below remains after this point. The data-file header is sent without
            // waiting for a reply here, so CmdPhase has no further false return and can end only
            // with true or an exception.
            this.IsSentCtrlFile = true;

            // rawファイル送信要求　送信サイズの取得（実データ）
            str = string.Format("\u0003{0} dfA{1}{2}\n", this.RawDataLength, this.SerialNo, this.HostName);
            // A 0x03 byte announces the data file as RawDataLength bytes under the dfA name from
            // the control file. RawDataLength is fixed in Print from the parsed raw stream before
            // the first attempt.
            this.Logger.Debug(string.Format("{0}DFCommand : {1}", debugPrefix, str));
            bool result = SendToLpd(nws, str);
            
            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
            // This is true unless SendToLpd threw, in which case the exception propagates to
            // Print.
            return result;
        }

        /// <summary>
        /// DataPhase
        /// </summary>
        /// <param name="nws">nws</param>
        /// <param name="job">ジョブ</param>
        /// <param name="bis">ストリーム</param>
        /// <returns>返却値</returns>
        private bool DataPhase(NetworkStream nws, Job job, Stream bis)
        {
            // 出力処理
            int len = 0;
            // Streams the raw print data after a successful CmdPhase, then sends the NUL end
            // marker and returns whether the printer acknowledged it. Both modes copy through a
            // buffer of PrintBuffSizeKB kilobytes that is reallocated after each send. Both close
            // and dispose the input stream in a finally block, so it is released even when a
            // cancel or an I/O error escapes.
            int canLen = 0;
            long fileLen = 0;
            long prevFileLen = 0;
            sbyte[] b = new sbyte[this.PrintBuffSizeKB * 1024];
            prevFileLen = 0;

            string debugPrefix = string.Format("Lpr[{0}] : DataPhase :", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing start", debugPrefix));
            // Data writes use the data-phase timeout. Reads keep the command-phase timeout until
            // it is replaced just before the end marker.
            nws.WriteTimeout = this.SendTimeoutSecForDataPhase * 1000;

            // 高速(FAST)モードの場合は逐次にLPD送信する
            if (this.IsFastMode == true)
            {
                // prevReceivedLength holds the value of job.ReceivedLength seen at the last
                // successful read, and receivedLength holds the value sampled on the current pass.
                long prevReceivedLength = 0;
                long receivedLength = 0;

                try
                {
                    // 印刷出力
                    while (fileLen < this.RawDataLength)
                    {
                        try
                        {
                            if (this.IsCancel() == true)
                            {
                                this.Logger.Info(string.Format("{0}Detect cancel.", debugPrefix));
                                throw new ThreadInterruptedException("dataPhase");
                            }

                            // job.ReceivedLength is sampled on every pass, so growth of the job's
                            // received data is seen at the next loop turn.
                            receivedLength = job.ReceivedLength;
                            // In fast mode the job may still be receiving data. If the received
                            // length has not grown since the last read and all of it has been
                            // sent, the code waits 100 ms instead of reading. A job whose received
                            // length is never reported (0) is read straight on.
                            if ((prevReceivedLength == receivedLength) && (receivedLength == fileLen) && (receivedLength != prevFileLen))
                            {
                                this.Logger.Debug(debugPrefix + "no data. wait");
                                try
                                {
                                    this.Logger.Debug(string.Format("{0}ThreadSleep{1}", debugPrefix, 100));
                                    Thread.Sleep(100);
                                }
                                catch (ThreadInterruptedException p)
                                {
                                    this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), p);
                                    throw new ThreadInterruptedException();
                                }

                                // Continuing re-enters the while loop, which checks for a cancel
                                // first. A cancel during the wait therefore stops the loop within
                                // about 100 ms.
                                continue;
                            }

                            // canLen is what remains in the input stream from its current
                            // position. When nothing remains, the loop ends even if fileLen is
                            // still below RawDataLength, and the end marker is sent after it.
                            if ((canLen = System.Convert.ToInt32(bis.Length - bis.Position)) <= 0)
                            {
                                break;
                            }

                            // The read is capped at the buffer size. For example, with 200,000
                            // bytes remaining and a 64 KB buffer, 65,536 bytes are read on this
                            // pass.
                            if (canLen > b.Length)
                            {
                                canLen = b.Length; 
                            }

                            len = 0;

                            // バッファにセットされたデータが存在しない場合、LPD送信は行わず次ループで
                            // 送信するようにする
                            len = ReadInput(bis, b, 0, canLen);

                            // ReadInput returns -1 when the stream yields no bytes. That value
                            // fails the len > 0 test below and leads to the 100 ms underflow sleep
                            // instead of a send.
                            this.Logger.Debug(string.Format("{0}ReadBytes=[{1}]", debugPrefix, len));
                            // prevReceivedLength advances only after a read, so the wait test
                            // compares the job's current length with the value seen when data was
                            // last taken.
                            prevReceivedLength = receivedLength;
                        }
                        catch (EndOfStreamException)
                        {
                            // An EndOfStreamException from the read is treated as "no data yet".
                            // The loop sleeps 100 ms and tries again rather than ending.
                            try
                            {
                                this.Logger.Debug(string.Format("{0}ThreadSleep{1}", debugPrefix, 100));
                                Thread.Sleep(100);
                            }
                            catch (ThreadInterruptedException p)
                            {
                                this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), p);
                                throw new ThreadInterruptedException();
                            }

                            continue;
                        }

                        // 今回取得したデータが存在した場合のみ、印刷データ送信する
                        if (len > 0)
                        {
                            this.Logger.Debug(string.Format("{0}PrintDataSend", debugPrefix));
                            // fileLen accumulates the bytes sent, and the loop ends once it
                            // reaches RawDataLength. For example, 150,000 bytes with a 64 KB
                            // buffer go out as 65,536, 65,536 and 18,928 bytes.
                            this.SendToLpd(nws, b, len);
                            fileLen += len;
                            // A fresh zeroed buffer is allocated for the next chunk. Only len
                            // bytes are ever written, so this does not change what is sent.
                            b = new sbyte[this.PrintBuffSizeKB * 1024];

                            this.Logger.Debug(string.Format(
                                "{0}[{1}/{2}] bytes Written.", debugPrefix, fileLen, this.RawDataLength));
                        }
                        else
                        {
                            // 0バイトの応答が返却された場合
                            // 次回ループに渡すと再度匿名Streamより、続きのデータが返却されるが、
                            // 返却タイミング次第では今回と同じデータ分が再度返却される可能性を考慮し、
                            // 同一データが返却されないよう一定時間スリープする
                            this.Logger.Debug(debugPrefix + "underflow.(0 byte)");
                            // This sleep is reached both for a 0 return, from a zero-length
                            // buffer, and for the -1 end-of-stream return of ReadInput.
                            try
                            {
                                this.Logger.Debug(string.Format("{0}ThreadSleep{1}", debugPrefix, 100));
                                Thread.Sleep(100);
                            }
                            catch (ThreadInterruptedException p)
                            {
                                this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), p);
                                throw new ThreadInterruptedException();
                            }
                        }
                    }
                }
                finally
                {
                    // The input stream is closed here whether the loop finished, was cancelled, or
                    // failed. Print does not read it again after DataPhase.
                    if (bis != null)
                    {
                        bis.Close();
                        bis.Dispose();
                        this.Logger.Debug(string.Format("{0}Stream Closed.", debugPrefix));
                    }
                }
            }
            else
            {
                // 通常モードのデータ送信方式
                // ジョブの受信データは既に保持しているため、ひたすら送信する
                try
                {
                    // 印刷出力
                    while ((len = ReadInput(bis, b, 0, b.Length)) > 0)
                    {
                        // The loop runs while ReadInput returns a positive count. Both 0, from a
                        // zero-length buffer, and -1, at end of stream, end it.
                        this.Logger.Debug(string.Format("{0}PrintDataSend", debugPrefix));
                        this.SendToLpd(nws, b, len);
                        fileLen += len;
                        b = new sbyte[this.PrintBuffSizeKB * 1024];

                        // The progress log shows bytes sent so far against RawDataLength, for
                        // example [131072/150000] after two 64 KB chunks.
                        this.Logger.Debug(string.Format(
                            "{0}[{1}/{2}] bytes written.", debugPrefix, fileLen, this.RawDataLength));
                    }

                    this.Logger.Debug(debugPrefix + "NormalPrintEnd");
                }
                catch (Exception)
                {
                    this.Logger.Warn(debugPrefix + "DataSending Exception!");
                    // The failure is passed on as it is, so a cancel still reaches Print's
                    // ThreadInterruptedException handler.
                    throw;
                }
                finally
                {
                    // As in fast mode, the stream is released even when the exception above is
                    // passed on.
                    if (bis != null)
                    {
                        bis.Close();
                        bis.Dispose();

                        this.Logger.Debug(string.Format("{0}Stream Closed.", debugPrefix));
                    }
                }
            }

            // 終了を送信
            this.Logger.Debug(string.Format("{0}Send End Mark", debugPrefix));
            // The end-of-data read timeout is set before the marker is sent, so the final WaitAck
            // waits up to ReceiveTimeoutSecForDataEnd seconds instead of the command-phase limit.
            // For example, 60 gives a 60,000 ms wait.
            nws.ReadTimeout = this.ReceiveTimeoutSecForDataEnd * 1000;
            // This single NUL ends the data file, as the NUL after the control file does in
            // CmdPhase.
            this.SendToLpd(nws, "\0");

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));

            // A false result closes the stream inside WaitAck. Print only logs it as an abnormal
            // exit and does not throw.
            return this.WaitAck(nws);
        }

        /// <summary>
        /// Lprm
        /// </summary>
        /// <param name="nws">nws</param>
        /// <param name="job">ジョブ</param>
        private void Lprm(NetworkStream nws, Job job)
        {
            // Lprmジョブ要求
            string userName = job.UserName;

            // Lprmジョブ要求コマンド送信
            string debugPrefix = string.Format("Lpr[{0}] : Lprm :", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing start", debugPrefix));

            // The command text is the queue, the user and the job number separated by spaces and
            // ended by LF. After the 0x05 prefix below, this forms the LPD remove-jobs command.
            // For example, queue lp, user user1 and serial 007 give 0x05 followed by "lp user1
            // 007\n".
            char[] lprmJP = string.Format("{0} {1} {2}\n", this.QueueName, userName, this.SerialNo).ToCharArray();
            // The array is one byte longer than the encoded text to hold the leading 0x05. The
            // text is encoded with Enco, unlike commands sent through SendToLpd(string).
            sbyte[] command = new sbyte[this.Enco.GetBytes(lprmJP).Length + 1];

            command[0] = System.Convert.ToSByte(0x05);
            System.Buffer.BlockCopy(this.Enco.GetBytes(lprmJP), 0, command, 1, this.Enco.GetBytes(lprmJP).Length);

            this.Logger.Debug(string.Format("{0}Lprm : {1}", debugPrefix, command));

            // The reply is read, but its result is not used. On a negative reply WaitAck has
            // already closed nws, and each caller closes the stream again afterwards.
            this.SendToLpd(nws, command, command.Length);
            this.WaitAck(nws);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
        }

        /// <summary>
        /// CheckUseTrackID
        /// </summary>
        /// <param name="job">ジョブ</param>
        private void CheckUseTrackID(Job job)
        {
            // RICOH情報取得
            string debugPrefix = string.Format("Lpr[{0}] : Lprm :", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start", debugPrefix));

            // ジョブからTrackIDの情報を取得
            this.TrackID = job.TrackID;
            // Keeps TrackID only when SNMP can classify the printer. It reads the system
            // description, sets IsTypeRicoh together with JobTableSize or sets IsTypeXerox, and
            // clears TrackID on any other reply or error. IsTypeRicoh later decides how Print
            // handles a data-phase cancel and whether it polls job status.
            this.Logger.Debug(string.Format("{0}TrackID=[{1}]", debugPrefix, this.TrackID));

            // TrackID有の場合、trackIDで割出しを行う。
            if (this.TrackID != null)
            {
                try
                {
                    // Without a TrackID on the job, no SNMP request is made and both type flags
                    // stay false.
                    string sysDescrVal = null;
                    string sysDescrOid = "1.3.6.1.2.1.1.1.0";

                    // SNMP機能を使ってシステムの情報を取得する
                    Snmp snmp = new Snmp(
                        this.OutputPrinter.PrinterName.ToUpperInvariant(),
                        this.IpAdder,
                        this.Logger,
                        this.Enco,
                        1);

                    // The standard MIB-II sysDescr.0 value is read with the command-phase timeout
                    // in seconds.
                    SnmpOid snmpOid = snmp.Get(sysDescrOid, this.TcpTimeoutSecForCommandPhase);
                    sysDescrVal = snmpOid.OValueString;

                    // 機種情報を取得
                    this.Logger.Debug(string.Format("{0}system.sysDescr.0=[{1}]", debugPrefix, sysDescrVal));

                    // 取得できない場合、（nullなど）はTrcking 無効
                    if (sysDescrVal == null)
                    {
                        this.Logger.Debug(string.Format(
                            "{0}system.sysDescr.0 = null! trackID was disabled.", debugPrefix));
                        this.TrackID = null;
                    }
                    else
                    {
                        // The description is upper-cased once before the substring tests. The
                        // C_LPR_RICOH test runs first, so a description containing both constants
                        // is classed by that first test.
                        sysDescrVal = sysDescrVal.ToUpperInvariant();

                        // 取得した情報がRICOHの場合
                        if (sysDescrVal.IndexOf(C_LPR_RICOH) >= 0)
                        {
                            try
                            {
                                sysDescrOid = C_LPR_RICOH_SNMP_OID;
                                snmpOid = snmp.Get(sysDescrOid, this.TcpTimeoutSecForCommandPhase);
                                // JobTableSize is the wrap-around point for the backward walks in
                                // SearchRicohJob and GetRicohJob. IsTypeRicoh is set only after
                                // the size has been read, so a failed read leaves the type unset
                                // and clears TrackID.
                                this.JobTableSize = snmpOid.OValueInt;
                                this.IsTypeRicoh = true;
                                this.Logger.Debug(string.Format("{0}type set to [RICOH]", debugPrefix));
                            }
                            catch (IOException)
                            {
                                this.Logger.Error(string.Format(
                                    "{0}ricoh : jobTableSize get error! (SnmpObjectNotFoundException)", 
                                    debugPrefix));
                                this.TrackID = null;
                            }
                            catch (SnmpObjectNotFoundException)
                            {
                                this.Logger.Error(string.Format(
                                    "{0}ricoh : jobTableSize get error! (SnmpObjectNotFoundException)", 
                                    debugPrefix));
                                this.TrackID = null;
                            }
                        }
                        else if (sysDescrVal.IndexOf(C_LPR_XEROX) >= 0)
                        {
                            this.Logger.Debug(string.Format("{0}type set to [XEROX]", debugPrefix));
                            // This branch keeps TrackID and marks the type. In Print, that only
                            // makes a data-phase cancel rethrow without sending LPRM.
                            this.IsTypeXerox = true;
                        }
                        else
                        {
                            this.Logger.Debug(string.Format(
                                "{0}sysDescr.0 unknown type! trackID was disabled.", debugPrefix));
                            this.TrackID = null;
                        }
                    }
                }
                catch (IOException)
                {
                    // Every probe failure, including an interrupt, clears TrackID and returns
                    // normally, so printing continues without tracking instead of aborting.
                    this.Logger.Error(string.Format("{0}sysDescr.0 can't get(IOException)! trackID was disabled.", debugPrefix));
                    this.TrackID = null;
                }
                catch (SnmpObjectNotFoundException)
                {
                    this.Logger.Error(string.Format(
                        "{0}sysDescr.0 can't get(SnmpObjectNotFoundException)! trackID was disabled.", 
                        debugPrefix));
                    this.TrackID = null;
                }
                catch (ThreadInterruptedException)
                {
                    this.Logger.Error(string.Format(
                        "{0}sysDescr.0 can't get(ThreadInterruptedException)! trackID was disabled.", 
                        debugPrefix));
                    this.TrackID = null;
                }
            }
            
            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
        }

        /// <summary>
        /// SearchRicohJob
        /// </summary>
        /// <returns>取得データ</returns>
        private string SearchRicohJob()
        {
            // Finds the job-table row whose entry contains "submit=" plus TrackID, walking
            // backwards from the newest index with wrap-around. It returns that row's index as a
            // string, or null on an SNMP failure. Print uses only whether the result is null, to
            // decide whether to poll GetRicohJob.
            string debugPrefix = string.Format(
                "Lpr[{0}] : SearchRicohJob[{1}] : ",
                this.DocInfo,
                this.TrackID);

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing Start", debugPrefix));
            // The first request reads the newest job-table index. A value of 0 or less means an
            // empty table and is retried every second with no limit, until an index appears or
            // SNMP fails.
            string itemOid = "1.3.6.1.4.1.367.3.2.1.3.2.1.2.0";
            Snmp snmp = new Snmp(this.DocInfo, this.IpAdder, this.Logger, this.Enco, 1); // version

            int newerIndex = 0;
            int i = 0;

            while (true)
            {
                try
                {
                    newerIndex = snmp.Get(itemOid, this.TcpTimeoutSecForCommandPhase).OValueInt;
                    if (newerIndex > 0)
                    {
                        break;
                    }
                    else
                    {
                        this.Logger.Debug(string.Format("{0}job table is empty! go retry.", debugPrefix));
                        try
                        {
                            Thread.Sleep(1000);
                        }
                        catch (ThreadInterruptedException e1)
                        {
                            // An interrupt during the one-second wait is only logged, and polling
                            // continues.
                            this.Logger.Warn(string.Format("{0}catch ThreadInterruptedException", debugPrefix), e1);
                        }
                    }
                }
                catch (IOException e)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Newest index can't get!(IOException)", debugPrefix), e);

                    // 処理を終了する
                    return null;
                }
                catch (SnmpObjectNotFoundException e2)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Newest index can't get!(SnmpObjectNotFoundException)", debugPrefix), e2);

                    // 処理を終了する
                    return null;
                }
            }

            i = newerIndex;

            // ソートされている前提で、IP・ポート番号が等しいものの先頭のデータが対象と思われる
            while (true)
            {
                // C_LPR_RICOH_SNMP_TRACKID_OID with the row index appended names the entry. A
                // match needs "submit=" plus TrackID at a position after the first character,
                // because IndexOf must be greater than 0.
                itemOid = C_LPR_RICOH_SNMP_TRACKID_OID + i;
                try
                {
                    if (snmp.Get(itemOid, this.TcpTimeoutSecForCommandPhase).OValueString.IndexOf(
                        string.Format("submit={0}", this.TrackID)) > 0)
                    {
                        this.Logger.Debug(string.Format("{0}MATCH TrackID!", debugPrefix));

                        // デバッグ用
                        this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                        // The text after the last dot of the OID is the row index. For example, an
                        // OID ending in .12 returns "12".
                        return itemOid.Substring(itemOid.LastIndexOf('.') + 1);
                    }
                    else
                    {
                        // The walk goes backwards and wraps from 1 to JobTableSize. With newest
                        // index 3 and a table size of 5, rows 3, 2, 1, 5 and 4 are checked; back
                        // at 3, it sleeps 3 seconds and scans again without re-reading the newest
                        // index and with no overall limit.
                        i--;
                        if (i == 0)
                        {
                            i = this.JobTableSize;
                        }

                        if (i == newerIndex)
                        {
                            this.Logger.Debug(string.Format("{0}Job table rounded! wait 3sec. and retry.", debugPrefix));
                            try
                            {
                                Thread.Sleep(3000);
                            }
                            catch (ThreadInterruptedException e1)
                            {
                                this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                                throw new ThreadInterruptedException();
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    // An SNMP read failure ends the search with null, which Print treats as "job
                    // not found" and skips status polling.
                    this.Logger.Warn(string.Format(
                        "{0}Job table can't get! (IOException)", debugPrefix), e);

                    // 処理を終了する
                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
                catch (SnmpObjectNotFoundException e2)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Job table can't get! (SnmpObjectNotFoundException)", debugPrefix), e2);

                    // 処理を終了する
                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
            }
        }

        /// <summary>
        /// GetRicohJob
        /// </summary>
        /// <returns>取得データ</returns>
        private int[] GetRicohJob()
        {
            // Reads the newest job-table index, then walks the rows as SearchRicohJob does until a
            // row contains "submit=" plus TrackID. It returns {status, printable pages} from that
            // row, or null on an SNMP failure or an interrupted read. Status indexes statusArry,
            // so 1 is C_LPR_COMPLETE and 8 is C_LPR_ABORTED, the two values Print treats as
            // finished.
            string debugPrefix = string.Format(
                "Lpr[{0}] : getRicohJob[{1}] : ",
                this.DocInfo,
                this.TrackID);

            // デバッグ用
            this.Logger.Debug(debugPrefix + "Processing Start");
            string itemOid = "1.3.6.1.4.1.367.3.2.1.3.2.1.2.0";
            Snmp snmp = new Snmp(this.DocInfo, this.IpAdder, this.Logger, this.Enco, 1); // version

            int newerIndex = 0;

            while (true)
            {
                try
                {
                    // Unlike SearchRicohJob, an IOException here is retried rather than returning
                    // null, and a one-second sleep follows every unsuccessful try. An interrupt
                    // during the sleep is raised again, while an interrupt during the read returns
                    // null.
                    newerIndex = snmp.Get(itemOid, this.TcpTimeoutSecForCommandPhase).OValueInt;
                    if (newerIndex > 0)
                    {
                        break;
                    }
                    else
                    {
                        this.Logger.Debug(string.Format("{0}job table is empty! go retry.", debugPrefix));
                    }
                }
                catch (IOException e)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Newest index can't get! (IOException) go retry.", debugPrefix), e);
                }
                catch (ThreadInterruptedException e1)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Newest index can't get! (ThreadInterruptedException)", debugPrefix), e1);

                    // 処理を終了する
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
                catch (SnmpObjectNotFoundException e2)
                {
                    this.Logger.Warn(string.Format(
                        "{0}Newest index can't get! (SnmpObjectNotFoundException)", debugPrefix), e2);

                    // 処理を終了する
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }

                try
                {
                    Thread.Sleep(1000);
                }
                catch (ThreadInterruptedException e1)
                {
                    this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                    throw new ThreadInterruptedException();
                }
            }

            if (newerIndex <= 0)
            {
                this.Logger.Debug(debugPrefix + "Job table is Empty! retryOut.");
                return null;
            }

            string[] itemOid2 = new string[3];
            SnmpOid[] snmpResult = new SnmpOid[3];

            // rtnData starts as {-1, -1} and is filled only when a matching row is found.
            int i = newerIndex;
            int pageNo = -1;
            int ncProc = -1;
            int status = -1;
            int[] rtnData = new int[2];
            rtnData[0] = -1;
            rtnData[1] = -1;
            string[] statusArry = {
                                      C_LPR_EMPTY,
                                      C_LPR_COMPLETE,
                                      C_LPR_RECEIVING,
                                      C_LPR_RECEIVINGSTOPPED,
                                      C_LPR_WAITING,
                                      C_LPR_WAITINGSTOPPED,
                                      C_LPR_PROCESSING,
                                      C_LPR_PROCESSINGSTOPPED,
                                      C_LPR_ABORTED };

            while (true)
            {
                // ソートされている前提で、値、状態、失敗ページの情報取得
                itemOid2[0] = string.Format("1.3.6.1.4.1.367.3.2.1.3.2.1.1.1.7.{0}", i);
                // Three values of row i are fetched in one request. Value [0] is searched for
                // "submit=", value [1] holds the proc= and prt= counts, and value [2] is the
                // integer status.
                itemOid2[1] = string.Format("1.3.6.1.4.1.367.3.2.1.3.2.1.1.1.6.{0}", i);
                itemOid2[2] = string.Format("1.3.6.1.4.1.367.3.2.1.3.2.1.1.1.11.{0}", i);

                try
                {
                    snmpResult = snmp.Get(itemOid2, this.TcpTimeoutSecForCommandPhase);

                    string snmpResult0 = snmpResult[0].OValueString;
                    this.Logger.Debug(string.Format("{0}oid2[0]=[{1}] val=[{2}]", debugPrefix, itemOid2[0], snmpResult0));
                    if (snmpResult0.IndexOf(string.Format("submit={0}", this.TrackID)) > 0)
                    {
                        string snmpResult1 = snmpResult[1].OValueString;
                        this.Logger.Debug(string.Format("{0}val=[{1}]", debugPrefix, snmpResult1));

                        // 印刷ページ数の取得
                        string rtnPageNoStr = snmpResult1.Substring(snmpResult1.IndexOf("proc=") + 5);
                        // The count after "proc=" is cut at the next comma. For example,
                        // "proc=3,prt=5" gives ncProc 3 and, in the step below, pageNo 5. If
                        // TryParse fails, the result is 0, because the out parameter is set to
                        // zero on failure.
                        if (rtnPageNoStr.IndexOf(',') > 0)
                        {
                            rtnPageNoStr = rtnPageNoStr.Substring(0, rtnPageNoStr.IndexOf(','));
                        }

                        int.TryParse(rtnPageNoStr, out ncProc);

                        // 印刷可能なページ数の取得
                        string pageNoStr = snmpResult1.Substring(snmpResult1.IndexOf("prt=") + 4);
                        if (pageNoStr.IndexOf(',') > 0)
                        {
                            pageNoStr = pageNoStr.Substring(0, pageNoStr.IndexOf(','));
                        }

                        int.TryParse(pageNoStr, out pageNo);
                        // The prt= value is what Print stores as PrintedPages, while ncProc is
                        // only logged.
                        rtnData[1] = pageNo;

                        // The status is returned as read; the log line uses it to pick its name
                        // from statusArry.
                        status = snmpResult[2].OValueInt;
                        this.Logger.Debug(string.Format(
                            "{0}index=[{1}] pages=[{2}/{3}] status=[{4}({5})]", 
                            debugPrefix, 
                            i, 
                            pageNo, 
                            ncProc, 
                            statusArry[status], 
                            status));

                        // 印刷出力の状態
                        rtnData[0] = status;

                        // デバッグ用
                        this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                        return rtnData;
                    }
                    else
                    {
                        // The walk and its three-second pause on wrap-around match SearchRicohJob.
                        // The newest index is read once per call, and Print's polling loop calls
                        // this method again every two seconds.
                        i--;
                        if (i == 0)
                        {
                            i = this.JobTableSize;
                        }

                        // ぐるっと一周したら
                        if (i == newerIndex)
                        {
                            this.Logger.Debug(
                                debugPrefix + "job table rounded! wait 3sec. and retry.");
                            try
                            {
                                this.Logger.Debug(string.Format(
                                    "{0}ThreadSleep={1}", 
                                    debugPrefix, 
                                    3000));
                                Thread.Sleep(3000);
                            }
                            catch (ThreadInterruptedException e1)
                            {
                                this.Logger.Warn(string.Format(
                                    "{0}Waiting Thread is Interrupted!", 
                                    debugPrefix), 
                                    e1);
                                throw new ThreadInterruptedException();
                            }
                        }
                    }
                }
                catch (IOException e)
                {
                    // Each failure ends the call with null. In Print, indexing a null result
                    // throws and ends status monitoring through its general catch.
                    this.Logger.Warn(string.Format(
                        "{0}job table can't get! (IOException)", debugPrefix), e);

                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
                catch (ThreadInterruptedException e1)
                {
                    this.Logger.Warn(string.Format(
                        "{0}job table can't get! (ThreadInterruptedException)", 
                        debugPrefix), 
                        e1);

                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
                catch (SnmpObjectNotFoundException e2)
                {
                    this.Logger.Warn(string.Format(
                        "{0}job table can't get! (SnmpObjectNotFoundException)", debugPrefix), e2);

                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
                    return null;
                }
            }
        }

        /// <summary>
        /// IsCancel
        /// </summary>
        /// <returns>true, false</returns>
        public bool IsCancel()
        {
            // IsInterruptMask overrides IsInterrupt. While the mask is set, SendToLpd, DataPhase,
            // ConnectLpr and Print see no cancel, so an LPRM connection and command can go through
            // after a cancel has already been handled.
            if (this.IsInterruptMask == true)
            {
                return false;
            }

            return this.IsInterrupt;
        }

        /// <summary>
        /// ConnectLpr
        /// </summary>
        /// <returns>ネットワークストリーム</returns>
        public NetworkStream ConnectLpr()
        {
            // Opens a TCP connection to LPD port 515 on IpAdder. It retries every
            // ConnectionRetryIntervalSec until ConnectionTimeoutSec has passed and returns the
            // stream with command-phase timeouts set. A cancel is checked before each try and
            // after each failure, and a timeout throws a new SocketException, which Print does not
            // catch.
            TcpClient lpdSocket = null;
            string debugPrefix = string.Format("Lpr[{0}] : ConnectLpr : ", this.DocInfo);

            // デバッグ用
            this.Logger.Debug(debugPrefix + "Processing Start");
            NetworkStream nws = null;
            int p = 0;

            // The deadline is computed once in ticks of 100 ns. For example, 30 seconds adds
            // 300,000,000 ticks to the current time.
            long endTime = DateTime.Now.Ticks + (this.ConnectionTimeoutSec * TimeSpan.TicksPerSecond);

            this.Logger.Debug(debugPrefix + "Connection Processing Started! ");
            
            // IsUsePortRangeフラグが立っている場合、ポート番号の範囲内で接続する。
            this.Logger.Debug(debugPrefix + "UsePortRange = " + this.IsUsePortRange);
            if (this.IsUsePortRange == true)
            {
                // Each call starts again from MinPortNo rather than from the port used last time.
                p = this.MinPortNo;
                this.Logger.Debug(debugPrefix + "TryPortMin:" + this.MinPortNo);
                this.Logger.Debug(debugPrefix + "TryPortMax:" + this.MaxPortNo);
                while (true)
                {
                    if (this.IsCancel() == true)
                    {
                        this.Logger.Info(debugPrefix + "Detect cancel.");
                        throw new ThreadInterruptedException("Connected cancel");
                    }

                    // 対象Portに対する接続が失敗した場合、対象PortをインクリメントしてLPD接続を試行する。
                    try
                    {
                        this.Logger.Debug(string.Format("{0}try PortNo=[{1}]", debugPrefix, p));
                        Socket newSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The chosen port is bound locally, then the printer's LPD port is
                        // connected.
                        newSocket.Bind(new IPEndPoint(IPAddress.Any, p));
                        newSocket.Connect(new IPEndPoint(this.IpAdder, 515));
                        // The stream is created as the socket's owner, so closing the stream also
                        // closes the socket.
                        nws = new NetworkStream(newSocket, true);

                        this.Logger.Debug(string.Format(
                            "{0}Try Connecting Printer[IPAdder={1}/PortNo={2}]", 
                            debugPrefix, 
                            this.IpAdder.ToString(), 
                            p));
                    }
                    catch (SocketException e)
                    {
                        DateTime now = DateTime.Now;
                        // The deadline is checked only after a failed try, so a try that starts
                        // before the deadline runs until the connect itself succeeds or fails.
                        if (now.Ticks > endTime)
                        {
                            this.Logger.Error(debugPrefix + "Connection Timed out!");
                            throw new SocketException();
                        }

                        this.Logger.Debug(string.Format(
                            "{0}Try port=[{1}]({2})", 
                            debugPrefix, 
                            p, 
                            e));
                        // The next attempt uses the next local port, wrapping at the top. For
                        // example, with a range of 1000 to 1002, tries go 1000, 1001, 1002 and
                        // then 1000 again.
                        p++;
                        if (p > this.MaxPortNo)
                        {
                            p = this.MinPortNo;
                        }

                        if (this.IsCancel() == true)
                        {
                            this.Logger.Info(string.Format("{0}Detect cancel.", debugPrefix));
                            throw new ThreadInterruptedException("connecting(wait)");
                        }

                        try
                        {
                            this.Logger.Debug(string.Format(
                                "{0}ConnectionRetryIntervalSec={1}", 
                                debugPrefix, 
                                1000 * this.ConnectionRetryIntervalSec));
                            Thread.Sleep(this.ConnectionRetryIntervalSec * 1000);
                        }
                        catch (ThreadInterruptedException e1)
                        {
                            this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                            throw new ThreadInterruptedException();
                        }

                        continue;
                    }

                    break;
                }

                if (nws != null)
                {
                    this.Logger.Debug(string.Format(
                        "{0}connected. [{1}:{2}]", 
                        debugPrefix,
                        this.IpAdder.ToString(), 
                        p));
                }
            }
            else
            {
                this.Logger.Debug(debugPrefix + "port range NOT use.");
                while (true)
                {
                    if (this.IsCancel() == true)
                    {
                        this.Logger.Info(string.Format("{0}Detect cancel.", debugPrefix));
                        throw new ThreadInterruptedException("Connected cancel");
                    }

                    try
                    {
                        // Without a port range, a new TcpClient is created for each try and the
                        // local port is left to the system.
                        lpdSocket = new TcpClient();
                        lpdSocket.Connect(new IPEndPoint(this.IpAdder, 515));

                        this.Logger.Debug(string.Format(
                            "{0}Try Connecting Printer[IP={1}/P={2}]", 
                            debugPrefix, 
                            this.IpAdder.ToString(),
                            515));
                        // The stream comes from the TcpClient, and closing the stream also closes
                        // the underlying socket.
                        nws = lpdSocket.GetStream();
                    }
                    catch (SocketException)
                    {
                        DateTime now = DateTime.Now;
                        // The same deadline rule applies as in the port-range loop: the time is
                        // checked only after a failed try.
                        if (now.Ticks > endTime)
                        {
                            this.Logger.Warn(debugPrefix + "Connection Time Out!");
                            throw new SocketException();
                        }

                        if (this.IsCancel() == true)
                        {
                            this.Logger.Info(string.Format("{0}Detect cancel.", debugPrefix));
                            throw new ThreadInterruptedException("connecting(wait)");
                        }

                        this.Logger.Debug(string.Format(
                            "{0}connection retry. wait[{1}](sec)", 
                            debugPrefix, 
                            this.ConnectionRetryIntervalSec));

                        try
                        {
                            this.Logger.Debug(string.Format(
                                "{0}connectionRetryIntervalSec={1}", 
                                debugPrefix, 
                                1000 * this.ConnectionRetryIntervalSec));
                            Thread.Sleep(this.ConnectionRetryIntervalSec * 1000);
                        }
                        catch (ThreadInterruptedException e1)
                        {
                            this.Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                            throw new ThreadInterruptedException();
                        }

                        continue;
                    }

                    break;
                }

                if (nws != null)
                {
                    this.Logger.Debug(string.Format(
                        "{0}connected. [{1}:515]", debugPrefix, this.IpAdder.ToString()));
                }
            }

            // コマンドフェーズのタイムアウトを設定
            nws.ReadTimeout = this.TcpTimeoutSecForCommandPhase * 1000;
            // Both timeouts are set on every new connection, so DataPhase's write and end-of-data
            // read timeouts do not carry over to a retry or to an LPRM connection.
            nws.WriteTimeout = this.TcpTimeoutSecForCommandPhase * 1000;

            // デバッグ用
            this.Logger.Debug(string.Format("{0}Processing End", debugPrefix));
            return nws;
        }

        /// <summary>
        /// 印刷
        /// </summary>
        /// <param name="job">ジョブ</param>
        public void Print(ref Job job)
        {
            // DocInfo is set first because every other method builds its log prefix from it.
            this.DocInfo = string.Format(
                "No.{0}(DocName:{1}) {2}(IP:{3})",
                job.DocNo,
                job.DocName,
                this.OutputPrinter.PrinterName.ToUpperInvariant(),
                this.OutputPrinter.IpAdder.ToString());

            string debugPrefix = string.Format("Lpr[{0}] : Print : ", this.DocInfo);

            this.Logger.Info(string.Format("{0}LPR Print Start.", debugPrefix));

            // 印刷タイプで場合分けを行う。（高速モードは組み込み機のみ）
            switch (this.OutputPrinter.PrintProtocol)
            {
                // Only the two FAST protocols turn fast mode on. Nothing in Print sets IsFastMode
                // back to false, so an instance reused after a fast job stays in fast mode.
                case PrinterConstants.PRINT_PROTOCOL_LPR_FAST:
                case PrinterConstants.PRINT_PROTOCOL_LPR_AND_LPRM_FAST:
                    this.IsFastMode = true;
                    this.Logger.Debug(string.Format("{0}Use fast mode.", debugPrefix));
                    break;
                default:
                    break;
            }

            // プリンタがRICOHの型番の場合は、RICOH独自のJOBFINISHTRACKINGの割出しを行う。
            this.CheckUseTrackID(job);

            // HostName goes into the control file and the cfA and dfA names, so it must be set
            // before CmdPhase. SerialNo and IsSentCtrlFile are cleared once per job, before the
            // retry loop.
            this.HostName = Dns.GetHostName();
            this.SerialNo = null;
            this.IsSentCtrlFile = false;

            // 変数定義
            int i = 0;
            NetworkStream nws = null;
            // The job's stream is parsed, and the first result is cast to Raw. Any other type
            // throws InvalidCastException before a connection is made.
            PrintDataParser pdp = new PrintDataParser(job.DocStream, this.Logger);

            IPrintData[] printData = pdp.DoParse();

            // RawDataLength becomes the size announced in the data-file header and the target that
            // the fast-mode loop counts up to.
            this.RawDataLength = ((Fit.Windows.Data.Raw)printData[0]).Stream.Length;

            try
            {
                // ネットワーク接続処理、コマンド処理(印刷に必要な情報を登録)、データ送信フェーズの繰り返し
                // NACK時リトライ回数繰り返す
                for (i = 0; i < this.MaxNackRetry; i++)
                {
                    // NackリトライであればNackRetryIntervalSecだけwaitする
                    if (i > 0)
                    {
                        this.Logger.Debug(string.Format(
                            "{0}go retry. sleep [{1}](sec)", debugPrefix, this.NackRetryIntervalSec));

                        // The wait between attempts is split into one-second sleeps so a cancel is
                        // seen each second. For example, a NackRetryIntervalSec of 5 gives five
                        // 1000 ms sleeps.
                        for (int lc = 0; lc < this.NackRetryIntervalSec; lc++)
                        {
                            if (this.IsCancel() == true)
                            {
                                this.Logger.Info(string.Format(
                                    "{0}Detect cancel!(NACK retry wait)", debugPrefix));
                                throw new ThreadInterruptedException("nackRetry");
                            }

                            try
                            {
                                this.Logger.Debug(string.Format("{0}ThreadSleep={1}", debugPrefix, 1000));
                                Thread.Sleep(1000);
                            }
                            catch (ThreadInterruptedException e1)
                            {
                                this.Logger.Warn(string.Format(
                                    "{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                                throw new ThreadInterruptedException();
                            }
                        }
                    }

                    // Each attempt opens a new connection. A connect timeout or cancel from
                    // ConnectLpr leaves Print directly, with only the finally block running.
                    nws = this.ConnectLpr();
                    try
                    {
                        // デバッグ用
                        this.Logger.Debug(string.Format(
                            "{0}Try CommandPhase [DocNo={1}/DocName={2}]", 
                            debugPrefix, 
                            job.DocNo, 
                            job.DocName));

                        // True means the printer has accepted the control file and is waiting for
                        // the data, so the loop ends with nws still open for DataPhase.
                        if (this.CmdPhase(nws, job) == true)
                        {
                            // デバッグ用
                            this.Logger.Debug(string.Format(
                                "{0}CommandPhase [DocNo={1}/DocName={2}]", debugPrefix, job.DocNo, job.DocName));
                            break;
                        }
                        else
                        {
                            // デバッグ用
                            this.Logger.Debug(string.Format(
                                "{0}CommandPhase Failure[DocNo={1}/DocName={2}]",
                                debugPrefix,
                                job.DocNo,
                                job.DocName));

                            // WaitAck has already closed the stream on a negative reply, and
                            // calling Close again on a NetworkStream is allowed.
                            nws.Close();

                            // デバッグ用
                            this.Logger.Debug(string.Format("{0}Stream Closed", debugPrefix));

                            continue;
                        }
                    }
                    catch (ThreadInterruptedException)
                    {
                        // コマンドフェーズで中止がはいった場合
                        this.Logger.Warn(debugPrefix + "Interrupt in command phase.");
                        // IsSentCtrlFile is set once the control file has been acknowledged, so the
                        // printer holds a job that LPRM can remove.
                        if (this.IsUseLprm == true && this.IsSentCtrlFile == true)
                        {
                            // LPRm使用可能
                            this.Logger.Debug(string.Format("{0}Use LPRM.", debugPrefix));

                            // 中断発生時は、リンクを切る
                            nws.Close();

                            // デバッグ用
                            this.Logger.Debug(string.Format("{0}NetworkStream Closed.", debugPrefix));
                            // The mask keeps the same cancel from aborting the LPRM connection.
                            this.IsInterruptMask = true;
                            // The LPRM command goes over a new connection because the job's own
                            // stream has just been closed.
                            nws = this.ConnectLpr();

                            // デバッグ用
                            this.Logger.Debug(string.Format("{0}Trying ConnectPrinter", debugPrefix));
                            this.Lprm(nws, job);
                            nws.Close();
                            nws.Dispose();
                        }

                        // After any LPRM, the cancel is raised again, so Print ends with
                        // ThreadInterruptedException, and the finally block closes nws.
                        throw new ThreadInterruptedException();
                    }
                }

                // CmdPhase returns false on a NACK, so the loop ends here after MaxNackRetry NACKs.
                if (i >= this.MaxNackRetry)
                {
                    // デバッグ用
                    this.Logger.Debug(string.Format("{0}NACK retryout!", debugPrefix));
                    throw new IOException(string.Format("Lpr[{0}] NACK retryout", this.DocInfo));
                }

                // データ送信フェーズ
                try
                {
                    // A false result, meaning the end-of-data reply was negative, is only logged.
                    // The job is not retried and Print carries on.
                    if (this.DataPhase(nws, job, ((Fit.Windows.Data.Raw)printData[0]).Stream) == true)
                    {
                        // デバッグ用
                        this.Logger.Debug(string.Format("{0}Normal Exit", debugPrefix));
                    }
                    else
                    {
                        // nackによるリターン
                        this.Logger.Debug(string.Format("{0}Abnormality Exit", debugPrefix));
                    }
                }
                catch (ThreadInterruptedException)
                {
                    // 中断発生時は、リンクを切る
                    if (nws != null)
                    {
                        // The job's connection is closed before any LPRM, so the removal is always
                        // sent on a new connection.
                        nws.Close();
                        nws.Dispose();
                        this.Logger.Warn(string.Format("{0}NetworkStream Closed.", debugPrefix));
                    }

                    // RICOHの割込み処理を実施する
                    if (this.IsTypeRicoh == true)
                    {
                        // On this path IsInterrupt is cleared and the mask is set, so the cancel
                        // is consumed. LPRM is sent whether or not IsUseLprm is set, and an
                        // IOException from it is ignored; Print then goes on to status monitoring
                        // with IsInterruptProc true.
                        this.IsInterruptProc = true;
                        this.IsInterruptMask = true;
                        this.IsInterrupt = false;

                        this.Logger.Debug(string.Format("{0}ricoh : Use LPRM", debugPrefix));
                        try
                        {
                            // LPRm使用可能
                            nws = this.ConnectLpr();
                            this.Lprm(nws, job);

                            // 中断発生時は、リンクを切る
                            nws.Close();
                            nws.Close();

                            // デバッグ用
                            this.Logger.Debug(string.Format("{0}NetworkStream Closed.", debugPrefix));
                        }
                        catch (IOException)
                        {
                            // (オフライン状態になっているため、接続リトライで一定時間を浪費する)
                        }
                    }
                    else if (this.IsTypeXerox == true)
                    {
                        // This path rethrows at once, without LPRM, even when IsUseLprm is set.
                        throw new ThreadInterruptedException();
                    }
                    else
                    {
                        // LPRm使用可能
                        if (this.IsUseLprm == true)
                        {
                            this.Logger.Debug(string.Format("{0}Use LPRM.", debugPrefix));
                            // The mask keeps the pending cancel from stopping ConnectLpr and the
                            // LPRM write.
                            this.IsInterruptMask = true;
                            nws = this.ConnectLpr();
                            this.Lprm(nws, job);

                            // 中断発生時は、リンクを切る
                            nws.Close();
                            nws.Dispose();
                            this.Logger.Debug(string.Format("{0}Networkstream closed.", debugPrefix));
                        }
                        else
                        {
                            this.Logger.Debug(string.Format("{0}Lprm NOT use.", debugPrefix));
                        }

                        // The RICOH path alone keeps the cancel to itself.
                        throw new ThreadInterruptedException();
                    }
                }

                // RICOHの印刷ページ数の割出し
                // TrackID有（つまりRICOH機器）の場合のみ、取得処理を行う。
                if (this.IsTypeRicoh == true)
                {
                    // Both values stay -1 if SearchRicohJob returns null, so no status polling
                    // happens and the aborted check below does not fire.
                    int status = -1;
                    int pageno = -1;

                    if (this.SearchRicohJob() != null)
                    {
                        int c = 0;

                        // The mask is cleared so a new cancel becomes visible during monitoring.
                        // After a data-phase cancel, however, IsInterruptProc is already true and
                        // its branch is tested first.
                        this.IsInterruptMask = false;
                        while (true)
                        {
                            int[] jobInfo;

                            try
                            {
                                // A null result from GetRicohJob makes the indexing below throw,
                                // and this catch ends monitoring.
                                jobInfo = this.GetRicohJob();
                                status = jobInfo[0];
                                pageno = jobInfo[1];
                                job.PrintedPages = pageno;
                            }
                            catch (Exception)
                            {
                                this.Logger.Warn(string.Format("{0}Job status / pages get error!", debugPrefix));
                                break;
                            }

                            // 正常に
                            if (status == 1)
                            {
                                job.PrintedPages = pageno;

                                // 印刷終了
                                break;
                            }
                            else if (status == 8)
                            {
                                job.PrintedPages = pageno;

                                // エラーによる印刷終了
                                break;
                            }
                            else if (this.IsInterruptProc == true)
                            {
                                // After a cancel has been handled, c counts polls whose status is
                                // neither 1 nor 8. On the tenth such poll monitoring stops, after
                                // nine two-second sleeps, or about 18 seconds plus SNMP time.
                                c++;
                                if (c == 10)
                                {
                                    // 10回状況変化しないプリンタはあきらめる
                                    this.Logger.Debug(string.Format(
                                        "{0}Printer status never change! quit.", debugPrefix));
                                    break;
                                }
                            }
                            else if (this.IsCancel() == true)
                            {
                                this.Logger.Info(string.Format(
                                    "{0}Detect cancel!(watch job status)", debugPrefix));
                                // A cancel during monitoring is consumed and LPRM is sent,
                                // ignoring an IOException. c is reset and the mask is set, and
                                // skipping the sleep makes the next poll immediate; later polls
                                // then go to the IsInterruptProc branch.
                                this.IsInterrupt = false;
                                this.IsInterruptProc = true;

                                // LPRm使用可能
                                this.Logger.Debug(string.Format("{0}ricoh : use LPRM", debugPrefix));
                                try
                                {
                                    nws = this.ConnectLpr();
                                    this.Lprm(nws, job);

                                    // 中断発生時は、リンクを切る
                                    nws.Close();
                                    nws.Dispose();
                                    this.Logger.Debug(string.Format("{0}NetworkStream closed.", debugPrefix));
                                }
                                catch (IOException)
                                {
                                    // (オフライン状態になっているため、接続リトライで一定時間を浪費する)
                                }

                                c = 0;
                                this.IsInterruptMask = true;
                                continue; // 状態変化を10回繰り返す
                            }

                            try
                            {
                                this.Logger.Debug(string.Format("{0}ThreadSleep={1}", debugPrefix, 2000));
                                // Status is polled every two seconds until status 1 or 8, a read
                                // failure, or the ten-poll limit after a cancel.
                                Thread.Sleep(2000);
                            }
                            catch (ThreadInterruptedException e1)
                            {
                                this.Logger.Warn(string.Format(
                                    "{0}Waiting Thread is Interrupted!", debugPrefix), e1);
                                throw new ThreadInterruptedException();
                            }
                        }
                    }

                    // RICOHの場合のみ
                    if (status == 8)
                    {
                        // Only status 8, which is C_LPR_ABORTED, raises an error. Status 1, giving
                        // up after ten polls, or a failed lookup all end Print normally.
                        this.Logger.Debug(string.Format("{0}Job aborted.", debugPrefix));
                        throw new IOException(string.Format("Lpr[{0}] JobStatus=aborted", this.DocInfo));
                    }
                }
            }
            finally
            {
                // Whatever stream is current is closed here, including ones already closed on
                // other paths, since repeated Close on a NetworkStream is allowed.
                if (nws != null)
                {
                    nws.Close();
                    nws.Dispose();
                    this.Logger.Debug(string.Format("{0}NetworkStream closed.", debugPrefix));
                }
            }

            this.Logger.Info(string.Format("{0}LPR Print End.", debugPrefix));
        }

        /// <summary>
        /// ReadInput
        /// </summary>
        /// <param name="sourceStream">ストリーム</param>
        /// <param name="target">データ</param>
        /// <param name="start">開始位置</param>
        /// <param name="count">サイズ</param>
        /// <returns>返却値</returns>
        private static int ReadInput(Stream sourceStream, sbyte[] target, int start, int count)
        {
            // Returns 0 bytes if not enough space in target
            if (target.Length == 0)
            {
                // A zero-length target returns 0 without touching the stream, which ends
                // DataPhase's normal-mode loop.
                return 0;
            }

            // The temporary buffer matches the target's length. Bytes are read into positions
            // start to start+count and copied back to the same positions, so start and count must
            // fit within target.
            byte[] receiver = new byte[target.Length];
            int bytesRead = sourceStream.Read(receiver, start, count);

            // Returns -1 if EOF
            if (bytesRead == 0)
            {
                // A read of 0 bytes, which happens at end of stream or when count is 0, is
                // reported as -1, and callers treat it as "no more data".
                return -1;
            }

            for (int i = start; i < start + bytesRead; i++)
            {
                // Each cast keeps the bit pattern. For example, byte 200 becomes sbyte -56, and
                // ToByteArray turns it back into 200.
                target[i] = (sbyte)receiver[i];
            }

            return bytesRead;
        }

        /// <summary>
        /// SByte->Byte
        /// </summary>
        /// <param name="sbyteArray">変更対象</param>
        /// <returns>返却値</returns>
        private static byte[] ToByteArray(sbyte[] sbyteArray)
        {
            // A null input returns null. Otherwise each sbyte is cast back to the byte with the
            // same bits, so -56 becomes 200.
            byte[] byteArray = null;
            if (sbyteArray != null)
            {
                byteArray = new byte[sbyteArray.Length];
                for (int index = 0; index < sbyteArray.Length; index++)
                {
                    byteArray[index] = (byte)sbyteArray[index];
                }
            }

            return byteArray;
        }

        /// <summary>
        /// Byte->SByte
        /// </summary>
        /// <param name="byteArray">変更対象</param>
        /// <returns>返却値</returns>
        private static sbyte[] ToSByteArray(byte[] byteArray)
        {
            // A null input returns null. Otherwise each byte becomes the sbyte with the same bits,
            // so values above 127 come out negative, for example 255 becomes -1.
            sbyte[] sbyteArray = null;
            if (byteArray != null)
            {
                sbyteArray = new sbyte[byteArray.Length];
                for (int index = 0; index < byteArray.Length; index++)
                {
                    sbyteArray[index] = (sbyte)byteArray[index];
                }
            }

            return sbyteArray;
        }
    }
}
