using log4net.Appender;
using log4net.Core;
using log4net.Layout;

namespace Fit.Windows.Client.Logging
{
    /// <summary>
    ///  ロガー設定
    /// </summary>
    public class LogSettings
    {
        /// <summary>
        /// ログレベル
        /// </summary>
        public StandardLogger.Level LogLevel { get; set; }
        /// <summary>
        /// 保存日数
        /// </summary>
        public int LogSaveDay { get; set; }
        /// <summary>
        /// 保存フォルダ
        /// </summary>
        public string LogFolder { get; set; }
    }
}
