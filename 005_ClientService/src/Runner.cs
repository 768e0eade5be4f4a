/*
 * Entry point of the service. It reads settings, chooses a logger, builds the listener addresses
 * from the configured ports, and creates the self-hosted server with the routing dispatcher. After
 * starting the server, it runs the startup chores: temp file cleanup, preview image pruning, and a
 * printer information request sent to the server itself. It then keeps the process alive by
 * polling IsListening once a second, and returns when the server stops.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;

using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;

using Module;
using Module.Logging;
using Module.Setting;

using Router;

namespace ClientService
{
    public sealed class Runner
    {
        public static HttpSelfHostServer Server { get; private set; }

        public static void Main(string[] args)
        {
            /* 設定情報 リソース＋個別設定情報(ini)を取得して設定情報オブジェクトを生成 */
            var settings = new Module.Setting.Settings();

            ILogger defaultLogger;
            // With log output enabled, a session logger is built from the settings; otherwise the
            // logger the settings provide is used.
            if (settings.isOutLog())
            {
                defaultLogger = new Module.Logging.Logger(settings, true).GetSessionLogger();
            }
            else
            {
                defaultLogger = settings.GetLogger();
            }

            LogUtil.VersionInfoLog(defaultLogger);
            LogUtil.FrameworkInfoLog(defaultLogger);

            var baseport = settings.GetProperty<int>(Constants.C_PROPERTY_PORT_NO).ToString();
            var sslport = settings.GetProperty<int>(Constants.C_PROPERTY_SSL_PORT_NO).ToString();

            try
            {
                Uri baseAddress = new Uri("http://localhost:" + baseport);
                Uri sslAddress = new Uri("https://localhost:" + sslport);

                var config = new HttpConfigration(baseAddress, sslAddress);
                var dispatcher = RoutingHandler.GetInstance(settings);
                Server = new HttpSelfHostServer(config, dispatcher);
                // Launch is async void and returns at its first await, so Init starts without
                // waiting for the listener to be running.
                Launch(defaultLogger);
                Init(settings, defaultLogger, baseport);

                bool isContinue = true;
                // The loop exits only when IsListening turns false, for example after CloseAsync
                // or a failed start.
                while (isContinue)
                {
                    Thread.Sleep(1000);
                    if (!Server.IsListening)
                    {
                        // サーバー手動停止などによりサーバー稼働中でなければループから抜ける
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                defaultLogger.Warn("setup HttpListener error");
                ExceptionLog.detailLog(defaultLogger, e);
            }
        }

        /// <summary>
        /// async void lets Main start the server without blocking. Exceptions from OpenAsync are
        /// caught and logged inside its own task.
        /// </summary>
        private static async void Launch(ILogger logger)
        {
            await Server.OpenAsync(logger);
        }

        /// <summary>
        /// API呼び出し前の初期処理を実施
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="logger"></param>
        private static void Init(Settings settings, ILogger logger, string portNo)
        {
            // The first two steps delete local files. The third calls the server's own /printers
            // endpoint over HTTP.
            deleteTempFile(logger);
            deletePreviewImage(settings, logger);
            PrinterInfoInit(logger, portNo);
        }

        /// <summary>
        /// 「svfdirectprint_加算値.png」を一時フォルダから削除
        /// </summary>
        /// <param name="logger"></param>
        private static void deleteTempFile(ILogger logger)
        {
            // GetFileSystemEntries matches both files and directories. Each entry is handled in
            // its own try, so one failed delete does not stop the rest.
            foreach (var file in Directory.GetFileSystemEntries(
                Path.GetTempPath(),
                "svfdirectprint_*"))
            {
                try
                {
                    File.Delete(file);
                    logger.Debug(string.Format("delete temp file [{0}]", file));
                }
                catch (Exception e)
                {
                    logger.Warn(string.Format("failed delete temp file [{0}]", file));
                    ExceptionLog.detailLog(logger, e);
                }
            }
        }

        /// <summary>
        /// 保存期間を過ぎたプレビュー画像の削除
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="logger"></param>
        private static void deletePreviewImage(Settings settings, ILogger logger)
        {
            try
            {
                string logFolder = settings.GetProperty<string>(Constants.C_PROPERTY_LOG_FOLDER);
                if (string.IsNullOrEmpty(logFolder))
                {
                    logFolder = AppDomain.CurrentDomain.BaseDirectory;
                }

                // The trailing backslash makes GetDirectoryName return the Image folder itself.
                // The Exists check therefore tests that folder, and the method returns quietly
                // when it is absent.
                var folderPath = Path.Combine(logFolder, @"Image\");

                if (!Directory.Exists(Path.GetDirectoryName(folderPath)))
                    return; //フォルダがなければ処理を終わる

                var directoryInfo = new DirectoryInfo(folderPath);
                var fileInfos = directoryInfo.GetFiles("*.png");

                if (fileInfos == null)
                {
                    return;
                }

                int saveDay = settings.GetProperty<int>(Constants.C_PROPERTY_LOG_SAVE_DAY);
                DateTime deleteTargetDay;

                // The cutoff is midnight today minus the saved-days setting. With saveDay 3, a run
                // at any time today deletes PNGs created before midnight three days ago.
                deleteTargetDay = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0).AddDays(-saveDay);
                logger.Debug(string.Format("delete target -> [file update time] < '{0}'.", deleteTargetDay));

                foreach (var fileInfo in fileInfos)
                {
                    //作成時刻が「本日」から「保存日数-1」日前より以前のファイルは削除
                    if (fileInfo.CreationTime.CompareTo(deleteTargetDay) < 0)
                    {
                        fileInfo.Delete();
                        logger.Debug(string.Format("'{0}' deleted.", fileInfo.FullName));
                    }
                }
            }
            catch (Exception e)
            {
                logger.Warn(string.Format("failed delete preview image file {0}", e.Message));
                ExceptionLog.detailLog(logger, e);
            }
        }

        /// <summary>
        /// サポート印刷機情報を取得
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="portNo"></param>
        private static async void PrinterInfoInit(ILogger logger, string portNo)
        {
            try
            {
                // Sends the request through the listener just started, on the plain HTTP port, so
                // it goes through the same pipeline as any client call. A failed request is caught
                // and logged below.
                string url = "http://localhost:" + portNo + "/printers" +
                    "?driverName=true&printerResol=true&trayInfo=true";

                using (HttpClient client = new HttpClient())
                using (HttpResponseMessage res = await client.GetAsync(url))
                {
                    string resultJsonString = await res.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                logger.Warn(string.Format("PrinterInfoInit error"));
                ExceptionLog.detailLog(logger, e);
            }
        }
    }
}
