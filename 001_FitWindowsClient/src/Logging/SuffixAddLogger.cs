/*
 * Extends StandardLogger so the log file name ends with "_" plus a suffix, and the file is opened
 * through log4net's minimal lock. The constructor passes false to the base and then calls SetupLog
 * itself, after Suffix has been assigned.
 */
using log4net.Appender;

namespace Fit.Windows.Client.Logging
{
    /// <summary>
    /// 標準ロガーの拡張
    /// </summary>
    internal class SuffixAddLogger : StandardLogger
    {
        /// <summary>
        /// ログファイル名の末尾に追加する文字列
        /// </summary>
        public string Suffix { get; private set; } 

        /// <summary>
        /// ログインファイル名
        /// </summary>
        override public string LogName
        {
            get
            {
                // With base name "app" and suffix "x" this gives "app_x"; a null or empty suffix
                // leaves the base name as it is.
                return base.LogName + (!string.IsNullOrEmpty(this.Suffix) ? "_" + this.Suffix : string.Empty);
            }
        }

        /// <summary>
        /// ロック設定
        /// </summary>
        /// 複数のアプリケーション（FITCLIENT.EXEとDESIGNERまたはMENU）からログファイルに出力するときは
        /// ロックの影響が出ないようにする。
        override public FileAppender.LockingModelBase LockingModel
        {
            get
            {
                // A new lock model object is returned on each read.
                return new FileAppender.MinimalLock();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="settings">ロガー設定</param>
        /// <param name="suffix">ファイル名末尾の文字列</param>
        public SuffixAddLogger(LogSettings settings, string suffix)
            : base(settings, false)
        {
            // Suffix is set before SetupLog runs, so any read of LogName during setup already
            // includes it.
            this.Suffix = suffix;
            SetupLog(settings);
        }
    }
}
