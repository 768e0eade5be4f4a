namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// ステータスコードの定義
    /// </summary>
    /// <remarks>
    /// <br>Update history : 2012/01/27</br>
    /// <br>Revision      : 1.39</br>
    /// </remarks>
    public abstract class StatusCode
    {
        #region Printer Status Code

        /// <summary>
        /// プリンタ情報取得不可状態
        /// </summary>
        /// <remarks>
        /// プリンタのステータス取得のプロトコルを使用しない場合には、
        /// 「情報取得不可」固定となります。
        /// </remarks>
        public const int PRINTER_STATUS_PA_DOWN = 0x7FFD;

        /// <summary>
        /// プリンタステータス取得不可状態
        /// </summary>
        /// <remarks>
        /// プリンタのステータス取得のプロトコルとして
        /// 「情報取得しない」を使用した場合には、取得不可状態となります。
        /// </remarks>
        public const int PRINTER_STATUS_NOT_USE = 0x7FFE;

        /// <summary>
        /// 未定義のステータス
        /// </summary>
        /// <remarks>
        /// 異常な場合に返します。
        /// </remarks>
        public const int PRINTER_STATUS_UNKNOWN = 0x7FFF;

        /// <summary>
        /// プリンタアイドル状態
        /// </summary>
        public const int PRINTER_STATUS_IDLE = 0x0000;

        /// <summary>
        /// プリンタパワーセーブ状態
        /// </summary>
        public const int PRINTER_STATUS_POWERSAVE = 0x0001;

        /// <summary>
        /// プリンタ正常状態
        /// </summary>
        public const int PRINTER_STATUS_OK = 0x000A;

        /// <summary>
        /// 用紙ニアエンド状態
        /// </summary>
        public const int PRINTER_STATUS_PAPER_NEAR_EMPTY = 0x000B;

        /// <summary>
        /// トナーニアエンド状態
        /// </summary>
        public const int PRINTER_STATUS_TONER_NEAR_EMPTY = 0x000C;

        /// <summary>
        /// ウォーミングアップ中
        /// </summary>
        public const int PRINTER_STATUS_WARMING_UP = 0x000D;

        /// <summary>
        /// 警告状態
        /// </summary>
        public const int PRINTER_STATUS_WARNING = 0x0014;

        /// <summary>
        /// オフライン状態
        /// </summary>
        public const int PRINTER_STATUS_OFFLINE = 0x0065;

        /// <summary>
        /// 用紙エンド状態
        /// </summary>
        public const int PRINTER_STATUS_PAPER_EMPTY = 0x0066;

        /// <summary>
        /// ペーパージャム状態
        /// </summary>
        public const int PRINTER_STATUS_PAPER_JAM = 0x0067;

        /// <summary>
        /// トナーエンド状態
        /// </summary>
        public const int PRINTER_STATUS_TONER_EMPTY = 0x0068;

        /// <summary>
        /// 印刷非可能状態
        /// </summary>
        public const int PRINTER_STATUS_NOT_READY = 0x0069;

        /// <summary>
        /// カバーオープン状態
        /// </summary>
        public const int PRINTER_STATUS_COVER_OPEN = 0x006A;

        /// <summary>
        /// サービスコール発生状態
        /// </summary>
        public const int PRINTER_STATUS_SERVICE_CALL = 0x006B;

        #endregion
        #region Print Result Code

        /// <summary>
        /// 印刷結果 正常終了
        /// </summary>
        public const int PRINT_RESULT_SUCCESS = 0x0000001;

        /// <summary>
        /// 印刷結果 継続可能な異常終了
        /// </summary>
        public const int PRINT_RESULT_CONTINUE = 0x0000002;

        /// <summary>
        /// 印刷結果 異常（印刷不可能）終了
        /// </summary>
        public const int PRINT_RESULT_FAILURE = 0x0000003;

        /// <summary>
        /// 印刷結果 印刷を中止して終了
        /// </summary>
        public const int PRINT_RESULT_INTERRUPT = 0x0000004;

        /// <summary>
        /// 印刷結果 使用はされていない
        /// </summary>
        public const int PRINT_RESULT_DUMMY = 0x0000005;
        #endregion
    }
}
