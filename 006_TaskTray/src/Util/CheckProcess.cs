/*
 * Checks for a running client service by process name and can start the service when none is
 * found. A match returns true at once, and with isStart false a miss returns false. Otherwise the
 * executable is taken from the application's base folder, or from a relative fallback path when it
 * is not there, and then launched. A launch that does not throw counts as success, so true means
 * the process was started, not that it is confirmed running.
 */
using System;
using System.Diagnostics;
using System.IO;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;

namespace TaskTray.Util
{
    /// <summary>
    /// クライアントサービスのプロセス確認クラス
    /// </summary>
    public static class CheckProcess
    {
        /// <summary>
        /// クライアントサービスが起動しているかを返す。起動していない場合、isStart が true なら起動する。
        /// </summary>
        /// <param name="logger">ロガー</param>
        /// <param name="isStart">起動していない場合に起動するかどうか</param>
        /// <returns>起動している(起動した)場合 true</returns>
        public static bool CheckClientServiceProcess(ILogger logger, bool isStart)
        {
            // Any process with this name counts as the service, even if more than one is running.
            if (Process.GetProcessesByName(Constants.C_PROCESS_NAME).Length > 0)
            {
                return true;
            }
            if (!isStart)
            {
                return false;
            }

            // タスクトレイと同じフォルダの実体、なければ相対パスの実体を起動する
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string path = Path.Combine(baseDirectory, Constants.C_EXE_NAME);
            if (!File.Exists(path))
            {
                // The fallback path is resolved against the base folder but not checked for
                // existence. A missing file makes Process.Start throw, which the catch below
                // handles.
                path = Path.GetFullPath(Path.Combine(baseDirectory, Constants.C_RELATIVE_PATH));
            }
            try
            {
                // The working directory is set to the executable's own folder, so the started
                // process does not inherit the tray's current directory.
                Process.Start(new ProcessStartInfo(path) { WorkingDirectory = Path.GetDirectoryName(path) });
                logger.Info(string.Format("start client service [{0}]", path));
                return true;
            }
            catch (Exception e)
            {
                // The warning names the path that was tried, and detailLog then records the
                // exception itself.
                logger.Warn(string.Format("failed to start client service [{0}]", path));
                ExceptionLog.detailLog(logger, e);
                return false;
            }
        }
    }
}
