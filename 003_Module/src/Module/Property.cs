/*
 * Defines typed configuration entries that pair an INI section and key with a default value, the
 * static table of those entries and their numeric limits, and an inclusive integer range check.
 * Property<T> reports its value type through getValueType, so code holding only IProperty can pick
 * a parser and type-check a value before storing it. Default is exposed both typed and as object.
 * Property<T> does not override Equals or GetHashCode, so the static instances in Constants are
 * compared by reference and act as the identities in dictionaries keyed by IProperty.
 */
using System;
using System.Drawing;

namespace Module
{   
    //For ClientService---
    public class Property<T> : IProperty
    {
        private String _Section;
        private String _Key;
        private T _Default;

        public Property(String section, String key, T defaultValue)
        {
            _Section = section;
            _Key = key;
            _Default = defaultValue;
        }

        public String Section()
        {
            return _Section;
        }

        public String Key()
        {
            return _Key;
        }

        public T Default()
        {
            return _Default;
        }

        /// <summary>
        /// Explicit interface implementation boxes the typed default, so code that holds only
        /// IProperty can fall back to it, for example when a stored string fails to parse.
        /// </summary>
        object IProperty.Default()
        {
            return Default();
        }

        /// <summary>
        /// Callers use this type to choose how a raw string is parsed and to check that a value is
        /// an instance of T before it is stored.
        /// </summary>
        public Type getValueType()
        {
            return typeof(T);
        }

        public override string ToString()
        {
            return "[Seciton=" + Section() + "\tKey=" + Key() + "\tDefault=" + Default() + "]";
        }
    }

    public static class Constants
    {
        //設定ファイルの情報
        public const String C_DEFAULT_CONFIG = "SDPClient.ini";
        public const String C_SYSTEM_SECTION = "System";
        public const String C_DEBUG_SECTION = "Debug";

        public const String C_LOGFILE_NAME = "SDPClientService.log";

        public const string C_PREVIEW_IMAGE_DIR = "Image\\";
        public const string C_PREVIEW_IMAGE_EXT = ".png";

        public const string C_BASE64_PNG_PREFIX = "data:image/png;base64,";

        public const string C_BASE_IMAGE = "BaseImage";
        public const string C_PREVIEW_IMAGE = "PreviewImage";


        /// <summary>
        /// Each of these static instances is the key identity for storing and reading its value, so
        /// lookups must pass these same objects, not new Property instances with equal section and
        /// key.
        /// </summary>
        public static readonly Property<int> C_PROPERTY_PORT_NO = new Property<int>(C_SYSTEM_SECTION, "PortNo", 44580); // 既定だとぶつかる可能性がある。
        public static readonly Property<int> C_PROPERTY_SSL_PORT_NO = new Property<int>(C_SYSTEM_SECTION, "SSLPortNo", 44543); // 既定だとぶつかる可能性がある。

        public static readonly Property<int> C_PROPERTY_DEFAULT_EMF_TRAY_MODE = new Property<int>(C_SYSTEM_SECTION, "DefaultEmfTrayMode", 0); //EMFをIJPLで印刷する場合のトレイ指定モード指定

        //キャッシュモードの指定
        public static readonly Property<int> C_PROPERTY_CACHE_MODE = new Property<int>(C_SYSTEM_SECTION, "CacheMode", 1); // 0=キャッシュしない, 1=キャッシュする

        //キャッシュ時間の指定
        public static readonly Property<int> C_PROPERTY_CACHE_TIME = new Property<int>(C_SYSTEM_SECTION, "CacheTime", 30 * 60); 

        //解像度の指定
        public static readonly Property<int> C_PROPERTY_RESOLUTION = new Property<int>(C_SYSTEM_SECTION, "Resolution", 150);

        //出力するBitmapの補完方法指定
        public static readonly Property<int> C_PROPERTY_INTERPOLATION_MODE = new Property<int>(C_SYSTEM_SECTION, "InterpolationMode", 1);
        //出力するBitmapの平滑化方法指定
        public static readonly Property<int> C_PROPERTY_SMOOTHING_MODE = new Property<int>(C_SYSTEM_SECTION, "SmoothingMode", 1);
        public static readonly Property<int> C_PROPERTY_UPDATE_CONFIG_MODE = new Property<int>(C_SYSTEM_SECTION, "UpdateConfigMode", 1); // 0=書き込みない, 1=Input値で書き込む

        //ログの出力先の指定
        public static readonly Property<String> C_PROPERTY_LOG_FOLDER = new Property<String>(C_DEBUG_SECTION, "LogFolder", String.Empty);
        //ログレベルの指定
        public static readonly Property<String> C_PROPERTY_LOG_LEVEL = new Property<String>(C_DEBUG_SECTION, "LogLevel", "NONE");
        /// <summary>
        /// Outside LogSaveDayRange, CheckValue falls back to the default 7. setLogSaveDay maps an
        /// out-of-range value to 0, but only if a value gets past CheckValue.
        /// </summary>
        public static readonly Property<int> C_PROPERTY_LOG_SAVE_DAY = new Property<int>(C_DEBUG_SECTION, "LogSaveDay", 7);

        public static readonly Property<bool> C_PROPERTY_OUT_PREVIEW_IMAGE = new Property<bool>(C_DEBUG_SECTION, "OutPreviewImage", false);

        //レンジ指定
        public static Range PortNumberRange = new Range(1, 65535);
        public static Range SSLPortNumberRange = new Range(1, 65535);

        /// <summary>
        /// Upper bound is 30 * 60 * 24 = 43200, twenty-four times the CacheTime default of 1800.
        /// </summary>
        public static Range CacheTimeRange = new Range(0, 30 * 60 * 24);
        public static Range ResolutionRange = new Range(1, 2000);

        public static Range LogSaveDayRange = new Range(0, 100);

    }

    /// <summary>
    /// Closed interval of ints whose bounds are fixed after construction; if MinValue exceeds
    /// MaxValue, Validation returns false for every value.
    /// </summary>
    public class Range
    {
        public int MinValue
        {
            get;
            private set;
        }
        public int MaxValue
        {
            get;
            private set;
        }

        public Range(int minValue, int maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public bool Validation(int value)
        {
            // Inclusive on both ends: with PortNumberRange, 1 and 65535 pass, while 0 and 65536
            // fail.
            return ((this.MinValue) <= value && value <= MaxValue);
        }
    }
}
