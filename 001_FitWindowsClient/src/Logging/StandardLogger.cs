/*
 * Writes the program's logs through log4net to a date-rolled UTF-8 file and removes log files
 * older than a set number of days. SetupLog builds a pattern layout and a RollingFileAppender from
 * LogSettings, registers them with log4net and keeps the resulting ILog. Every write method then
 * forwards to that ILog while holding a named Mutex shared by all instances. When deletion is
 * enabled, SetupTimer runs DeleteExpiredLog at once and then from a timer that first fires at the
 * next midnight and afterwards once a day. GetSessionLogger hands out SessionLogger wrappers that
 * route back into this instance.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Timers;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Util;

namespace Fit.Windows.Client.Logging
{
    /// <summary>
    /// Subclasses can override LogName, IsStaticLogFileName and LockingModel. SetupLog reads all
    /// three, so an override applies from the next SetupLog call.
    /// </summary>
    public class StandardLogger : ILogger
    {
        /// <summary>
        /// デバッグレベル
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// None maps to log4net Off in SetupLog. No level here is above Warn, so Error and
            /// Fatal messages pass every threshold except Off.
            /// </summary>
            None = 0,
            Debug = 1,
            Info = 2,
            Warn = 3,
        }

        /// <summary>
        /// 86,400,000 ms = 24 × 60 × 60 × 1000, one day. OnTime switches the timer to this interval
        /// after its first midnight run.
        /// </summary>
        private const long C_TIMER_TICK = 86400000; ///< 削除判定を1日毎に実施
        /// <summary>
        /// File name of the running process's main module; it names the mutex below.
        /// </summary>
        private static string _myname = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
        /// <summary>
        /// A named Mutex is shared with other processes that open the same name, so writes and
        /// setups are serialized across them. Mutex ownership is per thread and reentrant, which
        /// lets DeleteExpiredLog call Debug and Info while SetupLog already holds it.
        /// </summary>
        private static Mutex _mutex = new Mutex(false, _myname);
        /// <summary>
        /// Stays null until SetupLog runs; while it is null, every write method returns without
        /// logging.
        /// </summary>
        private ILog _Logger;
        /// <summary>
        /// The appender currently attached to log4net. SetupLog closes it before building a new
        /// one, and LoggerDispose closes it.
        /// </summary>
        private RollingFileAppender _Rfa;
        private PatternLayout _Layout;
        /// <summary>
        /// Retention in days last passed to SetupTimer. DeleteExpiredLog reads it on each run, so a
        /// later SetupLog changes the cutoff of an already running timer.
        /// </summary>
        private int _SaveDays;
        /// <summary>
        /// Null while deletion is off. SetupTimer creates it only once, so later setups keep the
        /// existing schedule.
        /// </summary>
        private System.Timers.Timer _Timer;

        /// <summary>
        /// ログファイル名取得
        /// </summary>
        public virtual string LogName
        {
            get
            {
                // Process name without extension. It serves as the appender name, the base file
                // name and the prefix of DeleteExpiredLog's search pattern, so all three stay in
                // step.
                return Process.GetCurrentProcess().ProcessName;
            }
        }

        /// <summary>
        /// 現在のログ設定を取得する
        /// </summary>
        public LogSettings Settings { get; private set; }

        /// <summary>
        /// ログファイル固定フラグ（コンストラクタ以降の変更不可）
        /// </summary>
        public virtual bool IsStaticLogFileName
        {
            get
            {
                // False makes log4net put the date pattern into the name of the file being
                // written, not only into rolled files.
                return false; 
            }
        }

        /// <summary>
        /// ログ排他制御
        /// </summary>
        public virtual FileAppender.LockingModelBase LockingModel
        {
            get
            {
                // Returns a new ExclusiveLock on each call. SetupLog assigns it, so the appender
                // keeps the file open between writes.
                return new FileAppender.ExclusiveLock();
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StandardLogger()
        {
            // Sets up with default LogSettings and with old-log deletion on.
            SetupLog(new LogSettings());
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StandardLogger(LogSettings settings)
        {
            SetupLog(settings);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StandardLogger(LogSettings settings, bool isSetup)
        {
            // With isSetup false nothing is configured, and writes are dropped until SetupLog is
            // called.
            if (isSetup)
            {
                SetupLog(settings);
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public StandardLogger(LogSettings settings, bool isSetup, bool isLogDelete)
        {
            // isLogDelete is only forwarded to SetupLog, where it decides whether SetupTimer runs.
            if (isSetup)
            {
                SetupLog(settings, isLogDelete);
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Debug(string message)
        {
            // デバッグログを出力する
            if (_Logger != null)
            {
                // Every write method follows this pattern: check _Logger, take the mutex, write,
                // then release in finally, so an exception from log4net cannot leave the mutex
                // owned.
                _mutex.WaitOne();
                try
                {
                    _Logger.Debug(message);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Debug(string message, Exception exeption)
        {
            // デバッグログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Debug(message, exeption);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Info(string message)
        {
            // 情報ログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Info(message);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Info(string message, Exception exception)
        {
            // 情報ログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Info(message, exception);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Warn(string message)
        {
            // 警告ログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Warn(message);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Warn(string message, Exception exeption)
        {
            // 警告ログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Warn(message, exeption);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Error(string message)
        {
            // エラーログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Error(message);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Error(string message, Exception exeption)
        {
            // エラーログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Error(message, exeption);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        public void Fatal(string message)
        {
            // 致命的なエラーログを出力する
            if (_Logger != null)
            {
                _mutex.WaitOne();
                try
                {
                    _Logger.Fatal(message);
                }
                finally
                {
                    _mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// ログ出力終了
        /// </summary>
        public void Close()
        {
            //何もしない
        }

        /// <summary>
        /// ログ出力終了
        /// </summary>
        public void LoggerDispose()
        {
            // Close does nothing, so this is the call that releases the log file. Only the
            // appender is closed; _Logger and the static mutex are kept, and a later SetupLog
            // builds a fresh appender.
            if (_Rfa != null)
            {
                _Rfa.Close();
            }
        }

        /// <summary>
        /// セッションIDを発行した新規ロガーを返す
        /// </summary>
        /// <returns></returns>
        public ILogger GetSessionLogger()
        {
            // The id comes from SessionLogger.CreateSessionId, so each call prefixes messages with
            // a new hex id. All such wrappers write through this instance.
            return new SessionLogger(this, SessionLogger.CreateSessionId());
        }

        /// <summary>
        /// セッションIDを指定した新規ロガーを返す
        /// </summary>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public ILogger GetSessionLogger(string sessionId)
        {
            return new SessionLogger(this, sessionId);
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="settings"></param>
        public void SetupLog(LogSettings settings)
        {
            // Deletion of old logs is enabled by default.
            SetupLog(settings, true);
        }

        /// <summary>
        /// セットアップ
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="isLogDelete"></param>
        public void SetupLog(LogSettings settings, bool isLogDelete)
        {
            // Holding the mutex across the whole rebuild keeps writes from running while the
            // appender is swapped.
            _mutex.WaitOne();
            try
            {
                // Settings holds the new values even if a later step throws.
                Settings = settings;

                // Closing the old appender first releases its file before ResetConfiguration
                // clears the whole default log4net repository and before the new appender opens
                // the same path.
                if (_Rfa != null)
                {
                    _Rfa.Close();
                }
                // ログ出力設定　
                LogManager.ResetConfiguration();

                // The pattern comes from application settings. ActivateOptions must run after it
                // is set and before the layout is used.
                _Layout = new PatternLayout();
                _Layout.ConversionPattern = Properties.Settings.Default.LogPattern;

                _Layout.ActivateOptions();                                                      // 設定を反映

                // The culture's short date pattern becomes the file suffix, with '/' turned into
                // '-' so it can appear in a file name. For example, yyyy/MM/dd gives yyyy-MM-dd,
                // and any exception falls back to that same pattern.
                var culture = System.Globalization.CultureInfo.CurrentUICulture;
                string datePattern;
                try
                {
                    datePattern = culture.DateTimeFormat.ShortDatePattern.Replace("/", "-");
                }
                catch (Exception)
                {
                    datePattern = "yyyy-MM-dd";
                }

                _Rfa = new RollingFileAppender();
                _Rfa.Name = LogName;
                _Rfa.Layout = _Layout;

                // Flushing after each event puts lines on disk even if the process ends without
                // LoggerDispose.
                _Rfa.ImmediateFlush = true;

                // A blank LogFolder, or one that cannot be resolved, is swallowed and replaced by
                // the application base directory. A relative folder is resolved against the
                // current directory.
                string logFolder = null;
                try
                {
                    if (!string.IsNullOrEmpty(settings.LogFolder))
                    {
                        logFolder = new DirectoryInfo(settings.LogFolder.Trim()).FullName;
                    }
                }
                catch (Exception)
                {
                }
                if (string.IsNullOrEmpty(logFolder))
                {
                    logFolder = AppDomain.CurrentDomain.BaseDirectory;                              // 出力先
                }

                // ログ出力先設定    
                _Rfa.File = Path.Combine(logFolder, LogName);
                // The file path is the folder plus LogName with no extension; the date pattern
                // supplies the .log suffix.
                _Rfa.AppendToFile = true;                                                       // ファイルに途中から追記していくかどうか

                // UTF-8ファイルで出力
                _Rfa.Encoding = System.Text.Encoding.UTF8;                                      // 文字コード

                // Uses log4net's default security context; no identity is passed.
                _Rfa.SecurityContext = log4net.Core.SecurityContextProvider.DefaultProvider.CreateSecurityContext(null);
                _Rfa.LockingModel = this.LockingModel; // 排他制御

                // Quoted parts are literals, so with yyyy-MM-dd the file names take the form
                // LogName.yyyy-MM-dd.log, which the LogName*.log search in DeleteExpiredLog
                // matches.
                _Rfa.DatePattern = "'.'" + datePattern + "'.log'";
                // Set from LogSaveDay; DeleteExpiredLog separately removes old dated files by age.
                _Rfa.MaxSizeRollBackups = settings.LogSaveDay;                                  // 最大保存ロールオーバーファイル数
                _Rfa.CountDirection = -1;                                                       // ファイル名の付け方を指定 0:ファイル名カウント方式(古いファイルに低い数値),-1:回転形ファイル名カウント方式(新しいものから低い数値。数値の張替えがない)
                // Date rolling starts a new file when the formatted date changes, once per day for
                // a day-level pattern.
                _Rfa.RollingStyle = RollingFileAppender.RollingMode.Date; 
                _Rfa.StaticLogFileName = this.IsStaticLogFileName;

                // A LogLevel outside these four cases leaves Threshold as the appender had it.
                switch (settings.LogLevel)
                {
                    case Level.None:
                        _Rfa.Threshold = log4net.Core.Level.Off;
                        break;
                    case Level.Debug:
                        _Rfa.Threshold = log4net.Core.Level.Debug;                                   // Debugを指定すれば、Debug以上のログ（ログレベル「Debug」、「INFO」、「WARN」、「ERROR」、「FATAL」）を出力する
                        break;
                    case Level.Info:
                        _Rfa.Threshold = log4net.Core.Level.Info;                                   // INFOを指定すれば、INFO以上のログ（ログレベル「INFO」、「WARN」「ERROR」「FATAL」）を出力する
                        break;
                    case Level.Warn:
                        _Rfa.Threshold = log4net.Core.Level.Warn;                                   // WARNを指定すれば、WARN以上のログ（ログレベル「WARN」、「ERROR」、「FATAL」）を出力する
                        break;
                }
                // ActivateOptions applies all the properties above. Configure then attaches the
                // appender to the root logger, and the logger fetched by name writes through it.
                _Rfa.ActivateOptions();                                                         // 設定を反映
                log4net.Config.BasicConfigurator.Configure(_Rfa);                               // ログ設定をLogに通知

                //---------------------------------------------------------

                _Logger = LogManager.GetLogger(_Rfa.Name);
                // 生成したログを削除する。
                if (isLogDelete)
                {
                    // With isLogDelete false, SetupTimer is skipped, so an existing timer and
                    // _SaveDays stay as they were.
                    SetupTimer(settings.LogSaveDay);
                }
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// 古いログ削除
        /// </summary>
        /// <param name="saveDays"></param>
        private void SetupTimer(int saveDays)
        {
            // Stored before the check, so a running timer uses the new value on its next run.
            _SaveDays = saveDays;
            if (saveDays > 0)
            {
                // An existing timer is kept, so repeated setups never add a second Elapsed
                // handler.
                if (_Timer == null)
                {
                    // Deletes at once on first setup rather than waiting for midnight. This runs
                    // inside SetupLog's mutex, and an exception from a file delete propagates out
                    // of SetupLog.
                    DeleteExpiredLog();

                    //-----------------------------------------------------
                    // 次回削除処理を登録
                    DateTime now = DateTime.Now;
                    // The first interval is the time to the next local midnight. DateTime ticks
                    // are 100 ns, so dividing by 10,000 gives milliseconds: at 18:30 that is 5.5 h
                    // = 19,800,000 ms.
                    DateTime tomorrow = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0).AddDays(1);
                    _Timer = new System.Timers.Timer((tomorrow.Ticks - now.Ticks) / 10000);
                    // A Timers.Timer repeats by default and raises Elapsed on a thread-pool
                    // thread, so OnTime runs alongside log calls and relies on the mutex inside
                    // Debug and Info for its writes.
                    _Timer.Elapsed += new System.Timers.ElapsedEventHandler(OnTime);
                    _Timer.Start();
                }
            }
            else
            {
                // 日付削除設定を無効にした場合はタイマを破棄する。
                if (_Timer != null)
                {
                    // Disposing stops further Elapsed events. Setting the field to null lets a
                    // later setup with positive days start a new schedule.
                    _Timer.Dispose();
                }
                _Timer = null;
            }
        }

        /// <summary>
        /// 古いログ削除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTime(object sender, ElapsedEventArgs e)
        {
            DeleteExpiredLog();

            // Only the first, midnight-aligned run finds a different interval. Resetting it to one
            // day keeps later runs near midnight, and Stop/Start restarts the countdown from now.
            if (_Timer.Interval != C_TIMER_TICK)
            {
                _Timer.Stop();
                _Timer.Interval = C_TIMER_TICK;
                _Timer.Start();
            }
        }

        /// <summary>
        /// 古いログ削除
        /// </summary>
        private void DeleteExpiredLog()
        {
            // When called from SetupTimer this runs while SetupLog owns the mutex; Debug takes it
            // again on the same thread, which a Mutex allows.
            Debug(string.Format("DeleteExpiredLog start."));

            if (_SaveDays > 0)
            {
                // The directory comes from the configured file path, so only the active log folder
                // is searched.
                FileInfo main = new FileInfo(_Rfa.File);
                // The pattern also matches any other .log file whose name starts with LogName.
                FileInfo[] files = main.Directory.GetFiles(this.LogName + "*.log");

                if (files == null)
                {
                    return;
                }

                // 過去の日時を取得
                DateTime deleteDateTime;
                // The cutoff is local midnight today minus _SaveDays. With 7 days, files created
                // before midnight seven days ago are deleted, which keeps seven whole past days
                // plus today.
                var now = DateTime.Now;
                now = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0);
                deleteDateTime = now.AddDays(-_SaveDays);
                Debug(string.Format("delete target -> [file update time] < '{0}'.", deleteDateTime));

                // 保存日数よりも古いファイルを削除する
                foreach (FileInfo file in files)
                {
                    // The comparison uses creation time, not last write time.
                    var updTime = file.CreationTime;

                    if (updTime.CompareTo(deleteDateTime) < 0)
                    {
                        // A delete that throws, for example on a locked file, ends the loop and
                        // propagates to the caller.
                        file.Delete();
                        Info(string.Format("'{0}' deleted.", file.FullName));
                    }
                }
            }
            Debug("DeleteExpiredLog end.");
        }
    }
}
