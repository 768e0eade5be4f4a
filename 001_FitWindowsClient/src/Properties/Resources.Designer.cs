namespace Fit.Windows.Client.Properties {
    /// <summary>
    ///   指定された型を使用するバインドされた文字列などをルックアップするための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用してリソースから自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して ResGen を
    // 再実行するか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Fit.Windows.Client.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての resource ルックアップの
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
        ///   System.Drawing.Icon 型 (ビットマップ) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon actual_size {
            get {
                object obj = ResourceManager.GetObject("actual_size", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon anti_aliasing {
            get {
                object obj = ResourceManager.GetObject("anti_aliasing", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon close {
            get {
                object obj = ResourceManager.GetObject("close", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   byte[] 型のローカライズされたリソースを検索します。
        /// </summary>
        public static byte[] closedhand {
            get {
                object obj = ResourceManager.GetObject("closedhand", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon delete {
            get {
                object obj = ResourceManager.GetObject("delete", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (ビットマップ) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon edit {
            get {
                object obj = ResourceManager.GetObject("edit", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (ビットマップ) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon effects {
            get {
                object obj = ResourceManager.GetObject("effects", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (ビットマップ) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon find {
            get {
                object obj = ResourceManager.GetObject("find", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   byte[] 型のローカライズされたリソースを検索します。
        /// </summary>
        public static byte[] hand {
            get {
                object obj = ResourceManager.GetObject("hand", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   (ステータス) 終了 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Log_StatusEnd {
            get {
                return ResourceManager.GetString("Log_StatusEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (ステータス) エラー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Log_StatusError {
            get {
                return ResourceManager.GetString("Log_StatusError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (ステータス) 印刷中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Log_StatusPrinting {
            get {
                return ResourceManager.GetString("Log_StatusPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   byte[] 型のローカライズされたリソースを検索します。
        /// </summary>
        public static byte[] openhand {
            get {
                object obj = ResourceManager.GetObject("openhand", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (ビットマップ) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon pageview {
            get {
                object obj = ResourceManager.GetObject("pageview", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon preview {
            get {
                object obj = ResourceManager.GetObject("preview", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon print {
            get {
                object obj = ResourceManager.GetObject("print", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon refresh {
            get {
                object obj = ResourceManager.GetObject("refresh", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   byte[] 型のローカライズされたリソースを検索します。
        /// </summary>
        public static byte[] resize {
            get {
                object obj = ResourceManager.GetObject("resize", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon skip_backward {
            get {
                object obj = ResourceManager.GetObject("skip_backward", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon skip_forward {
            get {
                object obj = ResourceManager.GetObject("skip_forward", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon skip_next {
            get {
                object obj = ResourceManager.GetObject("skip_next", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon skip_previous {
            get {
                object obj = ResourceManager.GetObject("skip_previous", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   (テキスト) すべて に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_All {
            get {
                return ResourceManager.GetString("Text_All", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) アンチエイリアシング表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_AntiAliasing {
            get {
                return ResourceManager.GetString("Text_AntiAliasing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) キャンセル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Cancel {
            get {
                return ResourceManager.GetString("Text_Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 閉じる に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Close {
            get {
                return ResourceManager.GetString("Text_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プレビューを閉じてもよろしいですか? に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_CloseInfo {
            get {
                return ResourceManager.GetString("Text_CloseInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) コメント に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Comment {
            get {
                return ResourceManager.GetString("Text_Comment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 左綴じ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DuplexLeft {
            get {
                return ResourceManager.GetString("Text_DuplexLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 右綴じ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DuplexRight {
            get {
                return ResourceManager.GetString("Text_DuplexRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 上綴じ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_DuplexTop {
            get {
                return ResourceManager.GetString("Text_DuplexTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリンタードライバー固有の機能を有効にする に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_EnableDriverSettings {
            get {
                return ResourceManager.GetString("Text_EnableDriverSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 中断しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ErrorMsg_Aborted {
            get {
                return ResourceManager.GetString("Text_ErrorMsg_Aborted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ページの範囲を正しく指定してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ErrorMsg_PagesRange {
            get {
                return ResourceManager.GetString("Text_ErrorMsg_PagesRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリンター名を正しく指定してください。 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ErrorMsg_PrinterNameInvalid {
            get {
                return ResourceManager.GetString("Text_ErrorMsg_PrinterNameInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリンターの設定に失敗しました に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ErrorMsg_PrintSettings {
            get {
                return ResourceManager.GetString("Text_ErrorMsg_PrintSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ビジー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Busy {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Busy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ドア開 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_DoorOpen {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_DoorOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) エラー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Error {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) アイドル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Idol {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Idol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 初期化 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Initialization {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Initialization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 初期化中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Initializing {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Initializing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 入出力処理中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_IOActive {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_IOActive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 手差し給紙 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_ManualFeed {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_ManualFeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 利用不可 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_NotAvailable {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_NotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) トナーなし に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_NoToner {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_NoToner", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) オフライン に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Offline {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Offline", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) その他 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Other {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) メモリ不足 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_OutOfMemory {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_OutOfMemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 排紙トレイフル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_OutputBinFull {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_OutputBinFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ページ パント に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PagePunt {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PagePunt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 紙詰り に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PaperJam {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PaperJam", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 紙切れ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PaperOut {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PaperOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 用紙問題 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PaperProblem {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PaperProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 一時停止中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Paused {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Paused", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 削除待ち に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PendingDeletion {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PendingDeletion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 省電力モード に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_PowerSave {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_PowerSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 解像中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Printing {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Printing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 処理中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Processing {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Processing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 待機中 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Ready {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) サーバー状態不明 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_ServerUnknown {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_ServerUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリント中断  に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_StoppedPrinting {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_StoppedPrinting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) トナー容量少 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_TonerLow {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_TonerLow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 状態不明 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Unknown {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 操作サンプル に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_UserIntervention {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_UserIntervention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ウェイティング に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_Waiting {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_Waiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ウォーミング に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ExPrinterStatus_WarmingUp {
            get {
                return ResourceManager.GetString("Text_ExPrinterStatus_WarmingUp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 情報 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Infomation {
            get {
                return ResourceManager.GetString("Text_Infomation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 検索文字列を入力してください に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_InputSearchString {
            get {
                return ResourceManager.GetString("Text_InputSearchString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) キー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_KeyName {
            get {
                return ResourceManager.GetString("Text_KeyName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 検索 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_KeySearchCaption {
            get {
                return ResourceManager.GetString("Text_KeySearchCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 横 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Landscape {
            get {
                return ResourceManager.GetString("Text_Landscape", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 倍率 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Magnification {
            get {
                return ResourceManager.GetString("Text_Magnification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 先頭頁へ移動 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_MoveToPageFirst {
            get {
                return ResourceManager.GetString("Text_MoveToPageFirst", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 最終頁へ移動 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_MoveToPageLast {
            get {
                return ResourceManager.GetString("Text_MoveToPageLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 次頁へ移動 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_MoveToPageNext {
            get {
                return ResourceManager.GetString("Text_MoveToPageNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 前頁へ移動 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_MoveToPagePrevious {
            get {
                return ResourceManager.GetString("Text_MoveToPagePrevious", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 名称 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Name {
            get {
                return ResourceManager.GetString("Text_Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) OK に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_OK {
            get {
                return ResourceManager.GetString("Text_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 頁 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Page {
            get {
                return ResourceManager.GetString("Text_Page", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 現在の頁：{0}/{1} に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PageNumber {
            get {
                return ResourceManager.GetString("Text_PageNumber", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ページ番号 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Pages {
            get {
                return ResourceManager.GetString("Text_Pages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 移動先頁番号 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PagesMessage {
            get {
                return ResourceManager.GetString("Text_PagesMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 頁表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PageView {
            get {
                return ResourceManager.GetString("Text_PageView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) ユーザー定義 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperName_UserDefined {
            get {
                return ResourceManager.GetString("Text_PaperName_UserDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) A3 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_A3 {
            get {
                return ResourceManager.GetString("Text_PaperSize_A3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) A4 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_A4 {
            get {
                return ResourceManager.GetString("Text_PaperSize_A4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) A5 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_A5 {
            get {
                return ResourceManager.GetString("Text_PaperSize_A5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) B4 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_B4 {
            get {
                return ResourceManager.GetString("Text_PaperSize_B4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) B5 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_B5 {
            get {
                return ResourceManager.GetString("Text_PaperSize_B5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 連続紙 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_Continuous {
            get {
                return ResourceManager.GetString("Text_PaperSize_Continuous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) フリーサイズ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_Free {
            get {
                return ResourceManager.GetString("Text_PaperSize_Free", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) Letter に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_Letter {
            get {
                return ResourceManager.GetString("Text_PaperSize_Letter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 葉書 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PaperSize_Postcard {
            get {
                return ResourceManager.GetString("Text_PaperSize_Postcard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) パスワード に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Password {
            get {
                return ResourceManager.GetString("Text_Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 縦 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Portrait {
            get {
                return ResourceManager.GetString("Text_Portrait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 印刷プレビュー に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Preview {
            get {
                return ResourceManager.GetString("Text_Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 印刷 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Print {
            get {
                return ResourceManager.GetString("Text_Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリンター に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Printer {
            get {
                return ResourceManager.GetString("Text_Printer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プリンターの選択 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PrinterSelect {
            get {
                return ResourceManager.GetString("Text_PrinterSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 印刷範囲 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PrintRange {
            get {
                return ResourceManager.GetString("Text_PrintRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プロパティ に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Properties {
            get {
                return ResourceManager.GetString("Text_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) プロパティ… に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_PropertiesBtn {
            get {
                return ResourceManager.GetString("Text_PropertiesBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 再読み込み に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Reload {
            get {
                return ResourceManager.GetString("Text_Reload", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 検索 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Search {
            get {
                return ResourceManager.GetString("Text_Search", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 次を検索 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_SearchNext {
            get {
                return ResourceManager.GetString("Text_SearchNext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 前を検索 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_SearchPrevious {
            get {
                return ResourceManager.GetString("Text_SearchPrevious", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 片面 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Simplex {
            get {
                return ResourceManager.GetString("Text_Simplex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 指定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Specify {
            get {
                return ResourceManager.GetString("Text_Specify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 倍率指定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_SpecifyMagnification {
            get {
                return ResourceManager.GetString("Text_SpecifyMagnification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 頁指定 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_SpecifyPage {
            get {
                return ResourceManager.GetString("Text_SpecifyPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 状態 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Status {
            get {
                return ResourceManager.GetString("Text_Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 種類 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Type {
            get {
                return ResourceManager.GetString("Text_Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 不明 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Unknown {
            get {
                return ResourceManager.GetString("Text_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 場所 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_Where {
            get {
                return ResourceManager.GetString("Text_Where", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 全体表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ZoomExtent {
            get {
                return ResourceManager.GetString("Text_ZoomExtent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 拡大 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ZoomIn {
            get {
                return ResourceManager.GetString("Text_ZoomIn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 縮小 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ZoomOut {
            get {
                return ResourceManager.GetString("Text_ZoomOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 縦表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ZoomToHeight {
            get {
                return ResourceManager.GetString("Text_ZoomToHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   (テキスト) 横表示 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        public static string Text_ZoomToWidth {
            get {
                return ResourceManager.GetString("Text_ZoomToWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon zoom_extent {
            get {
                object obj = ResourceManager.GetObject("zoom_extent", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon zoom_height {
            get {
                object obj = ResourceManager.GetObject("zoom_height", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon zoom_in {
            get {
                object obj = ResourceManager.GetObject("zoom_in", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon zoom_out {
            get {
                object obj = ResourceManager.GetObject("zoom_out", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon 型 (アイコン) のローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Icon zoom_width {
            get {
                object obj = ResourceManager.GetObject("zoom_width", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
