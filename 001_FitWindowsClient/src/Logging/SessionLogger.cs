/*
 * Wraps another ILogger and tags each message with a session id, so lines from one session can be
 * told apart in a shared log. Every ILogger call goes straight to the wrapped logger after
 * EditMessage prefixes the text, and exceptions pass through unchanged. Close and LoggerDispose
 * are forwarded too, so calling them on a wrapper acts on the shared inner logger.
 */
using System;

namespace Fit.Windows.Client.Logging
{
    internal class SessionLogger : ILogger
    {
        private ILogger _Logger;
        private string _SessionId;
        public SessionLogger(ILogger logger, string sessionId)
        {
            _Logger = logger;
            _SessionId = sessionId;
        }
        public void Debug(string message)
        {
            _Logger.Debug(EditMessage(message));
        }
        public void Debug(string message, Exception exception)
        {
            _Logger.Debug(EditMessage(message), exception);
        }
        public void Info(string message)
        {
            _Logger.Info(EditMessage(message));
        }
        public void Info(string message, Exception exception)
        {
            _Logger.Info(EditMessage(message), exception);
        }
        public void Warn(string message)
        {
            _Logger.Warn(EditMessage(message));
        }
        public void Warn(string message, Exception exception)
        {
            _Logger.Warn(EditMessage(message), exception);
        }
        public void Error(string message)
        {
            _Logger.Error(EditMessage(message));
        }
        public void Error(string message, Exception exeption)
        {
            _Logger.Error(EditMessage(message), exeption);
        }
        public void Fatal(string message)
        {
            _Logger.Fatal(EditMessage(message));
        }
        public void Close()
        {
            _Logger.Close();
        }
        public void LoggerDispose()
        {
            _Logger.LoggerDispose();
        }
        /// <summary>
        /// ログメッセージ前処理
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private string EditMessage(string message)
        {
            // For example, id 1a2b3c4d and message start give "[1a2b3c4d] : start".
            return string.Format("[{0}] : {1}", _SessionId, message);
        }
        /// <summary>
        /// セッションID作成
        /// </summary>
        /// <returns></returns>
        public static string CreateSessionId()
        {
            // Hash of the current time as 8 hex digits: a hash of 255 gives 000000ff and a hash of
            // -1 gives ffffffff. Calls within the same clock tick return the same id.
            return string.Format("{0, 8:x8}", DateTime.Now.GetHashCode());
        }
    }
}
