/*
 * Turns received print data into page objects. Each public constructor wraps a file, a
 * caller-supplied stream or a byte buffer in one PrintDataStream, and fixes Type from that
 * stream's tag. DoParse then dispatches on Type. EMF and EMF+ data are read in sequence: a
 * fixed-size prefix is skipped, then pages are built one after another from the same stream, each
 * announced through Parsed while PageNumber counts up; any other data becomes a single Raw.
 * DoParseThread runs the same DoParse on a worker thread and reports the outcome through
 * ParseFinished, and because every step continues where the previous Read left off, the order of
 * calls on one instance decides what each call sees.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Fit.Windows.Client;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Data.Types;
using Fit.Windows.IO;
using Fit.Windows.Client.Print;
using System.Printing;

namespace Fit.Windows.Data
{
	/// <summary>
    /// 印刷データ（DirectPrintClientから受信したEMFPLUS/EMF/RAW）の解析クラス。
	/// </summary>
	/// <remarks>
	/// EMFPLUSとEMFは別クラスで解析する理由としては以下の通りです。
	/// ・印刷データがU7.5で作成されている場合は、EMF/EMFPLUSの両方共、EMFPLUSクラスで解析するためです。
	/// 　（一つの解析処理で２通りの解析が存在するデメリットがあるため）
	/// 
	/// ２通りの解析を採用する場合は、EMF/EMFPLUS+(RAW)RAWの３クラスを作成しました。
	/// （保守性に問題があります）
	/// EMFPLUS＋Rawの場合はそのまま使用し、Emfの場合も内部ではEmfPlusを継承して使用しています。
	/// （Staticメソッドは呼ばない）
	/// </remarks>
    public class PrintDataParser
    {
        #region フィールド（外部アクセス可能なメソッド・プロパティ）

        /// <summary>
		/// 印刷データ解析終了直前で発行されるイベント。
		/// </summary>
		/// <remarks>
		/// ページあたりの解析終了ごとに発行される。
		/// </remarks>
        public class PrintDataParsedEventArgs : EventArgs
        {
			/// <summary>
			/// 解析結果EMF。
			/// </summary>
			public IPrintData PrintData { get; private set; }
			/// <summary>
			/// ページ番号。
			/// </summary>
			public int PageNumber { get; private set; }
			/// <summary>
			/// コンストラクタ。
			/// </summary>
			/// <param name="pageNumber">ページ番号。</param>
			/// <param name="printData">解析結果EMF。</param>
            public PrintDataParsedEventArgs( int pageNumber, IPrintData printData )
            {
                // The page number stored here is the parser's running counter at the moment the
                // page was built, so in a single-page parse it is the requested page number rather
                // than 1.
                this.PrintData = printData;
                this.PageNumber = pageNumber;
            }
        }
        /// <summary>
        /// Raised from inside the EMF page loops, once per page, on whichever thread is running
        /// DoParse; when parsing was started with DoParseThread, handlers therefore run on the
        /// worker thread.
        /// </summary>
        internal event EventHandler<PrintDataParsedEventArgs> Parsed;

        /// <summary>
		/// 印刷データ解析を終了したことを通知するイベント。
		/// </summary>
        public class PrintDataParseFinishedEventArgs : EventArgs
        {
			/// <summary>
			/// 解析結果EMF。
			/// </summary>
            public IPrintData[] PrintData { get;private set; }

        	/// <summary>
        	/// 例外情報。
        	/// </summary>
			public Exception Exception{ get; private set; }
			/// <summary>
			/// コンストラクタ。
			/// </summary>
			/// <param name="printData">解析結果EMF。</param>
			/// <param name="ex">発生した例外。</param>
            public PrintDataParseFinishedEventArgs( IPrintData[] printData, Exception ex)
            {
                // ParseThread passes the result array with a null exception on success, or null
                // data with the caught exception on failure or abort.
                this.PrintData = printData;
                this.Exception = ex;
            }
        }
		/// <summary>
		/// ページ解析終了を通知するイベント。
		/// </summary>
        internal event EventHandler<PrintDataParseFinishedEventArgs> ParseFinished;

		/// <summary>
		/// 内部通番を参照します。
		/// </summary>
        public int PageNumber { get; set; }
		/// <summary>
		/// 解析中に発生した例外に対しての通知レイヤ。
		/// </summary>
        public ILogger Logger { get; private set; }
		/// <summary>
		/// 処理対象のファイルのタイプを参照します。
		/// </summary>
        public DataType Type { get; private set; }
		/// <summary>
		/// 処理対象データが圧縮データであることを返します。
		/// </summary>
        public bool IsCompressData 
        {
            get
            {
                // Delegates to the wrapped PrintDataStream, which every public constructor assigns
                // before returning.
                return this._PrintDataStream.IsCompressData;
            }

        }
		/// <summary>
		/// ページ単位で解析を行います。
		/// </summary>
		/// <remarks>
		/// ParsePageが指定されている場合はそのページのみ処理を行う。
		/// </remarks>
		public int ParsePage { get; set; }
        #endregion フィールド（外部アクセス可能なメソッド・プロパティ）

        #region フィールド（外部アクセス不可）

        /// <summary>
        /// 入力データストリーム。
        /// </summary>
        private PrintDataStream _PrintDataStream;
		/// <summary>
		/// 解析実行スレッド（プログレス通知用）。
		/// </summary>
        private System.Threading.Thread _ParseThread;

        #endregion フィールド（外部アクセス不可）

        #region コードの分析（無効にするにはここをクリックします）
        #region コンストラクタ/デストラクタ

        /// <summary>
        /// 親コンストラクタ。
        /// </summary>
        /// <param name="logger">ロガー。</param>
        private PrintDataParser(ILogger logger)
        {
            // A null logger is replaced by DummyLogger.DummyInstance, so the rest of the class
            // calls Logger without null checks.
            this.Logger = logger ?? DummyLogger.DummyInstance;
            // PageNumber starts at 1 and the parse methods only ever increase it, so a second
            // DoParse on the same instance continues numbering from where the first stopped.
            this.PageNumber = 1;
            // A value of 0 or below makes DoParse parse every page; -1 is the starting value.
            this.ParsePage = -1;
        }
      
        /// <summary>
        /// ファイル名を指定してこのクラスの新しいインスタンスを初期化します。
        /// </summary>
		/// <param name="filePath">解析対象ファイルパス。</param>
        /// <param name="logger">ロガー。</param>
        public PrintDataParser(string filePath,ILogger logger)
            : this(logger)
        {
            // A missing file is rejected with ArgumentException before any PrintDataStream is
            // created.
            if( !File.Exists( filePath ) )
                throw new ArgumentException( "filePath" );

            this._PrintDataStream = new PrintDataStream( filePath );
            // Type is decided once, here, from the stream's tag; every later parse and
            // getPageCount branch on it.
            this.Type = GetDataType( this._PrintDataStream );
        }
        /// <summary>
        /// Only the Stream constructor sets this to false, so Close skips closing when the stream
        /// was supplied by the caller, and closes it for the file and buffer constructors.
        /// </summary>
        private bool _CanCloseStream=true;
        /// <summary>
        /// Streamを指定してこのクラスの新しいインスタンスを初期化します。
        /// </summary>
		/// <param name="stream">解析対象ストリーム。</param>
        /// <param name="logger">ロガー。</param>
        public PrintDataParser(Stream stream, ILogger logger)
            : this(logger)
        {
            if( stream == null )
                throw new ArgumentNullException( "stream" );

            this._PrintDataStream = new PrintDataStream( stream );
            _CanCloseStream = false;
            this.Type = GetDataType( this._PrintDataStream );
        }
        /// <summary>
        /// Bufferを指定してこのクラスの新しいインスタンスを初期化します。
        /// </summary>
		/// <param name="buffer">解析対象Buffer。</param>
        /// <param name="logger">ロガー。</param>
        public PrintDataParser( byte[] buffer, ILogger logger )
            : this( logger )
        {
            // Both a null and an empty buffer are rejected, the empty case also with
            // ArgumentNullException.
            if( buffer == null || buffer.Length == 0)
                throw new ArgumentNullException( "buffer" );

            this._PrintDataStream = new PrintDataStream( buffer );
            this.Type = GetDataType( this._PrintDataStream );
        }

        #endregion コンストラクタ/デストラクタ


        #region メソッド（外部アクセス可能なメソッド・プロパティ）

        /// <summary>
		/// 解析スレッドを開始します。
		/// </summary>
        public void DoParseThread()
        {
            // Returns as soon as the thread starts; the parse result is delivered only through
            // ParseFinished.
            this.DoParseThread( false );
        }
		/// <summary>
		/// 解析スレッドを開始します。
		/// </summary>
		/// <param name="isWait">trueスレッド終了まで待機する。</param>
		public void DoParseThread(bool isWait)
		{
			this.Logger.Debug( string.Format( "PrintDataParser.DoParseThread() - start / DataType=[{0}]", this.Type ) );

			// Each call creates a new thread; _ParseThread keeps only the latest one, and that is
			// the thread AbortParseThread acts on.
			System.Threading.Thread parseThread = new System.Threading.Thread( new System.Threading.ThreadStart( ParseThread ) );
			_ParseThread = parseThread;
			parseThread.Start();
			// With isWait the caller blocks until ParseThread has returned, including any
			// ParseFinished handlers it ran.
			if ( isWait )
				parseThread.Join();

			this.Logger.Debug("PrintDataParser.DoParseThread() - end");
		}
		/// <summary>
		/// 解析を実行します。
		/// </summary>
		/// <returns>解析結果。</returns>
        public IPrintData[] DoParse()
        {
            IPrintData[] datas = null;
            
			this.Logger.Debug( string.Format( "PrintDataParser.DoParse() - start / DataType=[{0}]", this.Type ) );

			// EMF and EMF+ go to the page parsers; every other Type, including RawData chosen for
			// an unrecognised tag, goes to ParseRaws.
			if ( Type == DataType.Emf || Type == DataType.EmfPlus )
			{
                // A positive ParsePage selects the single-page parser, which returns at most one
                // element; for example, ParsePage 3 yields only page 3 or an empty array.
                if (this.ParsePage > 0)
                {
                    datas = ParseEmfs(this.ParsePage);
                }
                else
                {
                    datas = ParseEmfs();
                }
			}
			else
			{
				datas = ParseRaws();
			}

			this.Logger.Debug(String.Format("PrintDataParser.DoParse() - end / result = [{0}]", (datas != null)?datas.Length:0));

            return datas;
        }

        /// <summary>
        /// 引数のページのみを解析を実行します。
        /// </summary>
        /// <returns>解析結果。</returns>
        public IPrintData[] DoParse(int page)
        {
            // The page choice is kept in ParsePage, so a later DoParse() without an argument on
            // the same instance also parses only this page.
            this.ParsePage = page;
            return this.DoParse();
        }

		/// <summary>
		/// ストリームを閉じます。
		/// </summary>
        public void Close()
        {
            this.Logger.Debug(  "PrintDataParser.Close()" );

            if ( this._PrintDataStream != null && _CanCloseStream )
            {
                this._PrintDataStream.Close();
            }
        }

        /// <summary>
        /// 解析中の場合、解析スレッドを中断します。
        /// </summary>
        public void AbortParseThread()
        {
			this.Logger.Debug("PrintDataParser.AbortParseThread() - start");

			if (this._ParseThread != null)
            {
                // Only a thread whose state is exactly Running is aborted; in any other state the
                // reference is simply dropped.
                if( this._ParseThread.ThreadState == System.Threading.ThreadState.Running )
                    this._ParseThread.Abort();
            }
            this._ParseThread = null;
			this.Logger.Debug("PrintDataParser.AbortParseThread() - end");
		}
        /// <summary>
        /// Counts pages by skipping over them through the shared stream, so it moves the position
        /// that a later DoParse on the same instance starts from.
        /// </summary>
        public int getPageCount()
        {
            // Skips the same prefix as the page parsers, 17 bytes for EMF and 26 for EMF+; for any
            // other Type nothing is skipped before the loop.
            if (this.Type == DataType.Emf)
            {
                byte[] buff = new Byte[17];
                this._PrintDataStream.Read(buff, 0, buff.Length);
                
            }
            else if (this.Type == DataType.EmfPlus)
            {
                byte[] buff = new Byte[26];
                this._PrintDataStream.Read(buff, 0, buff.Length);
                
            }
            int count = 0;

            // Each page is a header of EmfHeader.HeaderLength bytes followed by a body whose
            // length is stored in the header; the body is skipped and the page counted, and a
            // header read shorter than HeaderLength ends the count.
            while (true)
            {
                byte[] buff = new Byte[EmfHeader.HeaderLength];
                if (this._PrintDataStream.Read(buff, 0, buff.Length) < EmfHeader.HeaderLength)
                {
                    break;
                }
                // The body length is the 32-bit unsigned value at byte offset 96 of the header,
                // read in the machine's byte order; BitConverter throws if the header buffer holds
                // fewer than 100 bytes.
                UInt32 length = BitConverter.ToUInt32(buff, 96);
                SendPrintDataStream(length);
                count++;
            }

            return count;
        }
        #endregion メソッド（外部アクセス可能なメソッド・プロパティ）

        #region メソッド（外部アクセス不可）

        /// <summary>
        /// 解析スレッド実行中メソッド。
        /// </summary>
        private void ParseThread()
        {
            // Any exception from DoParse, including ThreadAbortException, is logged and handed to
            // ParseFinished with null data rather than being thrown out of this method.
            IPrintData[] printDatas=null;
			this.Logger.Debug( "PrintDataParser.ParseThread() - start" );
		
            try
            {
                printDatas = DoParse();
                if ( this.ParseFinished != null )
					this.ParseFinished( this, new PrintDataParseFinishedEventArgs( printDatas, null ) );
            }
            catch ( System.Threading.ThreadAbortException ex )
            {
				this.Logger.Debug( "PrintDataParser.ParseThread() - aborted");

				ExceptionLog.detailLog( this.Logger , ex );
                if ( this.ParseFinished != null )
					this.ParseFinished( this, new PrintDataParseFinishedEventArgs( null, ex ) );
			}
			catch ( Exception ex )
            {
				ExceptionLog.detailLog(this.Logger, ex);

				if (this.ParseFinished != null) 
					this.ParseFinished(this, new PrintDataParseFinishedEventArgs(null, ex));
			}
            finally
            {
                // Cleared whatever the outcome, so AbortParseThread called after the run has
                // finished finds no thread to abort.
                this._ParseThread = null;
            }

			this.Logger.Debug( string.Format( "PrintDataParser.ParseThread() - end / result=[{0}]", (printDatas!=null)?printDatas.Length:0 ) );
		}

        /// <summary>
		/// EMFファイルの解析を実施する。
		/// </summary>
		/// <returns>解析したEMFデータ。</returns>
        private Emf[] ParseEmfs()
        {
			this.Logger.Debug("PrintDataParser.ParseEmfs() - start");

			// The prefix before the first page is skipped by reading it into a throwaway buffer:
			// 17 bytes for EMF, 26 for EMF+.
			if ( Type == DataType.Emf )
			{
				// 先頭17バイトをスキップ
                byte[] buff = new Byte[17];
                this._PrintDataStream.Read(buff, 0, buff.Length);
				this.Logger.Debug( string.Format( "DataType -> EMF" ) );
            }
            else if (Type == DataType.EmfPlus)
            {
				// 先頭26バイトをスキップ
				byte[] buff = new Byte[26];
                this._PrintDataStream.Read(buff, 0, buff.Length);
				Int32 emfPlusHeadSize = BitConverter.ToInt32( buff, 14 );
				this.Logger.Debug( string.Format( "DataType -> EMFPlus" ) );
			}

            // 一時ファイル(EmfDataCash)のパスを作成
            string cashFile = Path.Combine( Path.GetTempPath() , "svfdirectprint_" + Path.GetRandomFileName() );
			this.Logger.Debug( string.Format( "EMF's CashFile -> [{0}]", cashFile ) );

			// All pages of this run share the one cache file path created above, which is handed
			// to every Emf built in the loop.
			List<Emf> emfs = new List<Emf>();
            try
            {
                do
                {
					PrintController.MemoryInfoLog( this.Logger , string.Format( "{0} read" , this.Type ) );

                    // Each page object is built from the current stream position; EMF+ data always
                    // produces EmfPlus instances, which are returned typed as Emf.
                    Emf emf = (Type == DataType.Emf) ? new Emf(this._PrintDataStream, cashFile) : new EmfPlus(this._PrintDataStream, cashFile);
					// A header whose EmfLength is below 1 ends the loop without that page being
					// added; this is the loop's only normal exit.
					if ( emf.Header.EmfLength < 1 )
						break;

					CheckEmfData(this.PageNumber, emf);

					emfs.Add(emf);
                    
                    // プレビュー表示はまだしない。
                    if (this.Parsed != null)
                        this.Parsed(this, new PrintDataParsedEventArgs(this.PageNumber, emf) );

                    // Incremented only after Parsed is raised, so handlers receive the number of
                    // the page just built.
                    this.PageNumber++;
                } while (true);
            }
            catch( Exception ex )
            {
				// Any failure is logged and rethrown, so the caller gets no partial array,
				// although pages already passed to Parsed handlers have been delivered.
				Fit.Windows.Client.Util.ExceptionLog.detailLog( this.Logger , ex );
                throw ex;
            }
            finally
            {
                // DoublePrintのデータの場合、最終ページまで解析が行われずに
                // ファイル終端に到達するので（最終ページのPageHeaderが無い）、
                // ここでファイル削除する。
                FileInfo fi = new FileInfo(cashFile);
                // Only an existing cache file of zero length is deleted; a cache file that holds
                // data is left in place.
                if (fi.Exists && fi.Length == 0)
                    fi.Delete();
            }
            
			this.Logger.Debug( string.Format( "PrintDataParser.ParseEmfs() - end / result=[{0}]", emfs.Count ) );
            return emfs.ToArray();
        }

        /// <summary>
        /// Parses only the page whose number equals ParsePage, compared against the running
        /// PageNumber; DoParse(int) sets ParsePage before this runs.
        /// </summary>
        private Emf[] ParseEmfs( int pageNum )
        {
            this.Logger.Debug("PrintDataParser.ParseEmfs(pageNum) - start");

            if (Type == DataType.Emf)
            {
                // 先頭17バイトをスキップ
                byte[] buff = new Byte[17];
                this._PrintDataStream.Read(buff, 0, buff.Length);
                this.Logger.Debug(string.Format("DataType -> EMF"));
            }
            else if (Type == DataType.EmfPlus)
            {
                // 先頭26バイトをスキップ
                byte[] buff = new Byte[26];
                this._PrintDataStream.Read(buff, 0, buff.Length);
                Int32 emfPlusHeadSize = BitConverter.ToInt32(buff, 14);
                this.Logger.Debug(string.Format("DataType -> EMFPlus"));
            }

            // 一時ファイル(EmfDataCash)のパスを作成
            string cashFile = Path.Combine(Path.GetTempPath(), "svfdirectprint_" + Path.GetRandomFileName());
            this.Logger.Debug(string.Format("EMF's CashFile -> [{0}]", cashFile));

            List<Emf> emfs = new List<Emf>();
            try
            {
                PrintController.MemoryInfoLog(this.Logger, string.Format("{0} read", this.Type));

                do
                {
                    Emf emf = null;
                    // Pages before the target are skipped header plus body, the same way
                    // getPageCount counts them; for example, with PageNumber 1 and ParsePage 3,
                    // pages 1 and 2 are skipped, page 3 is built and the loop stops with one
                    // element.
                    if (this.PageNumber == this.ParsePage)
                    {
                        emf = (Type == DataType.Emf) ? new Emf(this._PrintDataStream, cashFile) : new EmfPlus(this._PrintDataStream, cashFile);
                        // An end header at the target position leaves the result empty.
                        if (emf.Header.EmfLength < 1)
                            break;

                        CheckEmfData(this.PageNumber, emf);

                        emfs.Add(emf);

                        // プレビュー表示はまだしない。
                        if (this.Parsed != null)
                            this.Parsed(this, new PrintDataParsedEventArgs(this.PageNumber, emf));

                        // PageNumber is not advanced past the target, so afterwards it still
                        // equals ParsePage.
                        break;
                    }
                    else
                    {
                        byte[] dummy_buff = new byte[EmfHeader.HeaderLength];
                        // A short header read means the data ended before the target page, and the
                        // result is empty; if PageNumber already exceeds ParsePage on entry, no
                        // page matches and the whole stream is skipped this way.
                        if (this._PrintDataStream.Read(dummy_buff, 0, dummy_buff.Length) < EmfHeader.HeaderLength)
                        {
                            this.Logger.Debug(string.Format("parse page not found"));
                            break;
                        }

                        UInt32 length = BitConverter.ToUInt32(dummy_buff, 96);
                        SendPrintDataStream(length);
                        this.PageNumber++;
                        continue;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                Fit.Windows.Client.Util.ExceptionLog.detailLog(this.Logger, ex);
                throw ex;
            }
            finally
            {
                // DoublePrintのデータの場合、最終ページまで解析が行われずに
                // ファイル終端に到達するので（最終ページのPageHeaderが無い）、
                // ここでファイル削除する。
                FileInfo fi = new FileInfo(cashFile);
                // Same cleanup as the all-pages parser: only an empty cache file is removed.
                if (fi.Exists && fi.Length == 0)
                    fi.Delete();
            }

            this.Logger.Debug(string.Format("PrintDataParser.ParseEmfs(pageNum) - end / result=[{0}]", emfs.Count));
            return emfs.ToArray();
        }
        /// <summary>
        /// Reads and discards sendLength bytes in chunks of at most 8192; for example, 20000 gives
        /// reads of 8192, 8192 and 3616, while 0 allocates an empty buffer and reads nothing.
        /// </summary>
        private void SendPrintDataStream(long sendLength)
        {
            long totalLength = sendLength;//読み込むデータの総サイズ。
            //データバッファサイズ。
            //読み込むデータの総サイズがバッファーサイズより大きい場合はバッファーサイズ分しか読み込むことが出来ない。
            int bufferSize = 8192;
            if (sendLength < bufferSize)//読み込むデータの総サイズがバッファーサイズより小さい場合は総サイズ分だけにする。
                bufferSize = (int)sendLength;

            //データを保存するだけの一時データバッファ。
            byte[] buff = new byte[bufferSize];
            while (totalLength > 0)
            {
                //最後のデータの場合は残りサイズ分だけ読み込む。
                int readSize = (int)Math.Min((long)buff.Length, totalLength);
                // Read may return fewer bytes than requested; only the count actually read is
                // subtracted, so the loop continues until the full length is skipped or the stream
                // ends, and the latter raises no error.
                int readLength = this._PrintDataStream.Read( buff, 0, readSize );
                if (readLength <= 0)//ストリーム終端に到達した場合は終了する。
                    break;

                totalLength = totalLength - readLength;
            }
        }
		/// <summary>
		/// EMFのヘッダ情報をログに出力する。
		/// </summary>
		/// <param name="emf"></param>
		private bool CheckEmfData(int page, Emf emf)
		{
			// Only logs the header fields and always returns true; callers ignore the result, so
			// no page is rejected by it.
			this.Logger.Debug(string.Format("========== EMF Header ({0} Page) ==========", page));

			this.Logger.Debug(string.Format("Version num. = [{0}]", emf.Header.Version ));
			string version = emf.Header.Version;
			this.Logger.Debug(string.Format("Resolution   = [{0}]", emf.Header.Resolution));
			this.Logger.Debug(string.Format("Paper size   = [{0}]", emf.Header.PaperSize.IntValue));
			this.Logger.Debug(string.Format("Paper dir    = [{0}]", emf.Header.Orientation.IntValue));
			this.Logger.Debug(string.Format("RenWidth     = [{0}]", emf.Header.Width));
			this.Logger.Debug(string.Format("RenLength    = [{0}]", emf.Header.Height));
			this.Logger.Debug(string.Format("Reduce mode  = [{0}]", emf.Header.Reduce.IntValue));
			this.Logger.Debug(string.Format("Tray num.    = [{0}]", emf.Header.FeedTray));
			this.Logger.Debug(string.Format("Duplex mode  = [{0}]", emf.Header.DuplexMode.IntValue));
			this.Logger.Debug(string.Format("Duplex margin= [{0}]", emf.Header.DuplexMargin));
			this.Logger.Debug(string.Format("Output bin   = [{0}]", emf.Header.CatchTray.IntValue));
			this.Logger.Debug(string.Format("Staple       = [{0}]", emf.Header.Staple));
			this.Logger.Debug(string.Format("Sort         = [{0}]", emf.Header.Sorter));
			this.Logger.Debug(string.Format("Punch        = [{0}]", emf.Header.Punch));
			this.Logger.Debug(string.Format("OutputMMx    = [{0}]", emf.Header.XSizeMicronMillimeters));
			this.Logger.Debug(string.Format("OutputMMy    = [{0}]", emf.Header.YSizeMicronMillimeters));

			this.Logger.Debug(string.Format("===========================================", page));
			return true;
        }

		/// <summary>
		/// RAWファイルの解析を実施する。
		/// </summary>
		/// <returns></returns>
        private Raw[] ParseRaws()
		{
			this.Logger.Debug("PrintDataParser.ParseRaws() - start");

			var raws = new List<Raw>();

            // win環境にはストリームが１つになる予定のため
            // ループはしない。
                Raw raw = new Raw(this._PrintDataStream, true);

                // Always returns an array of exactly one Raw created over the shared stream, with
                // no loop.
                raws.Add(raw);

			this.Logger.Debug(string.Format("PrintDataParser.ParseRaws() - end / result=[{0}]", raws.Count));
            return raws.ToArray();
        }

        /// <summary>
        /// 解析対象がRAWストリームが判定する。
        /// </summary>
        /// <param name="stream">解析対象ストリーム。</param>
        /// <returns>ストリーム形式。</returns>
        private DataType GetDataType(PrintDataStream stream)
        {
            // Starts as RawData; only a tag equal to C_HEADER_EMF or C_HEADER_EMF_PLUS, compared
            // case-insensitively under the current culture, selects Emf or EmfPlus, so a tag that
            // merely starts with C_HEADER_EMF_PREFIX stays RawData, and a null Tag throws from the
            // constructor.
            DataType type = DataType.RawData;
            string tag = stream.Tag;
            if ( tag.Equals(Constants.C_HEADER_EMF, StringComparison.CurrentCultureIgnoreCase) )
                type = DataType.Emf;
            else if (tag.Equals(Constants.C_HEADER_EMF_PLUS, StringComparison.CurrentCultureIgnoreCase))
                type = DataType.EmfPlus;

            return type;
		}
		#endregion メソッド（外部アクセス不可）
		#endregion
	}
}
