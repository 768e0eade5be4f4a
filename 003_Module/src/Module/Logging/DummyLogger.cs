/*
 * Provides an ILogger whose methods all have empty bodies, so calls made through it record
 * nothing. One shared instance is built once by the static constructor and handed out through
 * DummyInstance, so callers need not construct it and all share the same object.
 */
using System;
using Fit.Windows.Client.Logging;


namespace Module.Logging
{
    class DummyLogger : ILogger
    {

        /// <summary>
        /// Holds the single shared instance. The static constructor assigns it once and nothing
        /// reassigns it.
        /// </summary>
        static DummyLogger _DummyLogger;

        static DummyLogger()
        {
            _DummyLogger = new DummyLogger();
        }

        /// <summary>
        /// Returns the same instance on every call, typed as ILogger so callers depend only on the
        /// interface.
        /// </summary>
        public static ILogger DummyInstance
        {
            get { return _DummyLogger; }
        }

        /// <summary>
        /// Debugに出力する情報を記録します。
        /// </summary>
        public void Debug(string message)
        {

        }

        /// <summary>
        /// Debugに出力する情報を記録します。
        /// </summary>
        public void Debug(string message, Exception exeption)
        {

        }


        /// <summary>
        /// Infoに出力する情報を記録します。
        /// </summary>
        public void Info(string message)
        {

        }

        /// <summary>
        /// Infoに出力する情報を記録します。
        /// </summary>
        public void Info(string message, Exception exception)
        {

        }

        /// <summary>
        /// Warnに出力する情報を記録します。
        /// </summary>
        public void Warn(string message)
        {

        }

        /// <summary>
        /// Warnに出力する情報を記録します。
        /// </summary>
        public void Warn(string message, Exception exeption)
        {

        }

        /// <summary>
        /// Errorに出力する情報を記録します。
        /// </summary>
        public void Error(string message)
        {

        }

        /// <summary>
        /// Errorに出力する情報を記録します。
        /// </summary>
        public void Error(string message, Exception exeption)
        {

        }

        /// <summary>
        /// Fatalに出力する情報を記録します。
        /// </summary>
        public void Fatal(string message)
        {

        }

        /// <summary>
        /// Loggerを閉じます。
        /// </summary>
        public void Close()
        {

        }

        /// <summary>
        /// ロガーをClose(Dispose）します。
        /// </summary>
        public void LoggerDispose()
        {

        }

    }
}
