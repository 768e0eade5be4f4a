using Fit.Windows.Client.Logging;
using Module.Setting;

namespace TaskTray.Logging
{
    /// <summary>
    /// ロガー クラス
    /// </summary>
    public class Logger : StandardLogger
    {
        #region プロパティ

        /// <summary>
        /// ログファイル名取得処理
        /// </summary>
        public override string LogName
        {
            // The log file name is fixed and rotation by file name is turned off, so all output
            // goes to this one file.
            get { return "SDPTaskTray.log"; }
        }

        /// <summary>
        /// ログファイル名ローテーション抑止判定
        /// </summary>
        public override bool IsStaticLogFileName
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// コンストラクタ クラス
        /// </summary>
        /// <param name="settings">設定値</param>
        public Logger(Settings settings)
            : base(settings, true, false)
        {
        }

        /// <summary>
        /// コンストラクタ クラス
        /// </summary>
        /// <param name="settings">設定値</param>
        /// <param name="isLogDelete">ログファイルの古いファイルを削除するかどうかを指定</param>
        public Logger(Settings settings, bool isLogDelete)
            : base(settings, true, isLogDelete)
        {
        }

    }
}
