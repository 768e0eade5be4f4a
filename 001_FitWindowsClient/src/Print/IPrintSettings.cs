namespace Fit.Windows.Client.Print
{
    /// <summary>印刷ダイアログのモード</summary>
    public enum PrintDialogMode
    {
        /// <summary>印刷ダイアログを使用しない</summary>
        NotUsePrintDialog = 0,

        /// <summary>機能制限付印刷設定ダイアログを表示する</summary>
        EnableSelectPrinterDialog = 1,

        /// <summary>必要最低限の印刷設定ダイアログを表示する</summary>
        DisableSelectPrinterDialog = 2,
    }

    /// <summary>用紙トレイの指定方法</summary>
    public enum TrayMode
    {
        /// <summary>なし</summary>
        InternalTables = 0,

        /// <summary>記述さたトレイ番号を指定</summary>
        PaperSourcesIndex = 1, 

        /// <summary>設定ファイルの記述情報を指定</summary>
        UseIniSettings = 2,    
    }

    /// <summary>RAWデータの印刷方式</summary>
    /// <remarks>既定値の 0 は Old ではなく、スプーラ API (OpenPrinter/WritePrinter) で印刷します。</remarks>
    public enum RawPrintType
    {
        /// <summary>System.Printing の印刷キューへジョブを追加する従来方式</summary>
        Old = 1,
    }
}
