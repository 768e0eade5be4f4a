/*
 * Keeps a tray icon alive for the client service and opens its settings window. Main reads
 * Settings and picks a session logger when logging is on, or a dummy logger otherwise. It makes
 * sure the client service process is running, starting it if needed, and only then runs the WPF
 * application. OnStartup builds the NotifyIcon and its menu, and OnExit disposes it.
 */
using System;
using System.Windows;
using Fit.Windows.Client.Logging;
using Module.Setting;
using TaskTray.UI;
using TaskTray.Util;
using Forms = System.Windows.Forms;

namespace TaskTray
{
    /// <summary>
    /// タスクトレイ アプリケーション
    /// </summary>
    public class App : Application
    {
        private Forms.NotifyIcon notifyIcon;

        [STAThread]
        public static void Main()
        {
            var settings = new Settings();
            ILogger logger = settings.isOutLog() ? new Logging.Logger(settings).GetSessionLogger() : Logging.DummyLogger.DummyInstance;

            // クライアントサービスが起動していなければ起動する
            CheckProcess.CheckClientServiceProcess(logger, true);

            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // With the default shutdown mode, closing the settings dialog, which is the only
            // window, would end the application. In this mode it ends only through Shutdown from
            // the menu.
            this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

            var menu = new Forms.ContextMenuStrip();
            // A new Settings object is built on each click, and ShowDialog blocks the menu handler
            // until the dialog closes.
            menu.Items.Add("設定", null, (sender, args) => new SettingWindow(new Settings()).ShowDialog());
            menu.Items.Add("終了", null, (sender, args) => this.Shutdown());

            this.notifyIcon = new Forms.NotifyIcon
            {
                Icon = Fit.Icons.Resources.configure,
                Text = Constants.C_TASKTRAY_NAME,
                ContextMenuStrip = menu,
                Visible = true
            };
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Disposing the NotifyIcon removes it from the tray, so no stale icon stays after
            // exit.
            this.notifyIcon.Dispose();
            base.OnExit(e);
        }
    }
}
