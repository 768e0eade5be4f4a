namespace Fit.Windows.Presentation.Controls.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fit.Windows.Presentation.Controls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon BottomDock {
            get {
                object obj = ResourceManager.GetObject("BottomDock", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon Close {
            get {
                object obj = ResourceManager.GetObject("Close", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon icon_paint {
            get {
                object obj = ResourceManager.GetObject("icon_paint", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   イスケープ不正としてputputString分メッセージをに照会は
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        public static string Information_EscapeString {
            get {
                return ResourceManager.GetString("Information_EscapeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バイトとしてputputString分と述べているinputString 絶対ありません。Multiに照会は
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        public static string Information_MultiByte {
            get {
                return ResourceManager.GetString("Information_MultiByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   絶対ありませんのMultibyteSequenちょうどイスケープ不正としてputputString分メッセージをに照会はは
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        public static string Information_MultiByteEscapeString {
            get {
                return ResourceManager.GetString("Information_MultiByteEscapeString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   減少[レングス]のためにputputString分と述べているinputString 絶対ありません。Rangeが
        ///   抑エラー是の絶対ありませんレングス。putputString分はresizeされます。に照会は
        ///   ローカライズされた文字列を検索します。
        /// </summary>
        public static string Information_RangeError {
            get {
                return ResourceManager.GetString("Information_RangeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon LeftDock {
            get {
                object obj = ResourceManager.GetObject("LeftDock", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon LockPin {
            get {
                object obj = ResourceManager.GetObject("LockPin", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon RightDock {
            get {
                object obj = ResourceManager.GetObject("RightDock", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TabDock {
            get {
                object obj = ResourceManager.GetObject("TabDock", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   青 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Blue {
            get {
                return ResourceManager.GetString("Text_Blue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   取 り 消 し に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Cancel {
            get {
                return ResourceManager.GetString("Text_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ス ペ ク ト ル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ColorSettingDialog {
            get {
                return ResourceManager.GetString("Text_ColorSettingDialog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   金 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Friday {
            get {
                return ResourceManager.GetString("Text_DayName_Friday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Monday {
            get {
                return ResourceManager.GetString("Text_DayName_Monday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   土 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Saturday {
            get {
                return ResourceManager.GetString("Text_DayName_Saturday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   日 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Sunday {
            get {
                return ResourceManager.GetString("Text_DayName_Sunday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   木 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Thursday {
            get {
                return ResourceManager.GetString("Text_DayName_Thursday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   火 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Tuesday {
            get {
                return ResourceManager.GetString("Text_DayName_Tuesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   水 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DayName_Wednesday {
            get {
                return ResourceManager.GetString("Text_DayName_Wednesday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   標 準 の 色 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DefaultColors {
            get {
                return ResourceManager.GetString("Text_DefaultColors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   緑 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Green {
            get {
                return ResourceManager.GetString("Text_Green", resourceCulture);
            }
        }
        
        /// <summary>
        ///   １０月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_1 {
            get {
                return ResourceManager.GetString("Text_Month_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ９月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_10 {
            get {
                return ResourceManager.GetString("Text_Month_10", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ８月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_11 {
            get {
                return ResourceManager.GetString("Text_Month_11", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ７月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_12 {
            get {
                return ResourceManager.GetString("Text_Month_12", resourceCulture);
            }
        }
        
        /// <summary>
        ///   １１月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_2 {
            get {
                return ResourceManager.GetString("Text_Month_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   １２月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_3 {
            get {
                return ResourceManager.GetString("Text_Month_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///    １月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_4 {
            get {
                return ResourceManager.GetString("Text_Month_4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ２月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_5 {
            get {
                return ResourceManager.GetString("Text_Month_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ３月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_6 {
            get {
                return ResourceManager.GetString("Text_Month_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ４月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_7 {
            get {
                return ResourceManager.GetString("Text_Month_7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ５月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_8 {
            get {
                return ResourceManager.GetString("Text_Month_8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ６月 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Month_9 {
            get {
                return ResourceManager.GetString("Text_Month_9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   現 在 の ガ リ ッ シ ュ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Now {
            get {
                return ResourceManager.GetString("Text_Now", resourceCulture);
            }
        }
        
        /// <summary>
        ///   O K に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_OK {
            get {
                return ResourceManager.GetString("Text_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   オ パ ク に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Opacity {
            get {
                return ResourceManager.GetString("Text_Opacity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   そ の 他 の 色... に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_OtherColors {
            get {
                return ResourceManager.GetString("Text_OtherColors", resourceCulture);
            }
        }
        
        /// <summary>
        ///   yyyy年M月dd日 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_RangeDateFormat {
            get {
                return ResourceManager.GetString("Text_RangeDateFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   赤 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Red {
            get {
                return ResourceManager.GetString("Text_Red", resourceCulture);
            }
        }
        
        /// <summary>
        ///   選 択 の 色 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_SelectedColor {
            get {
                return ResourceManager.GetString("Text_SelectedColor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   今 日 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Today {
            get {
                return ResourceManager.GetString("Text_Today", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon TopDock {
            get {
                object obj = ResourceManager.GetObject("TopDock", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon に類似した型のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon UnLockPin {
            get {
                object obj = ResourceManager.GetObject("UnLockPin", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
