/*
 * Holds the state of one print job: its identity read from a property dictionary at construction,
 * the document stream and receive progress, the printing flag and the LprThread that sends it.
 * Every property setter writes the new value to the injected logger, so the logger has to exist
 * before any property is assigned. That is why the constructor checks it first. The job does no
 * locking of its own. JobsManager looks jobs up under a lock on its collection, and the print
 * flags are changed from JobsManager and the print thread.
 */
using System;
using System.Collections;
using System.IO;
using Fit.Windows.Client.Logging;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// Jobクラスを定義
    /// </summary>
    public class Job : SpoolerConstants
    {
        /// <summary>
        /// JobsManager.Print assigns this right after setting IsPrinting to true. PrintCancel polls
        /// until it is non-null before interrupting it.
        /// </summary>
        private LprThread _lprThread;
        private string _userName;
        private string _trackID;
        private int _docNo;
        private string _docName;
        private int _printedPages;
        /// <summary>
        /// True from JobsManager.Print until ClearPrinteing resets it. DelJob waits in a 200 ms
        /// loop until it is false.
        /// </summary>
        private bool _isPrinting;
        private Stream _docStream;

        public ILogger Logger { get; private set; }

        /// <summary>
        /// Protected receive-progress fields. The constructor resets them to 0, false, 0 and false
        /// through their logging properties.
        /// </summary>
        protected long _receivedLength;
        protected bool _isEndOfStream;
        protected int _LastSeqNo;
        protected bool _isStartingThread;

        /// <summary>
        /// コンストラクタ
        /// プロパティファイルに定義されているジョブの属性情報を元に、本スレッドを構成する。
        /// パラメータ不正の場合には Exception()例外をスローする。
        /// </summary>
        /// <param name="properties">各種定義情報</param>
        /// <param name="logger">ロガー</param>
        public Job(IDictionary properties, ILogger logger)
        {
            /* 各種定義情報取得 */
            string sMethodname = "Job : Constructer : ";

            /* Logger生成 */
            if (logger != null)
            {
                // Assigned before any property because every setter below logs through Logger.
                // This is also why a null logger is rejected at once.
                Logger = logger;
            }
            else
            {
                throw new System.Exception(string.Format("{0}Logger is Required!", sMethodname));
            }

            /* 定義情報取得 */
            if (properties[C_JOB_USERNAME] != null)
            {
                // UserName is null when the dictionary yields null for the key; otherwise the
                // value is converted with Convert.ToString.
                UserName = Convert.ToString(properties[C_JOB_USERNAME]);
            }
            else
            {
                UserName = null;
            }
            if (properties[C_JOB_DOCNO] != null)
            {
                int iTemp = 0;
                // The key must be present, but a value that does not parse leaves iTemp at 0, so a
                // DocNo of "abc" becomes job 0 without an error. Negative numbers parse here and
                // are later refused by JobsManager.AddJob.
                int.TryParse(Convert.ToString(properties[C_JOB_DOCNO]), out iTemp); //紐付くドキュメント番号
                DocNo = iTemp;
            }
            else
            {
                throw new System.Exception(string.Format("{0}DocNo is Required!", sMethodname));
            }
            // There is no presence check here. Convert.ToString of a null object yields an empty
            // string, so a missing name gives DocName "" rather than null.
            DocName = Convert.ToString(properties[C_JOB_DOCNAME]); //紐付くドキュメント名

            /* メンバー初期化 */
            PrintedPages = -1; // 印刷済みページ数
            // TrackID and DocStream start as null. DelJob only closes DocStream when it is
            // non-null.
            TrackID = null; // トラックID
            DocStream = null; // ドキュメントストリーム
            ReceivedLength = 0; // 受信長
            EndOfStream = false; // EOS
            LastSeqNo = 0; // 最終受信順序
            // Stays false until JobsManager.Print has started the thread. PrintInterrupt only
            // interrupts jobs where it is true.
            IsStartingThread = false; // スレッド開始
        }

        /// <summary>
        /// 変数値を設定する
        /// </summary>
        public bool IsStartingThread
        {
            get
            {
                return _isStartingThread;
            }
            set
            {
                _isStartingThread = value;
                Logger.Debug(string.Format("Job : StartingThread : StartingThread=[{0}]", _isStartingThread));
            }
        }

        /// <summary>
        /// 変数値を設定する
        /// </summary>
        public long ReceivedLength
        {
            get
            {
                return _receivedLength;
            }
            set
            {
                _receivedLength = value;
                Logger.Debug(string.Format("Job : ReceivedLength : ReceivedLength=[{0}]", _receivedLength));
            }
        }

        /// <summary>
        /// 変数値を設定する
        /// </summary>
        public bool EndOfStream
        {
            get
            {
                return _isEndOfStream;
            }
            set
            {
                _isEndOfStream = value;
                Logger.Debug(string.Format("Job : EndOfStream : EndOfStream=[{0}]", _isEndOfStream));
            }
        }

        /// <summary>
        /// 変数値を設定する
        /// </summary>
        public int LastSeqNo
        {
            get
            {
                return _LastSeqNo;
            }
            set
            {
                _LastSeqNo = value;
                Logger.Debug(string.Format("Job : LastSeqNo : LastSeqNo=[{0}]", _LastSeqNo));
            }
        }


        /// <summary>
        /// ユーザ名を取得する
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                Logger.Debug(string.Format("Job : SetUserName : UserName=[{0}]", _userName));
            }
        }

        /// <summary>
        /// 論理的なユーザを表す識別子を取得する
        /// </summary>
        public string TrackID
        {
            get
            {
                return _trackID;
            }
            set
            {
                _trackID = value;
                Logger.Debug(string.Format("Job : SetTrackID : TrackID=[{0}]", _trackID));
            }
        }

        /// <summary>
        /// 変数値を設定する
        /// </summary>
        public int DocNo
        {
            get
            {
                return _docNo;
            }
            set
            {
                _docNo = value;
                Logger.Debug(string.Format("Job : SetDocNo : DocNo=[{0}]", _docNo));
            }
        }

        /// <summary>
        /// ドキュメント名を取得する
        /// </summary>
        public string DocName
        {
            get
            {
                return _docName;
            }
            set
            {
                _docName = value;
                Logger.Debug(string.Format("Job : SetDocName : DocName=[{0}]", _docName));
            }
        }

        /// <summary>
        /// 印刷済みのページ数を取得する
        /// </summary>
        public int PrintedPages
        {
            get
            {
                return _printedPages;
            }
            set
            {
                _printedPages = value;
                Logger.Debug(string.Format("Job : SetPrintedPages : PrintedPages=[{0}]", _printedPages));
            }
        }

        /// <summary>
        /// 対応するドキュメントのストリームを取得する
        /// </summary>
        public Stream DocStream
        {
            get
            {
                return _docStream;
            }
            set
            {
                _docStream = value;
                // Only the event is logged, not the stream object.
                Logger.Debug("Job : SetDocStream : DocStream");
            }
        }

        /// <summary>
        /// 現在の印刷状態を取得する
        /// </summary>
        public bool IsPrinting
        {
            get
            {
                return _isPrinting;
            }
            set
            {
                _isPrinting = value;
                Logger.Debug(string.Format("Job : SetIsPrinting : IsPrinting=[{0}]", _isPrinting));
            }
        }

        /// <summary>
        /// LPRスレッドを取得する これはスレッドにする
        /// </summary>
        public LprThread LprThread
        {
            get
            {
                return _lprThread;
            }
            set
            {
                _lprThread = value;
                // The thread object is logged through its ToString; a null assignment logs empty
                // brackets.
                Logger.Debug(string.Format("Job : SetLprThread : LprThread=[{0}]", _lprThread));
            }
        }
    }
}
