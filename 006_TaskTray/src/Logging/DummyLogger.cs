/*
 * Provides an ILogger that does nothing. Every logging method, Close and LoggerDispose have empty
 * bodies, so calls are accepted and discarded. One shared instance is created once and handed out
 * through DummyInstance, so callers can hold a logger without writing any output.
 */
using System;
using Fit.Windows.Client.Logging;

namespace TaskTray.Logging
{
    /// <summary>
    /// ダミーロガー クラス
    /// </summary>
    class DummyLogger : ILogger
    {
        /// <summary>
        /// Created once when the class is first used; every read of DummyInstance returns this same
        /// object.
        /// </summary>
        private static ILogger _DummyLogger = new DummyLogger();
        public static ILogger DummyInstance
        {
            get
            {
                return _DummyLogger;
            }
        }

        public void Debug(string message)
        {
        }

        public void Debug(string message, Exception exeption)
        {
        }

        public void Info(string message)
        {
        }

        public void Info(string message, Exception exception)
        {
        }

        public void Warn(string message)
        {
        }

        public void Warn(string message, Exception exeption)
        {
        }

        public void Error(string message)
        {
        }

        public void Error(string message, Exception exeption)
        {
        }

        public void Fatal(string message)
        {
        }

        public void Close()
        {
        }

        public void LoggerDispose()
        {
        }
    }
}
