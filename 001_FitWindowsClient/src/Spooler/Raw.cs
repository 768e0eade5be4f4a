/*
 * Sends a print job that has already been received to a network printer as raw bytes over TCP.
 * Print parses the job's document stream and takes the stream of the first parsed item. It opens a
 * connection through connectRaw, marks the job as fully received, and hands the stream to
 * DataPhase. DataPhase copies the stream to the socket in chunks of PrintBuffSizeKB kilobytes,
 * using ReadInput and SendToLpd. connectRaw keeps retrying until ConnectionTimeoutSec passes, and
 * can bind each attempt to a local port from MinPortNo to MaxPortNo. Cancelling is cooperative:
 * IsInterrupt is public and writable, and the connect and data loops poll IsCancel and throw
 * ThreadInterruptedException.
 */
using System;
using System.Net;
using System.Net.Sockets;

using Fit.Windows.Client.Logging;
using Fit.Windows.Data;
using System.Threading;
using System.IO;
using System.Text;


namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// Holds one printer's connection settings, copied from a Printer in the constructor, plus the
    /// per-job values DocInfo and RawDataLength. Print overwrites these two on every call, so
    /// overlapping Print calls on one instance would share them.
    /// </summary>
    internal class Raw : SpoolerConstants
    {
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Log prefix that Print builds from the job number, document name, printer name and IP. It
        /// stays null until Print runs, so connectRaw called on its own logs an empty tag.
        /// </summary>
        private string DocInfo { get; set; }
        /// <summary>
        /// Total connect budget in seconds. connectRaw turns it into a deadline measured in ticks.
        /// </summary>
        protected int ConnectionTimeoutSec { get; set; }
        /// <summary>
        /// Pause between connect attempts in seconds, multiplied by 1000 for Thread.Sleep.
        /// </summary>
        protected int ConnectionRetryIntervalSec { get; set; }
        protected int ReceiveTimeoutSecForDataEnd { get; set; }
        /// <summary>
        /// Remote printer port. The constructor fixes it at 9100 and every connect attempt uses it,
        /// whatever local port is bound.
        /// </summary>
        protected int port { get; set; }
        /// <summary>
        /// When true, connectRaw binds each attempt to a local port that cycles from MinPortNo up
        /// to MaxPortNo and then wraps back.
        /// </summary>
        private bool IsUsePortRange { get; set; }
        private int MinPortNo { get; set; }
        private int MaxPortNo { get; set; }
        /// <summary>
        /// Only ever assigned false in this class, so IsCancel in practice returns IsInterrupt.
        /// </summary>
        private bool IsInterruptMask { get; set; }
        /// <summary>
        /// Public cancel flag. Once it is true, the connect and data loops throw
        /// ThreadInterruptedException at their next IsCancel check.
        /// </summary>
        public bool IsInterrupt { get; set; }
        private IPAddress IpAdder { get; set; }
        private int JobTableSize { get; set; }
        private bool IsInterruptProc { get; set; }
        private Encoding Enco { get; set; }
        /// <summary>
        /// Buffer size in kilobytes. The data loops allocate PrintBuffSizeKB * 1024 bytes, so 64
        /// gives 65536-byte chunks.
        /// </summary>
        private int PrintBuffSizeKB { get; set; }
        private Printer OutputPrinter { get; set; }
        /// <summary>
        /// Length of the parsed raw stream, set in Print. It is copied into job.ReceivedLength and
        /// shown as the total in progress log lines.
        /// </summary>
        private Int64 RawDataLength { get; set; }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printer">Printer</param>
        /// <param name="buffSize">int</param>
        /// <param name="logger"> ILogger</param>
        /// <param name="enco">Encoding</param>
        public Raw(Printer printer, int buffSize, ILogger logger, Encoding enco)
        {
            string m = "Raw : constructer : ";
            // ロガー
            Logger = logger;

            IpAdder = printer.IpAdder;
            port = 9100;
            JobTableSize = 0;
            IsInterruptProc = false;
            IsInterruptMask = false;
            IsInterrupt = false;
            Enco = enco;
            Logger.Debug(string.Format("{0} address=[{1}] port=[{2}]", m, IpAdder.ToString(), port));

            // The int settings are copied here once, so later changes to the Printer reach only
            // the values read through OutputPrinter, which are the printer name and IP that Print
            // uses in DocInfo.
            ConnectionTimeoutSec = printer.ConnectionTimeoutSec;
            ConnectionRetryIntervalSec = printer.ConnectionRetryIntervalSec;
            ReceiveTimeoutSecForDataEnd = printer.ReceiveTimeoutSecForDataEnd;

            PrintBuffSizeKB = buffSize;
            IsUsePortRange = printer.IsUsePortRange;
            MinPortNo = printer.MinPortNo;
            MaxPortNo = printer.MaxPortNo;
            OutputPrinter = printer;

            Logger.Debug(string.Format("{0}ConnectionTimeoutSec={1}", m, ConnectionTimeoutSec));
            Logger.Debug(string.Format("{0}ConnectionRetryIntervalSec={1}", m, ConnectionRetryIntervalSec));
            Logger.Debug(string.Format("{0}ReceiveTimeoutSecForDataEnd={1}", m, ReceiveTimeoutSecForDataEnd));
            Logger.Debug(string.Format("{0}buffSize={1}", m, PrintBuffSizeKB));
            Logger.Debug(string.Format("{0}IsUsePortRange={1}", m, IsUsePortRange));
            Logger.Debug(string.Format("{0}MinPortNo={1}", m, MinPortNo));
            Logger.Debug(string.Format("{0}MaxPortNo={1}", m, MaxPortNo));
        }

        /// <summary>
        /// データ送信する
        /// </summary>
        /// <param name="data"> sbyte[]</param>
        /// <param name="len">int</param>
        /// <returns> bool</returns>
        private bool SendToLpd(NetworkStream nws, sbyte[] data, int len)
        {
            // ToByteArray converts the whole buffer, but only the first len bytes are written.
            // Flush pushes them out before the next chunk is read. The method always returns true;
            // write failures surface as exceptions from NetworkStream.
            string m = string.Format("Raw[{0}] : sendToPrinter : ", DocInfo);
            Logger.Debug(string.Format("{0}sending...", m));

            // 送信
            nws.Write(ToByteArray(data), 0, len);
            // 送信データの確実な送出
            nws.Flush();
            return true;
        }

        /// <summary>
        /// データ転送処理(旧コード)
        /// </summary>
        /// <param name="nws">NetworkStream</param>
        /// <param name="job">Job</param>
        /// <param name="bis">InputStream</param>
        private void DataPhase_old(NetworkStream nws, Job job, Stream bis)
        {
            // Earlier form of the copy loop. It waits 100 ms whenever the received length has not
            // moved since the last read and is nonzero. It returns once nothing is left between
            // Position and Length, and allocates a fresh buffer after each send. Unlike DataPhase,
            // it turns an interrupt during its sleeps into a new ThreadInterruptedException.
            string m = string.Format("Raw[{0}] : DataPhase :", DocInfo);
            int readBytes = 0;
            int avail = 0;
            Int64 totalSend = 0;
            Int64 totalPos = 0;
            sbyte[] buff = new sbyte[PrintBuffSizeKB * 1024];

            totalPos = 0;

            Logger.Debug(string.Format("{0}Processing start", m));

            Int64 totalWaitBefore = 0;
            Int64 totalWaitNow = 0;

            try
            {
                while (true)
                {
                    try
                    {
                        //キャンセルチェック
                        if (IsCancel())
                        {
                            Logger.Info(string.Format("{0}Detect cancel.", m));
                            throw new ThreadInterruptedException("dataPhase");
                        }
                        if (job.EndOfStream)
                        {
                            avail = buff.Length;    // 最後のデータ。バッファサイズで読み込むことでEOFを発生させる
                        }
                        else
                        {
                            totalWaitNow = job.ReceivedLength;
                        }

                        if (totalWaitBefore == totalWaitNow && totalWaitNow != totalPos)
                        {
                            Logger.Debug(string.Format("{0}no data. wait", m));
                            try
                            {
                                Logger.Debug(string.Format("{0}ThreadSleep{1}", m, 100));
                                Thread.Sleep(100);
                            }
                            catch (ThreadInterruptedException ex)
                            {
                                Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", m), ex);
                                throw new ThreadInterruptedException();
                            }
                            continue;
                        }

                        if ((avail = System.Convert.ToInt32(bis.Length - bis.Position)) <= 0) //get available size.
                            return;

                        if (avail > buff.Length)
                            avail = buff.Length;
                        readBytes = 0;
                        readBytes = ReadInput(bis, buff, 0, avail);
                        Logger.Debug(string.Format("{0}ReadBytes=[{1}]", m, readBytes));
                        totalWaitBefore = totalWaitNow;
                    }
                    catch (EndOfStreamException)
                    {
                        try
                        {
                            Logger.Debug(string.Format("{0}ThreadSleep{1}", m, 100));
                            Thread.Sleep(100);
                        }
                        catch (ThreadInterruptedException ex)
                        {
                            Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", m), ex);
                            throw new ThreadInterruptedException();
                        }
                        continue;
                    }

                    if (readBytes > 0)
                    {
                        Logger.Debug(string.Format("{0}PrintDataSend", m));
                        SendToLpd(nws, buff, readBytes);
                        totalSend += readBytes;
                        buff = new sbyte[PrintBuffSizeKB * 1024];
                        Logger.Debug(string.Format("{0}[{1}/{2}] bytes Written.", m, totalSend, RawDataLength));
                    }
                    else
                    {
                        Logger.Debug(string.Format("{0}underflow.(0 byte)", m));
                        try
                        {
                            Logger.Debug(string.Format("{0}ThreadSleep{1}", m, 100));
                            Thread.Sleep(100);
                        }
                        catch (ThreadInterruptedException ex)
                        {
                            Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", m), ex);
                            throw new ThreadInterruptedException();
                        }
                    }
                }
            }
            finally
            {
                if (bis != null)
                {
                    bis.Close();
                    bis.Dispose();

                    Logger.Debug(string.Format("{0}Stream Closed.", m));
                }
            }
        }

        /// <summary>
        /// データ転送処理
        /// </summary>
        /// <param name="nws">NetworkStream</param>
        /// <param name="job">Job</param>
        /// <param name="bis">InputStream</param>
        private void DataPhase(NetworkStream nws, Job job, Stream bis)
        {
            // Copies bis to nws chunk by chunk. Once job.EndOfStream is set, each pass asks for a
            // full buffer and lets ReadInput signal the end. Before that, it waits 100 ms while
            // job.ReceivedLength is unchanged and reads at most the bytes between Position and
            // Length. Interrupts during the 100 ms waits are swallowed, so only IsCancel stops the
            // loop early, and bis is closed in finally on every exit path.
            string m = string.Format("Raw[{0}] : DataPhase :", DocInfo);
            int readBytes = 0;
            int avail = 0;
            Int64 totalSend = 0;
            // One buffer is reused for every chunk. SendToLpd writes only readBytes of it, so
            // leftover bytes from an earlier, longer chunk are never sent.
            sbyte[] buff = new sbyte[PrintBuffSizeKB * 1024];

            Logger.Debug(string.Format("{0}Processing start", m));

            Int64 totalWaitBefore = 0;
            Int64 totalWaitNow = 0;
            // Captured on each pass so that the EndOfStreamException handler and the exit check
            // below see the same value the read was based on.
            bool isEndOfStream = false;

            try
            {
                while (true)
                {
                    try
                    {
                        if (IsCancel())
                        {
                            Logger.Debug(string.Format("{0}Detect cancel.", m));
                            throw new ThreadInterruptedException("dataPhase");
                        }

                        isEndOfStream = job.EndOfStream;
                        if (isEndOfStream)
                        {
                            avail = buff.Length;    // 最後のデータ。バッファサイズで読み込むことでEOFを発生させる
                        }
                        else
                        {
                            // Before the end of the stream, progress is measured by
                            // job.ReceivedLength. A value unchanged since the last successful read
                            // means no new data has arrived.
                            totalWaitNow = job.ReceivedLength;
                            if (totalWaitBefore == totalWaitNow)
                            {
                                Logger.Debug(string.Format("{0}no data. wait", m));
                                try
                                {
                                    Thread.Sleep(100);
                                }
                                catch (ThreadInterruptedException)
                                {

                                }
                                continue;
                            }

                            // Available bytes are Length minus Position, then capped at the buffer
                            // size. For example, Length 150000 and Position 131072 give 18928,
                            // which fits in a 65536-byte buffer.
                            if ((avail = System.Convert.ToInt32(bis.Length - bis.Position)) <= 0) //get available size.
                            {
                                Logger.Debug(string.Format("{0}avail=[{1}]", m, avail));

                                try
                                {
                                    Thread.Sleep(100);
                                }
                                catch (ThreadInterruptedException)
                                {

                                }
                                continue;
                            }

                            if (avail > buff.Length)
                                avail = buff.Length;
                        }
                        // readBytes is reset first so that, if ReadInput throws, the checks after
                        // the catch see 0 and take the underflow wait instead of resending the
                        // previous chunk.
                        readBytes = 0;
                        readBytes = ReadInput(bis, buff, 0, avail);
                        Logger.Debug(string.Format("{0}readBytes=[ {1} ]", m, readBytes));
                        // Recording the length seen at this read makes the next pass wait until
                        // job.ReceivedLength changes again.
                        totalWaitBefore = totalWaitNow;
                    }
                    catch (EndOfStreamException)
                    {
                        // At the end of the stream an EndOfStreamException ends the loop.
                        // Otherwise it is treated like a short read, and the loop retries after a
                        // 100 ms pause.
                        if (isEndOfStream)
                        {
                            Logger.Debug(string.Format("{0}EOF(Stream End)", m));
                            break;
                        }
                        else
                        {
                            Logger.Debug(string.Format("{0}underflow.(EOF)", m));
                            try
                            {
                                Thread.Sleep(100);
                            }
                            catch (ThreadInterruptedException)
                            {

                            }
                        }
                    }

                    // ReadInput returns -1 when Stream.Read gives 0, and with isEndOfStream true
                    // that is the normal finish. With 64 KB buffers and a 150000-byte stream,
                    // chunks of 65536, 65536 and 18928 bytes are sent, then the fourth read
                    // returns -1 and the loop breaks.
                    if (readBytes == -1 & isEndOfStream)
                    {
                        Logger.Debug(string.Format("{0}EOF(Stream End)", m));
                        break;
                    }

                    // Each positive read is sent at once. A 0 (after an exception) or a -1 before
                    // the end of the stream leads to a 100 ms wait and another pass.
                    if (readBytes > 0)
                    {
                        SendToLpd(nws, buff, readBytes);
                        totalSend += readBytes;
                        Logger.Debug(string.Format("{0}[{1}/{2} ] bytes written.", m, totalSend, RawDataLength));
                    }
                    else
                    {
                        //突然きたqueryなどでは時々0byteでreadするようです
                        Logger.Debug(string.Format("{0}underflow.(0 byte).", m));
                        try
                        {
                            Thread.Sleep(100);
                        }
                        catch (ThreadInterruptedException)
                        {

                        }
                    }
                }
                //ここまでwhile-end
            }
            finally
            {
                // bis is closed on every exit, including cancel and send failures, so the parsed
                // stream cannot be read again afterwards.
                if (bis != null)
                {
                    bis.Close();
                    bis = null;
                    Logger.Debug(string.Format("{0}bis closed.", m));
                }
            }
            Logger.Debug(string.Format("{0}data end.", m));
        }

        /// <summary>
        /// raw印刷を終了すべきであるか調べる
        /// </summary>
        /// <returns></returns>
        public bool IsCancel()
        {
            // The mask takes priority: while IsInterruptMask is true, a pending IsInterrupt is
            // ignored.
            if (IsInterruptMask) return false;
            else return IsInterrupt;

        }

        /// <summary>
        /// printer接続する（raw)
        /// </summary>
        /// <returns></returns>
        public NetworkStream connectRaw()
        {
            // Returns a connected NetworkStream or throws. It throws SocketException when an
            // attempt fails after the deadline, and ThreadInterruptedException on cancel or when a
            // retry sleep is interrupted. Cancel is checked before each attempt and again before
            // each retry sleep.
            string m = string.Format("Raw[{0}] : ConnectLpr : ", DocInfo);
            TcpClient stcp;
            // ソケットの Open先port#
            NetworkStream nws;

            Int64 timeoutTime;
            Logger.Debug(string.Format("{0}Processing Start", m));

            // 印刷処理
            // ソケットの生成
            stcp = new TcpClient();
            int portNo = 0;

            // Deadline in ticks, where one tick is 100 ns, so ConnectionTimeoutSec 30 adds
            // 300,000,000 ticks. The deadline is only checked after a failed attempt, so the total
            // wait can exceed the budget by one retry interval plus one attempt.
            timeoutTime = DateTime.Now.Ticks + (Int64)ConnectionTimeoutSec * TimeSpan.TicksPerSecond;
            Logger.Debug(string.Format("{0}Connection Processing Started! ", m));
            Logger.Debug(string.Format("{0}UsePortRange = {1}", m, IsUsePortRange));

            if (IsUsePortRange == true)
            {
                // Every call starts at MinPortNo. After a failed Bind or Connect the local port
                // advances and wraps from MaxPortNo back to MinPortNo, so a range of 1000 to 1002
                // tries 1000, 1001, 1002, 1000 and so on.
                portNo = MinPortNo;
                Logger.Debug(string.Format("{0}TryPortMin:{1}", m, MinPortNo));
                Logger.Debug(string.Format("{0}TryPortMax:{1}", m, MaxPortNo));

                //確立までのループ
                while (true)
                {
                    // キャンセルチェック
                    if (IsCancel())
                    {
                        Logger.Info(string.Format("{0}Detect cancel.", m));
                        throw new ThreadInterruptedException("Connected cancel");
                    }
                    try
                    {
                        Logger.Debug(string.Format("{0}try PortNo=[{1}]", m, portNo));
                        var s = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // The chosen port is bound locally, then the printer's port is connected.
                        // A failed Bind or Connect tries the next port.
                        s.Bind(new IPEndPoint(IPAddress.Any, portNo));
                        s.Connect(new IPEndPoint(IpAdder, port));

                        // Passing ownsSocket true makes closing the stream also close the socket,
                        // which the finally block in Print relies on.
                        nws = new NetworkStream(s, true);
                        Logger.Debug(string.Format("{0}Try Connecting Printer[IPAdder={1}/PortNo={2}]", m, IpAdder.ToString(), portNo));
                        break;
                    }
                    catch (SocketException e)
                    {
                        // On a failure before the deadline, the port advances and the loop falls
                        // through to the cancel check and the retry sleep.
                        if (System.DateTime.Now.Ticks > timeoutTime)
                        {
                            Logger.Error(string.Format("{0}Connection Timed out!", m));
                            throw new SocketException();
                        }
                        // ポートを進めてリトライ
                        Logger.Debug(string.Format("{0}Try port=[{1}]({2})", m, portNo, e));
                        portNo++;
                        if (portNo > MaxPortNo)
                        {
                            portNo = MinPortNo;
                        }
                    }
                    // キャンセルチェック
                    if (IsCancel())
                    {
                        Logger.Info(string.Format("{0}Detect cancel.", m));
                        throw new ThreadInterruptedException("connecting(wait)");
                    }
                    try
                    {
                        Logger.Debug(string.Format("{0}ConnectionRetryIntervalSec={1}", m, ConnectionRetryIntervalSec * 1000));
                        // The sleep runs only after a failed attempt, because a successful attempt
                        // breaks out of the loop before reaching it.
                        Thread.Sleep(ConnectionRetryIntervalSec * 1000);
                    }
                    catch (ThreadInterruptedException ex)
                    {
                        Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", m), ex);
                        throw new ThreadInterruptedException();
                    }
                }
                if (nws != null)
                {
                    Logger.Debug(string.Format("{0}connected. [{1}:{2}]", m, IpAdder.ToString(), portNo));
                }
            }
            else
            {
                Logger.Debug(string.Format("{0}port range NOT use.", m));
                // 確立までのループ
                while (true)
                {
                    // キャンセルチェック
                    if (IsCancel())
                    {
                        Logger.Info(string.Format("{0}Detect cancel.", m));
                        throw new ThreadInterruptedException("Connected cancel");
                    }
                    try
                    {
                        // A fresh TcpClient is used for each attempt, and no specific local port
                        // is bound.
                        stcp = new TcpClient();
                        // TcpClient.Connect reports failures as SocketException, which leads to the
                        // retry and timeout path below.
                        stcp.Connect(new IPEndPoint(IpAdder, port));

                        Logger.Debug(string.Format("{0}Try Connecting Printer[IP={1}/P={2}]", m, IpAdder.ToString(), port));
                        nws = stcp.GetStream();
                        break;
                    }
                    catch (SocketException)
                    {
                        // Without a port range, failures are retried against the same remote
                        // address and port until the deadline passes.
                        if (System.DateTime.Now.Ticks > timeoutTime)
                        {
                            Logger.Warn(string.Format("{0}Connection Time Out!", m));
                            throw new SocketException();
                        }
                    }

                    // キャンセルチェック
                    if (IsCancel())
                    {
                        Logger.Info(string.Format("{0}Detect cancel.", m));
                        throw new ThreadInterruptedException("connecting(wait)");
                    }
                    Logger.Debug(string.Format("{0}connection retry. wait[{1}](sec)", m, ConnectionRetryIntervalSec));
                    try
                    {
                        Logger.Debug(string.Format("{0}connectionRetryIntervalSec={1}", m, ConnectionRetryIntervalSec * 1000));
                        Thread.Sleep(ConnectionRetryIntervalSec * 1000);
                    }
                    catch (ThreadInterruptedException ex)
                    {
                        Logger.Warn(string.Format("{0}Waiting Thread is Interrupted!", m), ex);
                        throw new ThreadInterruptedException();
                    }
                }
                if (nws != null)
                {
                    Logger.Debug(string.Format("{0}connected. [{1}:515]", m, IpAdder.ToString()));
                }
            }
            Logger.Debug(string.Format("{0}Processing End", m));
            // nws is always assigned here, because each loop exits only through a break after
            // setting it or by throwing.
            return nws;

        }

        /// <summary>
        /// 印刷処理。
        /// </summary>
        /// <param name="job"> Job</param>
        public void Print(ref Job job)
        {
            //ドキュメント情報の設定
            DocInfo = string.Format("No.{0}(DocName:{1}) {2}(IP:{3})"
                                          , job.DocNo, job.DocName, OutputPrinter.PrinterName.ToUpperInvariant(), OutputPrinter.IpAdder.ToString());
            // DocInfo is set first so that every later log line, including those from connectRaw
            // and DataPhase, carries the job number, document name, upper-cased printer name and
            // IP.
            string m = string.Format("Raw[{0}] : Print : ", DocInfo);
            NetworkStream nws = null;
            // データストリームのパース
            Fit.Windows.Data.PrintDataParser parser = new Fit.Windows.Data.PrintDataParser(job.DocStream, Logger);
            // Only the first parsed item is used, cast to Fit.Windows.Data.Raw. An empty result
            // throws IndexOutOfRangeException and a different type throws InvalidCastException,
            // both before any connection is opened.
            IPrintData[] printData = parser.DoParse();
            RawDataLength = ((Fit.Windows.Data.Raw)printData[0]).Stream.Length;


            try
            {
                // プリンター接続
                nws = connectRaw();
                // ジョブのデータは全て受け取り済み
                job.ReceivedLength = RawDataLength;
                // With EndOfStream true, DataPhase skips its wait-for-data branch and reads full
                // buffers until ReadInput returns -1.
                job.EndOfStream = true;
                // データ送信処理
                DataPhase(nws, job, ((Fit.Windows.Data.Raw)printData[0]).Stream);
                Logger.Debug(string.Format("{0}Normal Exit", m));
            }
            catch (Exception e)
            {
                // The exception is rethrown with throw, so callers see the original. The finally
                // block still closes the connection first.
                Logger.Debug(string.Format("{0}Abnormality Exit", m), e);
                throw;
            }
            finally
            {
                // nws is still null when connectRaw threw, and in that case there is nothing to
                // close.
                if (nws != null)
                {
                    // リソースの開放
                    nws.Close();
                    nws.Dispose();
                    Logger.Debug(string.Format("{0}socket closed.", m));
                }
            }
        }

        // プロトコル処理ルーチン群

        /// <summary>
        /// Readを実行し、読み込めなかった時はEOF相当の-1を返す
        /// </summary>
        /// <param name="sourceStream"></param>
        /// <param name="target"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        static int ReadInput(Stream sourceStream, sbyte[] target, int start, int count)
        {
            // Reads into a temporary byte array as long as target, then copies back only the bytes
            // actually read, at the same offsets. An empty target returns 0 without reading, which
            // DataPhase treats as an underflow wait.
            if (target.Length == 0)
            {
                return 0;
            }

            byte[] byteTarget = new byte[target.Length];
            int result = sourceStream.Read(byteTarget, start, count);// タイムアウト時(EOF NW切断時は０を返してくる)
            // Stream.Read gives 0 at the end of the stream or when count is 0, and both become -1.
            // DataPhase treats -1 as the end of data once job.EndOfStream is set.
            if (result == 0)
            {
                return -1;
            }

            for (int idx = start; idx < start + result; idx++)
            {
                target[idx] = (sbyte)byteTarget[idx];
            }

            return result;
        }

        /// <summary>
        /// sbyteクラスのインスタンスを、byteクラスのインスタンスに変換する。
        /// </summary>
        /// <param name="sbyteArray">変換するsbyte[]の配列</param>
        /// <returns>変換後のbyte[]</returns>
        private static byte[] ToByteArray(sbyte[] sbyteArray)
        {
            // Null input gives null. Otherwise each value keeps its bit pattern, so -1 becomes 255
            // and -128 becomes 128.
            byte[] retByte = null;

            if (sbyteArray != null)
            {
                retByte = new byte[sbyteArray.Length];
                for (int iLp = 0; iLp < sbyteArray.Length; iLp++)
                {
                    // byteとsbyteは値の範囲、符号の有無は違うが、データの形態は同じなのでキャスト
                    retByte[iLp] = (byte)sbyteArray[iLp];
                }
            }

            return retByte;
        }
        /// <summary>
        /// byte[] をsbyte[]に変換する、
        /// </summary>
        /// <param name="byteArray"></param>
        /// <returns></returns>
        private static sbyte[] ToSByteArray(byte[] byteArray)
        {
            // Inverse of ToByteArray: 255 becomes -1 and 128 becomes -128, and null stays null.
            sbyte[] retByte = null;
            if (byteArray != null)
            {
                retByte = new sbyte[byteArray.Length];
                for (int i = 0; i < byteArray.Length; i++)
                {
                    // byteとsbyteは値の範囲、符号の有無は違うが、データの形態は同じなのでキャスト
                    retByte[i] = (sbyte)byteArray[i];
                }
            }
            return retByte;
        }
    }
}
