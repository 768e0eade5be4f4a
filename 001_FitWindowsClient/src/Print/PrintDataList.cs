/*
 * Holds IPrintData pages that a PrintDataParser produces on its own thread, letting a reader ask
 * for pages that have not been parsed yet. The parser's Parsed handler appends pages under the
 * list's SyncRoot and clears IsWait, while ParseFinished records Completed or Error and any
 * exception. The indexer and HasMorePages wait until the requested page exists or parsing ends,
 * and Dispose stops the parser and releases waiters.
 */
namespace Fit.Windows.Client.Print
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Fit.Windows.Data;
    using static Fit.Windows.Data.PrintDataParser;
    using System.Threading;

    /// <summary>
    /// 印刷データを順次解析し、要求があれば印刷データを返します
    /// </summary>
    internal class PrintDataList
    {
        /// <summary>
        /// 印刷データの解析状態
        /// </summary>
        internal enum ParseStatus
        {
            /// <summary>
            /// 解析中
            /// </summary>
            Processing = 0,
            /// <summary>
            /// 解析完了
            /// </summary>
            Completed = 1,
            /// <summary>
            /// 解析中にエラー
            /// </summary>
            Error = 2
        }

        /// <summary>
        /// Used only by SetWait to guard IsWait.
        /// </summary>
        private object _LockObject = new object();

        /// <summary>
        /// 印刷データリスト
        /// </summary>
        private List<IPrintData> _List = new List<IPrintData>();
        /// <summary>
        /// 様式定義解析データ
        /// </summary>
        private PrintDataParser _Parser;

        /// <summary>
        /// リストから印刷データを取得する
        /// </summary>
        /// <remarks>
        /// 引数 indexが印刷データ数を上回っている場合で、解析中である場合、次に印刷データが生成されるまで待機します。
        /// 解析が終了しているが、印刷データ数を上回っている場合、 IndexOutOfRangeException
        /// 解析中にエラーとなっていた場合、例外
        /// </remarks>
        /// <param name="index">印刷データのインデックス番号</param>
        /// <returns>印刷データ</returns>
        /// <exception cref="System.IndexOutOfRangeException">引数が範囲外の場合</exception>
        public IPrintData this[int index]
        {
            get
            {
                // Every member locks the same SyncRoot, and Monitor.Wait inside WaitForNextParse
                // releases it so that the parser thread can add pages.
                lock (((ICollection)_List).SyncRoot)
                {
                    if (this.Exception != null)
                    {
                        throw this.Exception;
                    }
                    // index == Count is allowed on purpose. With Count 3 and index 3, the reader
                    // waits for the fourth page; index 4 throws at once.
                    if (index < 0 || index > this.Count)
                    {
                        throw new IndexOutOfRangeException("index is not a valid index in the " + this.GetType().Name);
                    }
                    // With no parser there is nothing to wait for, and the list is read directly.
                    if (index >= this.Count && _Parser != null)
                    {
                        this.WaitForNextParse(index);
                    }
                    return _List[index];
                }
            }
            set
            {
                lock (((ICollection)_List).SyncRoot)
                {
                    _List[index] = value;
                }
            }
        }

        /// <summary>
        /// 印刷データ数を取得します。
        /// </summary>
        public int Count
        {
            get
            {
                lock (((ICollection)_List).SyncRoot)
                {
                    return this._List.Count;
                }
            }
        }

        /// <summary>
        /// 印刷データの解析処理を待機する為に利用しているフラグ
        /// </summary>
        private bool IsWait { get; set; }

        /// <summary>
        /// 印刷データを追加する
        /// </summary>
        /// <param name="data">印刷データ</param>
        public void Add(IPrintData data)
        {
            lock (((ICollection)_List).SyncRoot)
            {
                _List.Add(data);
            }
        }

        /// <summary>
        /// 印刷データを追加する
        /// </summary>
        /// <param name="data">印刷データ</param>
        public void AddRange(IPrintData[] data)
        {
            lock (((ICollection)_List).SyncRoot)
            {
                _List.AddRange(data);
            }
        }

        /// <summary>
        /// 印刷データの解析状況を取得します。
        /// </summary>
        public ParseStatus Status { get; private set; }
        /// <summary>
        /// 印刷データの解析中に発生した例外情報
        /// </summary>
        public Exception Exception { get; private set; }

        /// <summary>
        /// A list with no parser counts as Completed from the start and is filled through Add or
        /// AddRange.
        /// </summary>
        public PrintDataList()
        {
            this.Status = ParseStatus.Completed;
        }

        /// <summary>
        /// 印刷データを引数から取得する印刷データインスタンスを作成します。
        /// </summary>
        /// <param name="parser">印刷データの解析に必要な情報</param>
        public PrintDataList(PrintDataParser parser)
        {
            this.Status = ParseStatus.Processing;
            this._Parser = parser;
            // Both handlers are attached before DoParseThread starts, so no Parsed or
            // ParseFinished event can fire unobserved.
            parser.Parsed += new EventHandler<PrintDataParsedEventArgs>(PrintDataParsed);
            parser.ParseFinished += new EventHandler<PrintDataParseFinishedEventArgs>(PrintDataParseFinished);
            parser.DoParseThread();
        }

        /// <summary>
        /// 印刷データに利用したリソースを開放し、それ以降はデータを提供しないように
        /// </summary>
        /// <param name="isDisposePrintData">リソースを開放するかどうか</param>
        public void Dispose(bool isDisposePrintData)
        {
            lock (((ICollection)_List).SyncRoot)
            {
                // Clearing IsWait and setting Completed below makes any reader blocked in
                // WaitForNextParse leave its loop.
                this.SetWait(false);
                if (this._Parser != null)
                {
                    this._Parser.AbortParseThread();
                }
                this.Status = ParseStatus.Completed;
                if (isDisposePrintData)
                {
                    foreach (IPrintData data in _List)
                    {
                        data.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// ページ数の印刷データが存在するか確認する
        /// </summary>
        /// <param name="pageNum">顕象しているページ数</param>
        /// <returns>印刷データが存在する場合はTrue。存在しない場合はFalse。</returns>
        public bool HasMorePages(int pageNum)
        {
            // Polls Count every 100 ms without throwing; it returns false once parsing is no
            // longer Processing, whether it ended with Completed or Error, and the page is still
            // absent.
            bool result = this.Count > pageNum;
            while (!result)
            {
                if (this.Status != ParseStatus.Processing)
                {
                    break;
                }
                System.Threading.Thread.Sleep(100);
                result = this.Count > pageNum;
            }
            return result;
        }

        /// <summary>
        /// 印刷データの解析が終了するか、次の印刷データが生成されるまで待機する
        /// </summary>
        /// <param name="pageNum">顕象しているページ数</param>
        private void WaitForNextParse(int pageNum)
        {
            // Repeats single waits until the page exists or parsing stops. With Count 2 and
            // pageNum 2, after Completed with no third page, it throws the stored exception or an
            // InvalidDataException.
            while(this.Status == ParseStatus.Processing && this.Count <= pageNum)
            {
                this.WaitForNextParse();
            }
            if (this.Count <= pageNum)
            {
                throw this.Exception != null ? this.Exception : new System.IO.InvalidDataException("Invalid EMF data.");
            }
        }

        /// <summary>
        /// 印刷データの解析が終了するか、次の印刷データが生成されるまで待機します。
        /// </summary>
        /// <exception cref="System.Exception">解析で例外が発生した場合。</exception>
        private void WaitForNextParse()
        {
            // IsWait is set before waiting; PrintDataParsed, PrintDataParseFinished or Dispose
            // clears it. The 100 ms timeout makes the loop recheck both flags, because nothing
            // here pulses the monitor.
            this.SetWait(true);
            while (this.IsWait && this.Status == ParseStatus.Processing)
            {
                Monitor.Wait(((ICollection)_List).SyncRoot, 100);
            }
            if (this.Status == ParseStatus.Error && this.Exception != null)
            {
                // A parse error is rethrown to the reader; the caller's lock is held again at this
                // point.
                throw this.Exception;
            }
        }

        private void PrintDataParsed(object sender, PrintDataParsedEventArgs e)
        {
            lock (((ICollection)_List).SyncRoot)
            {
                // Runs on the parser's thread; clearing IsWait wakes one waiting reader.
                _List.Add(e.PrintData);
                this.SetWait(false);
            }
        }

        private void PrintDataParseFinished(object sender, PrintDataParseFinishedEventArgs e)
        {
            // Not taken under SyncRoot, so waiting readers pick up the change on their next 100 ms
            // timeout.
            this.Status = e.Exception == null ? ParseStatus.Completed : ParseStatus.Error;
            this.Exception = e.Exception;
            this.SetWait(false);
        }

        private void SetWait(bool value)
        {
            lock (this._LockObject)
            {
                Monitor.Enter(this._LockObject);
                this.IsWait = value;
                Monitor.Exit(this._LockObject);
            }
        }


    }
}
