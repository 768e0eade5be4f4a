/*
 * Settings dialog that shows the saved Settings in its controls, checks the user's edits and
 * applies them. On OK, the values are checked and confirmed, then written into one JSON-like text
 * of quoted key/value pairs and compared with the saved values. If the SSL port changed, an
 * external certificate tool rebinds it first. When the client service process is running, the text
 * is posted to its local /config endpoint before being merged into the config file; otherwise it
 * is merged directly. The resulting code 0, 1, 2 or -1 decides which message is shown and whether
 * the window closes.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using Fit.Icons;
using Fit.Windows.Client.Logging;
using Fit.Windows.Client.Util;
using Fit.Windows.Markup;
using Module;
using Module.Data;
using Module.Setting;
using TaskTray.Util;
using Forms = System.Windows.Forms;

namespace TaskTray.UI
{
    /// <summary>
    /// SettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindow : System.Windows.Window
    {
        #region フィールド

        /// <summary>
        /// Assigned only by the constructor that takes Settings; the whole OK path reads it, so the
        /// window must be created through that constructor before OK is used.
        /// </summary>
        private Settings Settings;

        #endregion

        #region プロパティ

        public string SettingValue { get; set; }

        #endregion

        #region コンストラクタ

        public SettingWindow()
        {
            InitializeComponent();
            this.SettingValue = "";

            // アイコン設定
            this.Icon = IconConverter.GetImageFromIcon(Fit.Icons.Resources.configure, 16);

            // バージョン情報表示
            Assembly assembly = Assembly.GetEntryAssembly();
            // The version label shows the file version from the entry assembly's
            // AssemblyFileVersionAttribute; if no such attribute is present, the label stays
            // empty.
            object[] objs = null;
            StringBuilder version = new StringBuilder();
            objs = assembly.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), false);
            if (objs != null && 0 < objs.Length)
            {
                version.Append(((AssemblyFileVersionAttribute)objs[0]).Version);
            }
            this.lblVersion.Content = version.ToString();
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls and the version label
        /// exist before SetValues fills them from the settings.
        /// </summary>
        public SettingWindow(Settings settings) : this()
        {
            this.Settings = settings;
            // テキストボックスに設定
            this.SetValues(settings);
        }

        #endregion

        #region イベントハンドラ

        /// <summary>
        /// Puts the caret in the port field when the window opens.
        /// </summary>
        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.PortNumber.Focus();
        }

        /// <summary>
        /// OKボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Validation shows its own error message and focuses the first bad control, so a
            // failure here just returns and leaves the window open.
            if (!this.Validation())
            {
                return;
            }
            // Nothing is applied unless the user confirms with OK.
            if (System.Windows.MessageBox.Show(Properties.Resources.Message_ConfirmSettingUpdate,
                Properties.Resources.WindowTitle_Confirm,
                System.Windows.MessageBoxButton.OKCancel,
                System.Windows.MessageBoxImage.Asterisk) == System.Windows.MessageBoxResult.OK)
            {
                // 環境設定のパラメータ更新モード
                int updateMode = this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_UPDATE_CONFIG_MODE);

                // 変更なしの場合
                if (updateMode == 0)
                {
                    // An update mode of 0 forbids changing the config: the attempt is logged and
                    // reported as a failure, and nothing is sent or saved.
                    this.GetLogger(this.Settings, false).Debug("not update client configfile [UpdateConfigMode=0]");
                    System.Windows.MessageBox.Show(Properties.Resources.Message_UpdateFaild,
                                                            Properties.Resources.WindowTitle_Error,
                                                            System.Windows.MessageBoxButton.OK,
                                                            System.Windows.MessageBoxImage.Hand);

                    return;
                }

                // 環境設定更新
                int result = await SetProperty();
                // SetProperty returns 0 when nothing changed, 1 when a save succeeded with a port
                // change or after a post to the running service, 2 when a save succeeded with only
                // other changes, and -1 when a change could not be applied. Only -1 keeps the
                // window open.
                switch (result)
                {
                    case 0:
                        {
                            // Nothing changed, so the window closes without a message.
                            this.Close();
                        }
                        break;
                    // スライド再起動
                    case 1:
                        {
                            System.Windows.MessageBox.Show(Properties.Resources.Message_UpdateSucceededRestart,
                                                     Properties.Resources.WindowTitle_Info,
                                                     System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.Asterisk);
                            this.Close();
                        }
                        break;
                    // 継続
                    case 2:
                        {
                            System.Windows.MessageBox.Show(Properties.Resources.Message_UpdateSucceeded,
                                                     Properties.Resources.WindowTitle_Info,
                                                     System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.Asterisk);
                            this.Close();
                        }
                        break;
                    // 失敗
                    case -1:
                        {
                            // The window stays open so the user can try again or cancel.
                            System.Windows.MessageBox.Show(Properties.Resources.Message_UpdateFaild,
                                                     Properties.Resources.WindowTitle_Error,
                                                     System.Windows.MessageBoxButton.OK,
                                                     System.Windows.MessageBoxImage.Hand);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes without saving; nothing typed into the controls is written back.
            this.Close();
        }

        /// <summary>
        /// フォルダ選択ボタン押下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LogFolderSelect_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Forms.FolderBrowserDialog dialog = new Forms.FolderBrowserDialog();
            // The folder browser starts at the current text, or at the application's base
            // directory when the field is empty; the field changes only when the user confirms
            // with OK.
            dialog.SelectedPath = !string.IsNullOrEmpty(this.LogFolder.Text) ? this.LogFolder.Text : AppDomain.CurrentDomain.BaseDirectory;

            if (dialog.ShowDialog() == Forms.DialogResult.OK)
            {
                this.LogFolder.Text = dialog.SelectedPath;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 設定値表示
        /// </summary>
        /// <param name="settings"></param>
        private void SetValues(Settings settings)
        {
            // Port番号
            this.PortNumber.Value = settings.GetProperty<int>(Module.Constants.C_PROPERTY_PORT_NO);
            // SSLPort番号
            this.SSLPortNumber.Value = settings.GetProperty<int>(Module.Constants.C_PROPERTY_SSL_PORT_NO);
            // TASK TRAY の起動形態
            var defaultEmfTrayMode = DefaultEmfTrayMode1;
            // Stored tray modes 0, 1 and 2 select the first, second and third item; any other
            // value keeps the first item selected.
            switch (settings.GetProperty<int>(Module.Constants.C_PROPERTY_DEFAULT_EMF_TRAY_MODE))
            {
                case 0:
                    defaultEmfTrayMode = this.DefaultEmfTrayMode1;
                    break;
                case 1:
                    defaultEmfTrayMode = this.DefaultEmfTrayMode2;
                    break;
                case 2:
                    defaultEmfTrayMode = this.DefaultEmfTrayMode3;
                    break;
                default:
                    break;
            }
            DefaultEmfTrayMode.SelectedItem = defaultEmfTrayMode;
            // キャッシュ方式
            var cacheMode = CacheModeMemory;
            // Any stored value other than the two CacheMode enum values leaves the memory item
            // selected.
            switch (settings.GetProperty<int>(Module.Constants.C_PROPERTY_CACHE_MODE))
            {
                case (int)Module.Data.CacheMode.MemoryCache:
                    cacheMode = CacheModeMemory;
                    break;
                case (int)Module.Data.CacheMode.FileCache:
                    cacheMode = CacheModeFile;
                    break;
                default:
                    break;
            }
            CacheMode.SelectedItem = cacheMode;
            // キャッシュ時間
            CacheTime.Value = settings.GetProperty<int>(Module.Constants.C_PROPERTY_CACHE_TIME);
            // 変換解像度
            Resolution.Value = settings.GetProperty<int>(Module.Constants.C_PROPERTY_RESOLUTION);

            // ログ出力形式
            var logLevel = LogLevelNone;
            // Debug, Info and Warn each select their own item; every other level is shown as None.
            switch (settings.LogLevel)
            {
                case StandardLogger.Level.Debug:
                    logLevel = LogLevelDebug;
                    break;
                case StandardLogger.Level.Info:
                    logLevel = LogLevelInfo;
                    break;
                case StandardLogger.Level.Warn:
                    logLevel = LogLevelWarn;
                    break;
                default:
                    break;
            }
            LogLevel.SelectedItem = logLevel;
            // ログ保存期間
            LogSaveDays.Value = settings.GetProperty<int>(Module.Constants.C_PROPERTY_LOG_SAVE_DAY);
            // ログフォルダ
            LogFolder.Text = settings.GetLogPath();
        }


        /// <summary>
        /// Builds the request text, works out which fields differ from the saved settings and
        /// applies the changes. changeValue marks any difference. changeRestartValue marks a port
        /// or SSL port difference, or a successful save after a post to the running service.
        /// </summary>
        private async Task<int> SetProperty()
        {
            ILogger logger = this.GetLogger(this.Settings, false);
            logger.Debug("config file update - start");

            // These are filled only when the SSL port differs, so UpdateSSLPort receives the old
            // and new numbers.
            bool requestUpdateSslPort = false;
            string beforeFirstPortNumber = "";
            string afterFirstPortNumber = "";

            bool changeRestartValue = false;
            bool changeValue = false;

            int resultNo;

            // Each field is added as "key":"value" through GetTempValue, followed by a comma. For
            // example, port 8080 under key K gives {"K":"8080", and the last field closes the text
            // with a brace.
            string temp = "{";

            // Port番号
            string key = Module.Constants.C_PROPERTY_PORT_NO.Key();
            string resultT = this.PortNumber.Value.ToString();
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            // A port change counts both as a restart-relevant change and as a general change.
            if (this.PortNumber.Value != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_PORT_NO))
            {
                changeRestartValue = true;
                changeValue = true;
            }

            // SSLPort番号
            key = Module.Constants.C_PROPERTY_SSL_PORT_NO.Key();
            resultT = this.SSLPortNumber.Value.ToString();
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (this.SSLPortNumber.Value != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_SSL_PORT_NO))
            {
                requestUpdateSslPort = true;
                // The old SSL port comes from the saved settings and the new one from the control.
                beforeFirstPortNumber = this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_SSL_PORT_NO).ToString();
                afterFirstPortNumber = this.SSLPortNumber.Value.ToString();
                changeRestartValue = true;
                changeValue = true;
            }

            // TASK TRAY の起動形態
            key = Module.Constants.C_PROPERTY_DEFAULT_EMF_TRAY_MODE.Key();
            // The selected item is mapped back to 0, 1 or 2, the reverse of SetValues; anything
            // other than the second or third item is written as 0.
            if (DefaultEmfTrayMode.SelectedItem == DefaultEmfTrayMode3)
            {
                resultT = "2";
                resultNo = 2;
            }
            else if (DefaultEmfTrayMode.SelectedItem == DefaultEmfTrayMode2)
            {
                resultT = "1";
                resultNo = 1;
            }
            else
            {
                resultT = "0";
                resultNo = 0;
            }
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (resultNo != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_DEFAULT_EMF_TRAY_MODE))
            {
                changeValue = true;
            }

            // キャッシュ方式
            key = Module.Constants.C_PROPERTY_CACHE_MODE.Key();
            // The text written is the fixed string "2" for file cache and "1" otherwise, while the
            // change check compares against the CacheMode enum values.
            if (CacheMode.SelectedItem == CacheModeFile)
            {
                resultT = "2";
                resultNo = (int)Module.Data.CacheMode.FileCache;
            }
            else
            {
                resultT = "1";
                resultNo = (int)Module.Data.CacheMode.MemoryCache;
            }
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (resultNo != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_CACHE_MODE))
            {
                changeValue = true;
            }

            // キャッシュ時間
            key = Module.Constants.C_PROPERTY_CACHE_TIME.Key();
            resultT = this.CacheTime.Value.ToString();
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (this.CacheTime.Value != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_CACHE_TIME))
            {
                changeValue = true;
            }

            // 変換解像度
            key = Module.Constants.C_PROPERTY_RESOLUTION.Key();
            resultT = this.Resolution.Value.ToString();
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (this.Resolution.Value != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_RESOLUTION))
            {
                changeValue = true;
            }
            
            // ログ出力形式
            key = Module.Constants.C_PROPERTY_LOG_LEVEL.Key();
            // The level is written as one of the strings DEBUG, INFO, WARN or NONE, and compared
            // case-sensitively with the saved log level string.
            if (LogLevel.SelectedItem == LogLevelDebug)
            {
                resultT = "DEBUG";
            }
            else if (LogLevel.SelectedItem == LogLevelInfo)
            {
                resultT = "INFO";
            }
            else if (LogLevel.SelectedItem == LogLevelWarn)
            {
                resultT = "WARN";
            }
            else
            {
                resultT = "NONE";
            }
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (!resultT.Equals(this.Settings.GetProperty<string>(Module.Constants.C_PROPERTY_LOG_LEVEL)))
            {
                changeValue = true;
            }

            // ログ保存期間
            key = Module.Constants.C_PROPERTY_LOG_SAVE_DAY.Key();
            resultT = this.LogSaveDays.Value.ToString();
            temp = this.GetTempValue(temp, key, resultT);
            temp += ",";
            if (this.LogSaveDays.Value != this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_LOG_SAVE_DAY))
            {
                changeValue = true;
            }

            // ログフォルダ
            key = Module.Constants.C_PROPERTY_LOG_FOLDER.Key();
            resultT = LogFolder.Text;
            temp = this.GetTempValue(temp, key, resultT);
            // The log folder is the last field, so a brace closes the text instead of a comma; the
            // folder text is inserted exactly as typed.
            temp += "}";
            if (!this.LogFolder.Text.Equals(this.Settings.GetProperty<string>(Module.Constants.C_PROPERTY_LOG_FOLDER)))
            {
                changeValue = true;
            }

            // リクエストテキスト
            logger.Debug(String.Format("update value :{0}", temp));

            // update stays -1 unless a post or a merge succeeds, so a failed SSL rebind or a
            // failed save leaves it negative.
            int update = -1;
            if (changeValue)
            {
                // 既存のポートでサーバ証明書をバインドしているか
                int portCheckRet = 1;
                // portCheckRet starts at 1, so an unchanged SSL port skips the rebind and goes on.
                // When the rebind runs, its exit code must be positive, so an exit code of 0 or
                // the -1 error result stops everything after it.
                if (requestUpdateSslPort)
                {
                    // 既存ポートのバインドを解除し、新しいポートへバインドする
                    portCheckRet = UpdateSSLPort(beforeFirstPortNumber, afterFirstPortNumber);
                }

                // 新しいポートへのバインドに成功した場合、
                if (0 < portCheckRet)
                {
                    /* クライアントがアクセスするポートの変更は、
                       SDPクライアントサービス起動中のみPost処理を受けるため、
                       ポート関係やSSLポートを含むすべてのパラメータが同一のPostで処理される。
                       このため、ポート関連の設定を単体でせず、すべてのパラメータに設定し、
                       変更の場合は、他のパラメータ同様に保存するものとする */
                    // クライアントサービスが起動しているか
                    if (CheckProcess.CheckClientServiceProcess(logger, false))
                    {
                        // クライアントサービスへリクエストをPostする
                        update = await UpdateConfigAsync(temp);
                        if (update == 0)
                        {
                            // コンフィグファイルに保存
                            if (this.Settings.SetMergeSettings(temp, logger).status == StatusCode.Success)
                            {
                                // A successful merge after the post is reported as a
                                // restart-relevant update.
                                update = 1;
                                changeRestartValue = true;
                            }
                        }
                    }
                    else
                    {
                        // オプションのパラメータをコンフィグファイルに保存
                        if (this.Settings.SetMergeSettings(temp, logger).status == StatusCode.Success)
                        {
                            // With the service not running, the text is only merged into the
                            // config file, and a successful merge counts as an update.
                            update = 1;
                        }
                    }
                }
            }

            // The outcome is reduced to one code. For example, a changed cache time merged while
            // the service is stopped gives update 1, changeRestartValue false and changeValue
            // true, so the result is 2.
            bool flag = update > 0;
            int returnValue = 0;
            if (flag && changeRestartValue)
            {
                returnValue = 1;
            }
            else if (flag && changeValue)
            {
                returnValue = 2;
            }
            else if (!flag && changeValue)
            {
                returnValue = -1;
            }
            else
            {
                returnValue = 0;
            }
            // 更新結果からロガー取得
            logger = this.GetLogger(this.Settings, flag);
            // The logger is fetched again with isLogDelete set to whether the update succeeded, so
            // old log files can be deleted only after a successful update, and only when the file
            // Logger is in use.
            logger.Debug(String.Format("config file update - end status:{0}", returnValue));

            return returnValue;
        }

        /// <summary>
        /// UpdateConfig
        /// </summary>
        /// <param name="temp"></param>
        /// <returns></returns>
        private async Task<int> UpdateConfigAsync(string temp)
        {
            // Returns 1 when the service's reply has a status entry of 0. Returns -1 for another
            // status, for a reply with no status entry, or for any non-HTTP error. Returns 0 when
            // HttpClient throws an HttpRequestException.
            string[] parms;
            string key;
            string afterChageText;
            int sep;

            try
            {
                // The URL uses the port from the saved settings, not the value being edited, so
                // the request goes to the port saved before this update.
                string portNumber = this.Settings.GetProperty<int>(Module.Constants.C_PROPERTY_PORT_NO).ToString();
                string requestUrl = "http://localhost:" + portNumber + "/config";

                using (var http = new HttpClient())
                using (var mpfdSendData = new MultipartFormDataContent("Upload----" + DateTime.Now.ToString(CultureInfo.InvariantCulture)))
                {
                    // The whole request text is sent as a single multipart part named config,
                    // encoded as UTF-8; the boundary includes the current time in invariant
                    // culture.
                    mpfdSendData.Add(new StreamContent(new MemoryStream(Encoding.UTF8.GetBytes(temp))), "config");
                    using (var res = await http.PostAsync(requestUrl, mpfdSendData))
                    {
                        var resBody = await res.Content.ReadAsStringAsync();

                        // The reply is read by stripping braces and double quotes and splitting on
                        // commas, not by a JSON parser. For example, {"status":"0"} becomes
                        // status:0, which is split at the first colon into key status and value 0
                        // and gives 1.
                        parms = resBody.Replace("{", "").Replace("}", "").Replace("\"", "").Split(',');
                        for (int i = 0; i < parms.Length; i++)
                        {
                            // An entry with no colon makes IndexOf return -1 and Substring throw,
                            // which the general catch turns into -1.
                            sep = parms[i].IndexOf(':');
                            key = parms[i].Substring(0, sep);
                            if ("status".Equals(key))
                            {
                                afterChageText = parms[i].Substring(sep + 1);
                                if ("0".Equals(afterChageText))
                                {
                                    return 1;
                                }
                                else
                                {
                                    return -1;
                                }
                            }
                        }
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // A failure at the HTTP request level is logged only at debug level and returned
                // as 0, which is kept apart from the -1 of other errors.
                this.GetLogger(this.Settings, false).Debug(String.Format("request failed to connect :{0}", e.Message));
                return 0;
            }
            catch (Exception e)
            {
                // Any other exception, including one from reading the reply, is logged with
                // details and falls through to -1.
                var logger = this.GetLogger(this.Settings, false);
                logger.Warn("UpdateConfigAsync error");
                ExceptionLog.detailLog(logger, e);
            }
            // Also reached when the reply has no status entry.
            return -1;
        }



        /// <summary>
        /// ロガー取得
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="isLogDelete"></param>
        /// <returns></returns>
        private ILogger GetLogger(Settings settings, bool isLogDelete)
        {
            // When settings.isOutLog() is true, a new file Logger is created on each call and
            // isLogDelete is passed to its base; otherwise the Settings object's own logger is
            // used and isLogDelete is ignored.
            if (settings.isOutLog())
            {
                return new Logging.Logger(settings, isLogDelete).GetSessionLogger();
            }
            else
            {
                return settings.GetLogger();
            }
        }

        /// <summary>
        /// 一時文字列取得
        /// </summary>
        /// <param name="temp"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private string GetTempValue(string temp, string key, string value)
        {
            // Appends one pair with no separator and no escaping: temp "{", key a and value 1 give
            // {"a":"1".
            return String.Format("{0}\"{1}\":\"{2}\"", temp, key, value);
        }

        /// <summary>
        /// コントロールの値をチェック
        /// </summary>
        /// <returns></returns>
        private bool Validation()
        {
            // Every check runs and adds its message, but errControl keeps only the first failing
            // control, in this order: log folder, port, SSL port, cache time, resolution, log save
            // days.
            Control errControl = null;
            StringBuilder errMessage = new StringBuilder();
            string rangeErrorMessage = "";

            // ログフォルダが指定された場合
            if (!string.IsNullOrEmpty(this.LogFolder.Text))
            {
                // An empty log folder is not checked; a non-empty one fails when building a
                // DirectoryInfo from it throws, and this is reported as an invalid-character
                // message.
                string logPathError = null;

                try
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(this.LogFolder.Text);
                }
                catch (Exception)
                {
                    // The two-character sequence backslash-n in the resource text becomes a real
                    // line break before the folder label is formatted into it.
                    logPathError = string.Format(Properties.Resources.Message_InvalidCharacter.Replace("\\n", Environment.NewLine), Properties.Resources.Text_LogFolder);
                }

                // エラー判定
                if (logPathError != null)
                {
                    errMessage.Append(logPathError);
                    if (errControl == null)
                    {
                        errControl = this.LogFolder;
                    }
                }
            }

            // 指定できるポート番号の範囲外
            if (!Module.Constants.PortNumberRange.Validation((int)this.PortNumber.Value))
            {
                // The check uses the Module.Constants ranges, but the message shows the control's
                // MinValue and MaxValue; with 1 and 100 it reads the range error text, a line
                // break, then " 1~100". Messages are appended with no separator between them.
                rangeErrorMessage = string.Format(Properties.Resources.Message_RangeError + "{0} {1}~{2}", Environment.NewLine,
                                                 this.PortNumber.MinValue, this.PortNumber.MaxValue);
                errMessage.Append(rangeErrorMessage);
                if (errControl == null)
                {
                    errControl = this.PortNumber;
                }
            }
            // 指定できるSSLポート番号の範囲外
            if (!Module.Constants.SSLPortNumberRange.Validation((int)this.SSLPortNumber.Value))
            {
                rangeErrorMessage = string.Format(Properties.Resources.Message_RangeError + "{0} {1}~{2}", Environment.NewLine,
                                                 this.SSLPortNumber.MinValue, this.SSLPortNumber.MaxValue);
                errMessage.Append(rangeErrorMessage);
                if (errControl == null)
                {
                    errControl = this.SSLPortNumber;
                }
            }
            // 指定できるキャッシュ時間の範囲外
            if (!Module.Constants.CacheTimeRange.Validation((int)this.CacheTime.Value))
            {
                rangeErrorMessage = string.Format(Properties.Resources.Message_RangeError + "{0} {1}~{2}", Environment.NewLine,
                                                 this.CacheTime.MinValue, this.CacheTime.MaxValue);
                errMessage.Append(rangeErrorMessage);
                if (errControl == null)
                {
                    errControl = this.CacheTime;
                }
            }

            // 指定できる変換解像度の範囲外
            if (!Module.Constants.ResolutionRange.Validation((int)this.Resolution.Value))
            {
                rangeErrorMessage = string.Format(Properties.Resources.Message_RangeError + "{0} {1}~{2}", Environment.NewLine,
                                                 this.Resolution.MinValue, this.Resolution.MaxValue);
                errMessage.Append(rangeErrorMessage);
                if (errControl == null)
                {
                    errControl = this.Resolution;
                }
            }

            // 指定できるログ保存期間の範囲外
            if (!Module.Constants.LogSaveDayRange.Validation((int)this.LogSaveDays.Value))
            {
                rangeErrorMessage = string.Format(Properties.Resources.Message_RangeError + "{0} {1}~{2}", Environment.NewLine,
                                                 this.LogSaveDays.MinValue, this.LogSaveDays.MaxValue);
                errMessage.Append(rangeErrorMessage);
                if (errControl == null)
                {
                    errControl = this.LogSaveDays;
                }
            }

            // エラー発生
            if (errMessage.Length > 0)
            {
                System.Windows.MessageBox.Show(errMessage.ToString(),
                                                 Properties.Resources.WindowTitle_Error,
                                                 System.Windows.MessageBoxButton.OK,
                                                 System.Windows.MessageBoxImage.Hand);
            }

            if (errControl != null)
            {
                errControl.Focus();
            }

            // True only when no message was collected; otherwise the message box and the focus
            // move have already happened.
            return errMessage.Length == 0;
        }

        /// <summary>
        /// SSLバインド処理
        /// </summary>
        /// <param name="beforePortNumber"></param>
        /// <param name="afterPortNumber"></param>
        /// <returns></returns>
        private int UpdateSSLPort(string beforePortNumber, string afterPortNumber)
        {
            // Runs SetUpWACertificate.exe from the application's base directory with the arguments
            // Update, old port and new port, for example "Update 443 8443". Returns the tool's
            // exit code, or -1 if the start fails, the run times out or anything else throws.
            ILogger logger = this.GetLogger(this.Settings, false);
            logger.Debug("UpdateSSLPort - start");

            try
            {
                // Exitコード
                int returnCode = 0;

                // プロセス実行準備
                // コマンドパス
                string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SetUpWACertificate.exe");
                // コマンドライン引数
                string arguments = String.Format("{0} {1} {2}", "Update", beforePortNumber, afterPortNumber);
                logger.Debug(String.Format("command line: {0} {1}", fileName, arguments));
                ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
                startInfo.CreateNoWindow = true;
                // The RunAs verb asks for an elevated start; if the start fails, the exception is
                // caught below and -1 is returned.
                startInfo.Verb = "RunAs";

                // タイムアウト時間を設定 (5分)
                var timeout = TimeSpan.FromMinutes(5d);

                // プロセス実行
                using (var process = Process.Start(startInfo))
                {
                    // タイムアウト判定
                    if (!process.WaitForExit((int)timeout.TotalMilliseconds))
                    {
                        // 処理中のプロセスを強制終了する
                        this.SetUpWACertificateDispose();

                        // 例外
                        throw new Exception("UpdateSSLPort TimeOut.");
                    }

                    // Reached only when the tool exits within five minutes (300000 ms). On
                    // timeout, the tool is first told over its named pipe to shut down, and the
                    // thrown exception becomes -1.
                    returnCode = process.ExitCode;
                }

                logger.Debug("UpdateSSLPort - end");
                return returnCode;
            }
            catch (Exception e)
            {
                // Every failure, including the timeout, is logged as a warning and returned as -1,
                // which stops SetProperty from sending or saving anything.
                logger.Warn(String.Format("UpdateSSLPort - error: {0}", e.Message));
                return -1;
            }
        }

        /// <summary>
        /// 証明書調整ツールの強制終了
        /// </summary>
        private void SetUpWACertificateDispose()
        {
            // ワーカープロセスクライアント (名前付きパイプバインディング)
            using (ChannelFactory<Module.ICertificate> cf = new ChannelFactory<Module.ICertificate>(new NetNamedPipeBinding(NetNamedPipeSecurityMode.None)))
            {
                // Opens a WCF channel to the tool's IPC endpoint over a local named pipe with
                // security mode None and asks the tool to end through DisposeExe; the factory is
                // disposed after the call returns.
                string remotingUri = "net.pipe://localhost/SetUpWACertificate/Ipc";
                EndpointAddress address = new EndpointAddress(remotingUri);
                var iFace = cf.CreateChannel(address);
                iFace.DisposeExe();
            }
        }

        #endregion
    }
}
