using System;
using log4net.Appender;



namespace Fit.Windows.Client.Logging
{
    /// <summary>
    /// A logger that throws every message away. Use it where logging is needed but no log file
    /// should be written.
    /// </summary>
    internal class DummyLogger : ILogger
    {
        private static DummyLogger dummyLogger;

        /// <summary>
        /// The single shared instance is built once here, and DummyInstance always returns it.
        /// </summary>
        static DummyLogger()
        {
            dummyLogger = new DummyLogger();
        }

        public static ILogger DummyInstance
        {
            get
            {
                return dummyLogger;
            }
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        public void Debug(string message)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exeption"></param>
        public void Debug(string message, Exception exeption)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        public void Info(string message)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exception"></param>
        public void Info(string message, Exception exception)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        public void Warn(string message)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exeption"></param>
        public void Warn(string message, Exception exeption)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        public void Error(string message)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        /// <param name="exeption"></param>
        public void Error(string message, Exception exeption)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        /// <param name="message"></param>
        public void Fatal(string message)
        {
        }

        /// <summary>
        /// インデックスを更新したログには何もしない。
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Does nothing, because this logger holds no resources.
        /// </summary>
        public void LoggerDispose()
        {
        }
    }
}
