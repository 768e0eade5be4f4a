namespace Fit.Windows.Client.Print
{
    #region PrintConstants クラス

    /// <summary>
    /// PrintController用の定数を定義する。
    /// </summary>
    public class PrintConstants
    {
        /// <summary>
        /// Properties Key: プリンタ名
        /// </summary>
        public const string C_PROPERTIES_OUTPUTPRINTERNAME = "OutputPrinterName";

        /// <summary>
        /// Properties Key: ドキュメント名
        /// </summary>
        public const string C_PROPERTIES_DOCUMENTNAME = "DocumentName";

        /// <summary>
        /// Properties Key: 縮尺 (PCL6 or PostScriptで記述ある場合無効)
        /// </summary>
        public const string C_PROPERTIES_SCALING = "Scaling";

        /// <summary>
        /// Properties Key: 用紙サイズ (PCL6 or PostScriptで記述ある場合無効)
        /// </summary>
        public const string C_PROPERTIES_PAPERSIZE = "PaperSize";

        /// <summary>
        /// Properties Key: PrintDialog表示モード
        /// </summary>
        public const string C_PROPERTIES_PRINTDIALOGMODE = "PrintDialogMode";

        /// <summary>
        /// Properties Key: プリンタ選択ダイアログ表示モード
        /// </summary>
        public const string C_PROPERTIES_PRINTER_SELECT_DIALOGMODE = "PrinterSelectDialogMode";

        /// <summary>
        /// Properties Key: 給紙トレイ制御
        /// </summary>
        public const string C_PROPERTIES_TRAYMODE = "TrayMode";

        /// <summary>
        /// Properties Key: 縮小モード
        /// </summary>
        public const string C_PROPERTIES_ISFEWMARGINMODE = "IsFewMarginMode";

        /// <summary>
        /// Properties Key: 長辺優先判定指定
        /// </summary>
        public const string C_PROPERTIES_SELECTPAPERMODE = "SelectPaperMode";

        /// <summary>
        /// Properties Key: プリンタ名リスト
        /// </summary>
        public const string C_PROPERTIES_PRINTERNAMES = "PrinterNames";

        /// <summary>
        /// Properties Key: プリンタ給紙指定リスト
        /// </summary>
        public const string C_PROPERTIES_PRINTERTRAYS = "PrinterTrays";

        /// <summary>
        /// Properties Key: ダイアログのオーナー
        /// </summary>
        public const string C_PROPERTIES_DIALOGOWNER = "DialogOwner";

        /// <summary>
        /// Properties Key: 給紙の優先提案
        /// </summary>
        public const string C_PROPERTIES_TRAYSTARTIDX = "TrayStartIdx";

        /// <summary>
        /// Properties KEY: ユーザー定義用紙サイズにて、縦横の設定判定を逆にする場合に指定する。
        /// </summary>
        /// <remarks>
        /// テンプレートの用紙が縦長なのに、ドライバには横長だと認識させる場合に使用します。
        /// </remarks>
        public const string C_PROPERTIES_ISSWAPXYONDMPAPERUSER = "IsSwapXYOnDmPaperUser";

        /// <summary>
        /// Properties KEY: ユーザー定義用紙サイズの単位の切り替え。
        /// </summary>
        /// <remarks>
        /// テンプレートがInch単位かどうかを指定する。ドライバに設定する値はMMに変換する。
        /// </remarks>
        public const string C_PROPERTIES_ISPAPERSIZEINCHIMODE = "IsPaperSizeInchMode";

        /// <summary>
        /// Properties Key: 印刷後にスプーラのジョブ状態を確認するかどうか
        /// </summary>
        public const string C_PROPERTIES_ISSTATUSCHECK = "IsStatusCheck";

        /// <summary>
        /// Properties Key: 印刷スレッドの終了を待機するかどうか
        /// </summary>
        public const string C_PROPERTIES_ISWAITTHREAD = "IsWaitThread";

        /// <summary>
        /// Properties Key: ログのセッションID
        /// </summary>
        public const string C_PROPERTIES_LOGID = "LogId";

        /// <summary>
        /// Properties Key: パーサログのログレベル指定
        /// </summary>
        /// <remarks>
        /// 利用する場合は、LogFolder の設定も必要になります。
        /// </remarks>
        public const string C_PROPERTIES_LOGLEVEL = "LogLevel";

        /// <summary>
        /// Properties Key: パーサログのログ出力先指定。
        /// </summary>
        /// <remarks>
        /// LogLevel設定とセットで指定します。
        /// </remarks>
        public const string C_PROPERTIES_LOGFOLDER = "LogFolder";

        /// <summary>
        /// Properties Key: パーサログの子ログのサフィックス指定。（トレース用）
        /// </summary>
        /// <remarks>
        /// プログラム側で使用してください。
        /// </remarks>
        public const string C_PROPERTIES_LOGSUFFIX = "LogSuffix";

        /// <summary>
        /// Properties Key: RawPrint時のタイムアウト時間をms単位で指定。
        /// </summary>
        public const string C_PROPERTIES_RAWPRINT_TIMEOUT = "RawPrintTimeout";

        /// <summary>
        /// Properties Key: IPrintData インスタンスの内部リソースを開放するかどうかの指定。
        /// </summary>
        /// <remarks>
        /// デフォルトはTrueです。Trueで指定すると IPrintData インスタンスの内部リソースを解放します。
        /// </remarks>
        public const string C_PROPERTIES_DISPOSE_PRINT_DATA = "IsDisposePrintData";

        /// <summary>
        /// Properties Key: 解析データ(拡張子:.cpspd)を利用する場合のプリンタ名プレフィックス。
        /// </summary>
        public const string C_PROPERTIES_PRINTERPREFIX = "PrinterPrefix";

        /// <summary>
        /// Properties KEY: 給紙トレイを変換するテーブルを指定する。
        /// 
        /// *** テーブルの形式 ***
        /// PaperSource toTab = (PaperSource) this.Properties[PrintConstants.C_PROPERTIES_TRAYMAP]; 
        /// </summary>
        public const string C_PROPERTIES_TRAYMAP = "Traymap";

        /// <summary>
        /// Properties KEY: ダイレクトローカル印刷、ダイレクトネット印刷の制御する場合に指定する。
        /// </summary>
        public const string C_PROPERTIES_RAWPRINT_TYPE = "RawPrintType";

        /// <summary>
        /// Properties KEY: 印刷ページを制御する場合に指定する。
        /// </summary>
        public const string C_PROPERTIES_PRINTPAGES = "PrintPages";

        /// <summary>
        /// Properties KEY: 印刷部数を制御する場合に指定する。
        /// </summary>
        public const string C_PROPERTIES_COPIES = "Copies";
    }
    #endregion
}
