/*
 * Keeps the service configuration: a fixed list of typed properties read from an INI-style profile
 * file, converted and range-checked, held in memory and mirrored into the inherited log settings.
 * The constructor registers the built-in properties and calls Load, which sends every raw string
 * through SetPropeties, CheckValue, parsing by type and finally the object-typed SetProperty that
 * stores it. GetProperty returns only values that got through that path and throws otherwise.
 * SetMergeSettings applies a flat key:value update string the same way and rewrites the settings
 * file through Save. SetTraymap writes printer tray entries to a separate profile file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Fit.Windows.Client.Util;
using Fit.Windows.Client.Logging;
using Module.Logging;
using Module.Data;

namespace Module.Setting
{
    public class Settings : Fit.Windows.Client.Logging.LogSettings
    {
        /// <summary>
        /// Static, so every instance shares the path given to the most recently constructed
        /// Settings; Load, SetMergeSettings and Save all read it.
        /// </summary>
        public static string SettingFileName { get; private set; }

        #region property 
        /// <summary>
        /// Keyed by Key() alone, so two properties with the same key in different sections cannot
        /// both be registered, because Dictionary.Add would throw.
        /// </summary>
        private Dictionary<String, IProperty> PropertyKeyMap; //プロパティのCollection(配列的に使う)
        /// <summary>
        /// Registration order; SetPropeties and SaveProperties walk this list, so it fixes the
        /// order in which values are applied and written.
        /// </summary>
        private List<IProperty> PropertyOrder; //プロパティを順番に保持するCollenction
        /// <summary>
        /// Holds only values that passed the type check; a property missing here makes GetProperty
        /// throw.
        /// </summary>
        private Dictionary<IProperty, Object> Properties; //プロパティと値を紐づけるCollection

        #endregion

        #region init & build

        //コンストラクタ-----------------------------------------
        public Settings()
            : this(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Constants.C_DEFAULT_CONFIG))
        {
        }
        /// <summary>
        /// The collections must exist before registration, and registration must come before Load,
        /// because Load reads only registered keys. During this first Load no log level is stored
        /// yet, so isOutLog returns false and any logging goes to the dummy logger.
        /// </summary>
        public Settings(String settingFileName)
        {
            Settings.SettingFileName = settingFileName;

            PropertyKeyMap = new Dictionary<String, IProperty>();
            PropertyOrder = new List<IProperty>();
            Properties = new Dictionary<IProperty, Object>();

            AddProperties(BuiltinProperties());

            Load();
        }
        #endregion

        /// <summary>
        /// Log level and folder come first, so while a batch is applied the new log settings are
        /// already in place when CheckValue reports later invalid values.
        /// </summary>
        private List<IProperty> BuiltinProperties()
        {
            return new List<IProperty>
            {
                Constants.C_PROPERTY_LOG_LEVEL,
                Constants.C_PROPERTY_LOG_FOLDER,
                Constants.C_PROPERTY_PORT_NO,
                Constants.C_PROPERTY_SSL_PORT_NO,
                Constants.C_PROPERTY_DEFAULT_EMF_TRAY_MODE,
                Constants.C_PROPERTY_CACHE_MODE,
                Constants.C_PROPERTY_CACHE_TIME,
                Constants.C_PROPERTY_RESOLUTION,
                Constants.C_PROPERTY_INTERPOLATION_MODE,
                Constants.C_PROPERTY_SMOOTHING_MODE,
                Constants.C_PROPERTY_UPDATE_CONFIG_MODE,
                Constants.C_PROPERTY_LOG_SAVE_DAY,
                Constants.C_PROPERTY_OUT_PREVIEW_IMAGE
            };
        }

        #region Setter/Getter
        /// <summary>
        /// Resolves the log directory: the trimmed, absolute LogFolder if it can be written or
        /// created, otherwise a logs folder beside the application directory. Example: with base
        /// directory C:\App\bin\, the first GetDirectoryName gives C:\App\bin and the second gives
        /// C:\App, so the result is C:\App\logs; that fallback is neither checked nor created here.
        /// </summary>
        public string GetLogPath()
        {
            string logFolder = LogFolder;
            try
            {
                if (!String.IsNullOrEmpty(LogFolder))
                {
                    DirectoryInfo dinfo = new DirectoryInfo(LogFolder.Trim());
                    if (CheckDirectoryPermission(dinfo.FullName))
                    {
                        logFolder = dinfo.FullName;
                    }
                    else
                    {
                        logFolder = "";
                    }
                }
            }
            catch (Exception)
            {
                // A path DirectoryInfo cannot accept, such as one with invalid characters, throws
                // and lands in the fallback below.
                logFolder = "";
            }
            if (String.IsNullOrEmpty(logFolder))
            {
                logFolder = System.AppDomain.CurrentDomain.BaseDirectory;
                logFolder = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(logFolder)), "logs");
            }
            return logFolder;
        }

        /// <summary>
        /// For an existing directory, write access is proven by appending one byte to a probe file
        /// and then deleting it. A missing directory is created instead, so the call has that side
        /// effect. Any failure yields false.
        /// </summary>
        private static bool CheckDirectoryPermission(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    string file = Path.Combine(path, "dummyfile.dmy");
                    using (FileStream filestream = File.Open(file, FileMode.Append))
                    {
                        filestream.WriteByte(0);
                    }
                    if (File.Exists(file))
                    {
                        File.Delete(file);
                    }
                    return true;
                }
                else
                {
                    Directory.CreateDirectory(path);
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public ILogger GetLogger()
        {
            return GetLogger(false);
        }
        /// <summary>
        /// Each call also overwrites LogFolder with the resolved path. It returns the shared dummy
        /// logger unless the stored level enables output, and otherwise builds a new Logger on
        /// every call.
        /// </summary>
        public ILogger GetLogger(bool isLogDelete)
        {
            LogFolder = GetLogPath();
            ILogger logger = DummyLogger.DummyInstance;
            if (isOutLog())
            {
                logger = new Logger(this, isLogDelete);
            }
            return logger;
        }

        /// <summary>
        /// Only DEBUG, INFO and WARN enable output, in any letter case. NONE, unknown text, or a
        /// level not yet stored (GetProperty throws) give false.
        /// </summary>
        public bool isOutLog()
        {
            try
            {
                System.Globalization.CultureInfo cul = System.Globalization.CultureInfo.CurrentCulture;
                switch (GetProperty(Constants.C_PROPERTY_LOG_LEVEL).ToUpper(cul))
                {
                    case ("DEBUG"):
                        return true;
                    case ("INFO"):
                        return true;
                    case ("WARN"):
                        return true;
                    default:
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region setter - Client Service's Original!!

        #region「外側Setter」 - 外側Setter
        private void setLogFolder(String logFolder)
        {
            if (String.IsNullOrEmpty(logFolder))
            {
                //　出力先のFolder名が入力されていない場合はログ出力せず
                LogFolder = "";
                return;
            }
            else
            {
                LogFolder = logFolder;
            }
        }
        private void setLogSaveDay(int logSaveDay)
        {
            if (!Constants.LogSaveDayRange.Validation(logSaveDay))
            {
                LogSaveDay = 0;
            }
            else
            {
                LogSaveDay = logSaveDay;
            }
        }
        /// <summary>
        /// Unknown strings map to None, the same as NONE. Null never arrives here, because
        /// SetProperty rejects null before calling this.
        /// </summary>
        private void setLogLevel(String logLevel)
        {
            switch (logLevel.ToUpper())
            {
                case "NONE":
                    LogLevel = StandardLogger.Level.None;
                    break;
                case "DEBUG":
                    LogLevel = StandardLogger.Level.Debug;
                    break;
                case "WARN":
                    LogLevel = StandardLogger.Level.Warn;
                    break;
                case "INFO":
                    LogLevel = StandardLogger.Level.Info;
                    break;
                default:
                    LogLevel = StandardLogger.Level.None;
                    break;
            }
        }
        #endregion

        #region「コレクション用Setter」 - コレクション用Setter
        /// <summary>
        /// Duplicates are detected by reference, since Property does not override Equals, so
        /// registering the same instance twice does nothing.
        /// </summary>
        private void AddProperty(IProperty property)
        {
            if (!PropertyOrder.Contains(property))
            {
                PropertyOrder.Add(property);
                PropertyKeyMap.Add(property.Key(), property);
            }
        }


        private void AddProperties(ICollection<IProperty> properties)
        {
            foreach (IProperty property in properties)
            {
                AddProperty(property);
            }
        }
        #endregion

        #endregion

        #region GetProperty
        /// <summary>
        /// The cast cannot fail for a stored value, because SetProperty checked that the value is
        /// an instance of T. Throws ArgumentException when no value has ever been stored for the
        /// property, for example before Load.
        /// </summary>
        public T GetProperty<T>(Property<T> property)
        {
            if (Properties.ContainsKey(property))
            {
                return (T)Properties[property];
            }
            throw new ArgumentException("property:" + property + "is not found.");
        }
        /// <summary>
        /// Rejects values of the wrong type, null (IsInstanceOfType(null) is false) and
        /// unregistered properties, returning false with no effect. The three log properties are
        /// first pushed into the inherited LogSettings members, then every accepted value is
        /// stored.
        /// </summary>
        private bool SetProperty(IProperty property, Object value)
        {
            if (property.getValueType().IsInstanceOfType(value) && PropertyKeyMap.ContainsValue(property))
            {
                // 外側
                if (Constants.C_PROPERTY_LOG_FOLDER.Equals(property))
                {
                    setLogFolder((String)value);
                }
                else if (Constants.C_PROPERTY_LOG_LEVEL.Equals(property))
                {
                    setLogLevel((String)value);
                }
                else if (Constants.C_PROPERTY_LOG_SAVE_DAY.Equals(property))
                {
                    setLogSaveDay((int)value);
                }

                // コレクション
                Properties[property] = value;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the raw string by the property's value type after CheckValue. Example: Resolution
        /// "abc" is replaced by CheckValue with "150" and parses to 150. CacheMode "abc" has no
        /// CheckValue case, so int.Parse throws; Load (isDefault true) stores the default 1, while
        /// a merge (isDefault false) rethrows. bool.Parse accepts True or false in any case, but
        /// not 1.
        /// </summary>
        private bool SetProperty(IProperty property, String value, bool isDefault)
        {
            Object validatedValue = null;

            value = CheckValue(property, value);

            try
            {
                Type propertyType = property.getValueType();

                if (typeof(Boolean).IsAssignableFrom(propertyType))
                {
                    validatedValue = bool.Parse(value);
                }
                else if (typeof(int).IsAssignableFrom(propertyType))
                {
                    validatedValue = int.Parse(value);
                }
                else if (typeof(String).IsAssignableFrom(propertyType))
                {
                    validatedValue = value;
                }

            }
            catch (Exception e)
            {
                // The rethrow reaches SetMergeSettings, which reports UpdateConfig_Error;
                // properties earlier in PropertyOrder have already been applied by then.
                if (!isDefault) { throw e; }
                validatedValue = property.Default();
            }

            // Stays null for a String property given a null string, and for a value type other
            // than bool, int or String, so nothing is stored and false is returned.
            if (validatedValue != null)
            {
                // The inner result is not checked, so this returns true even when the value was
                // rejected there.
                SetProperty(property, validatedValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Range-checks only PortNo, CacheTime, Resolution and LogSaveDay; other keys pass through
        /// unchanged. A value that fails to parse or lies outside its range is logged and replaced
        /// by the text of the default, so LogSaveDay 150 becomes 7 and PortNo 0 becomes 44580.
        /// </summary>
        private string CheckValue(IProperty property, String value)
        {
            string retValue = value;

            try
            {
                switch (property.Key())
                {
                    case ("PortNo"):
                        int val = int.Parse(value);
                        if (!Constants.PortNumberRange.Validation(val))
                        {
                            throw new Exception();
                        }
                        break;
                    case ("CacheTime"):
                        int val2 = int.Parse(value);
                        if (!Constants.CacheTimeRange.Validation(val2))
                        {
                            throw new Exception();
                        }
                        break;
                    case ("Resolution"):
                        int val3 = int.Parse(value);
                        if (!Constants.ResolutionRange.Validation(val3))
                        {
                            throw new Exception();
                        }
                        break;
                    case ("LogSaveDay"):
                        int val4 = int.Parse(value);
                        if (!Constants.LogSaveDayRange.Validation(val4))
                        {
                            throw new Exception();
                        }
                        break;

                    case ("LogFolder"):
                        break;
                }
            }
            catch (Exception)
            {
                GetLogger().Debug(String.Format("{0} is an invalid value :{1}", property.Key(), value));
                retValue = property.Default().ToString();
            }

            return retValue;
        }

        #endregion

        /// <summary>
        /// Applies values in PropertyOrder rather than in the dictionary's order, and logs the
        /// accepted ones only after the whole batch, through a logger built from the new settings.
        /// </summary>
        private void SetPropeties(Dictionary<IProperty, String> properties, bool isDefault, string logContext)
        {
            List<IProperty> l = new List<IProperty>();
            bool isLogOutBefore = isOutLog();
            ILogger nowLogger = GetLogger();
            foreach (IProperty property in PropertyOrder)
            {
                if (properties.ContainsKey(property) && SetProperty(property, properties[property], isDefault))
                {
                    l.Add(property);
                }
            }
            bool isLogOutAfter = isOutLog();
            LogFolder = GetLogPath();
            ILogger logger = GetLogger();
            // When the batch switches logging off, the logger from before the batch is used, so
            // the change itself is still recorded.
            if (isLogOutBefore && !isLogOutAfter)
            {
                logger = nowLogger;
            }
            foreach (IProperty property in l)
            {
                logger.Debug(logContext + " -set property:" + property + "=" + Properties[property]);
            }
        }

        /// <summary>
        /// Returns null for unknown keys; matching is exact and case-sensitive.
        /// </summary>
        private IProperty SearchProperty(String key)
        {
            if (PropertyKeyMap.ContainsKey(key))
            {
                return PropertyKeyMap[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 設定ファイルの読み込み
        /// </summary>
        public void Load()
        {

            // If opening the file throws, this empty profile is read instead and every property
            // goes through the same path with whatever it returns; since isDefault is true, values
            // that fail to parse become defaults.
            WinProfile profile = new WinProfile();
            try
            {
                profile = new WinProfile(SettingFileName);
            }
            catch (Exception)
            {
                //プロテクトによる、ファイルアクセス制限
            }

            Dictionary<IProperty, String> properties = new Dictionary<IProperty, String>();

            foreach (IProperty property in PropertyKeyMap.Values)
            {
                String value = profile.GetProperty(property.Section(), property.Key());

                properties.Add(property, value);
            }
            SetPropeties(properties, true, "Load");
        }

        #region 独自関数群(main含む) - Client Service's Original!
        /// <summary>
        /// 設定値の更新処理及びDeviceController側設定ファイルへの書き込み処理
        /// </summary>
        /// <param name="settings">設定値の更新値</param>
        /// <returns></returns>
        public ResponseData SetMergeSettings(String settings, ILogger logger)
        {
            string logContext = "SetMergeSettings";
            // Success is returned unchanged when UpdateConfigMode is 0 or when the merge
            // completes.
            ResponseData ret = new ResponseData { status = StatusCode.Success };

            //書き込みオフの場合はここで処理抜け
            if (GetProperty(Constants.C_PROPERTY_UPDATE_CONFIG_MODE) == 0)
            {
                logger.Debug("not update client configfile [UpdateConfigMode=0]");
                return ret;
            }
            try
            {
                // All braces and double quotes are stripped, then pairs are split on commas and
                // each pair at its first colon. Example: {"PortNo":"8080","LogLevel":"DEBUG"}
                // becomes PortNo:8080,LogLevel:DEBUG, giving PortNo=8080 and LogLevel=DEBUG. A
                // value containing a comma is cut apart, and a segment with no colon (an empty
                // object also yields one) makes Substring throw, which is reported as
                // UpdateConfig_Error.
                string str = settings.Replace("{", "").Replace("}", "").Replace("\"","");
                Char c1 = ',';
                Char c2 = ':';
                string[] sets = str.Split(c1);

                Dictionary<IProperty, String> properties = new Dictionary<IProperty, String>();
                for (int i = 0; i < sets.Length; i++)
                {
                    int num = sets[i].IndexOf(c2);
                    string key = sets[i].Substring(0, num);
                    string value = sets[i].Substring(num + 1);
                    IProperty property = SearchProperty(key);

                    if (property != null)
                    {
                        // A key repeated in the input makes Add throw, which ends the merge with
                        // UpdateConfig_Error.
                        properties.Add(property, value);
                    }
                    else
                    {
                        logger.Debug(String.Format("key[{0}] not found", key));
                    }
                }
                // Applied with isDefault false, so an unparsable value aborts the merge here,
                // before anything is saved.
                SetPropeties(properties, false, logContext);

                WinProfile profile = new WinProfile();
                // Unlike Load, a failure to open the file is not caught locally and becomes
                // UpdateConfig_Error.
                profile = new WinProfile(SettingFileName);
                // Keys absent from the request are copied from the current file so the rewrite
                // keeps them; empty values are dropped, except for LogFolder, which is kept even
                // when empty.
                foreach (IProperty property in PropertyKeyMap.Values)
                {
                    if (!properties.ContainsKey(property))
                    {
                        String value = profile.GetProperty(property.Section(), property.Key());
                        if (!String.IsNullOrEmpty(value) || property.Key().Equals("LogFolder"))
                        {
                            properties.Add(property, value);
                        }
                    }
                }

                // Save starts from a new profile, so the file receives only the entries in this
                // dictionary.
                Save(logContext, properties);

            }
            catch (Exception e)
            {
                logger.Warn(String.Format(logContext+" - error:{0}", e));
                ret.status = StatusCode.UpdateConfig_Error;
                ret.statusmessage = e.Message;
            }
            return ret;
        }
        /// <summary>
        /// Returns false only for null, which is then neither written nor logged.
        /// </summary>
        private bool SaveProperty(WinProfile profile, IProperty property, Object value)
        {
            //対象判断用
            if (value == null)
            {
                return false;
            }
            if (value is Boolean)
            {
                profile.SetProperty(property.Section(), property.Key(), (Boolean)value);
            }
            else if (value is int)
            {
                profile.SetProperty(property.Section(), property.Key(), (int)value);
            }
            else if (value is String)
            {
                profile.SetProperty(property.Section(), property.Key(), (String)value);
            }
            return true;
        }

        /// <summary>
        /// The dictionary holds strings, so only the String branch of SaveProperty is reached from
        /// here, and the text written is the raw input rather than the converted value held in
        /// Properties.
        /// </summary>
        private void SaveProperties(WinProfile profile, string logContext, Dictionary<IProperty, String> properties)
        {
            foreach (IProperty property in PropertyOrder)
            {
                ILogger logger;
                if (properties.ContainsKey(property))
                {
                    Object value = properties[property];
                    if (SaveProperty(profile, property, value))
                    {
                        // After LogSaveDay is written, the logger is built with isLogDelete true;
                        // every other entry uses GetLogger().
                        if (property.Key().Equals("LogSaveDay"))
                        {
                            logger = GetLogger(true);
                        }
                        else
                        {
                            logger = GetLogger();
                        }
                        logger.Debug(logContext + " -save property:" + property + "=" + value);
                    }
                }
            }
        }

        public void Save(string logContext ,Dictionary<IProperty, String> properties)
        {

            WinProfile profile = new WinProfile();

            SaveProperties(profile,  logContext , properties);

            profile.IsNull = true;

            profile.Store(SettingFileName);
        }

        /// <summary>
        /// Traymapファイル更新処理
        /// </summary>
        /// <param name="traymap">トレイマップ値</param>
        /// <returns></returns>
        public ResponseData SetTraymap(String traymap, ILogger logger)
        {
            ResponseData ret = new ResponseData { status = StatusCode.Success };


            try
            {
                //traymap.iniがローカルに無ければ作る(更新時気にしない。)
                String mapPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "traymap.ini");
                if (!File.Exists(mapPath)) { using (File.Create(mapPath)) { } }

                WinProfile profile = new WinProfile(mapPath);
                Char c1 = ',';
                Char c2 = ':';

                string str = traymap.Replace("\"", "");
                // Expects {"Printer":{"k":"v",...},...}, or such objects joined by ",". The outer
                // braces are stripped, then entries are split on "},{" or "},"; the braces an
                // entry keeps are removed next.
                str = str.Substring(1, str.Length - 2);
                // Example: {"P1":{"a":"1","b":"2"},"P2":{"c":"3"}} becomes P1:{a:1,b:2},P2:{c:3}
                // once quotes and the outer braces are gone, and splits into P1:{a:1,b:2 and
                // P2:{c:3}.
                string[] trays = str.Split(new[] { "},{", "}," }, StringSplitOptions.None);

                for (int i = 0; i < trays.Length; i++)
                {
                    // The printer name is everything before the first colon and becomes the
                    // profile section; a segment with no colon makes Substring throw, which
                    // returns UpdateTraymap_Error.
                    int num = trays[i].IndexOf(c2);
                    //親のKey
                    string key = trays[i].Substring(0, num);
                    //子要素Query
                    string value = trays[i].Substring(num + 1);
                    // Removes the inner braces: the leading '{' and, on the last entry or on
                    // joined objects, the trailing '}'.
                    value = value.TrimStart('{').TrimEnd('}');

                    //子要素のQueryから、子要素をkeyValueへ分割
                    string[] bins = value.Split(c1);
                    for (int j = 0; j < bins.Length; j++)
                    {
                        num = bins[j].IndexOf(c2);
                        string key2 = bins[j].Substring(0, num);
                        string value2 = bins[j].Substring(num + 1);
                        // Each inner pair is written as key2=value2 under section key; in the
                        // example above, section P1 gets a=1 and b=2.
                        profile.SetProperty(key, key2, value2);
                        logger.Debug(String.Format("set Traymap.ini Printer=[{0}] [{1}={2}]", key, key2, value2));
                    }
                }
                profile.IsNull = true;
                profile.Store(mapPath);
            }
            catch (Exception e)
            {
                logger.Warn(String.Format("SetTraymap error:{0}", e));
                ret.status = StatusCode.UpdateTraymap_Error;
                ret.statusmessage = e.Message;
            }
            return ret;
        }

    }

        #endregion
}
