using System;

namespace Fit.Windows.Client.Logging
{
    /// <summary>
    /// Common logging contract; StandardLogger writes to files, and SessionLogger decorates any
    /// implementation with a session tag.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// ログ出力
        /// </summary>
        void Debug(string message);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Debug(string message, Exception exception);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Info(string message);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Info(string message, Exception exception);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Warn(string message);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Warn(string message, Exception exception);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Error(string message);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Error(string message, Exception exeption);

        /// <summary>
        /// ログ出力
        /// </summary>
        void Fatal(string message);

        // ログ出力を終了する場合は以下のメソッドを実行する
        void Close();

        // ログ出力を終了する場合は以下のメソッドを実行する(Dispose間の処理で)
        void LoggerDispose();
    }
}
