using System.IO;

namespace Router
{
    /// <summary>
    /// リクエストパラメータクラス
    /// </summary>
    public class RequestParameter
    {
        /// <summary>
        /// プリントデータ
        /// </summary>
        public Stream data { get; set; }
        /// <summary>
        /// ファイル管理番号
        /// </summary>
        public string managenum { get; set; }
        /// <summary>
        /// 頁数
        /// </summary>
        public int pagenum { get; set; }
        /// <summary>
        /// プリンター名
        /// </summary>
        public string printer { get; set; }
        /// <summary>
        /// ドキュメント名
        /// </summary>
        public string docname { get; set; }
        /// <summary>
        /// トレイ
        /// </summary>
        public int traymode { get; set; }
        /// <summary>
        /// プリント指示ダイアログ表示
        /// </summary>
        public int printdialogmode { get; set; }
        /// <summary>
        /// コンフィグ
        /// </summary>
        public string config { get; set; }
        /// <summary>
        /// トレイマップ
        /// </summary>
        public string traymap { get; set; }
        /// <summary>
        /// JSログ
        /// </summary>
        public string js_log { get; set; }
        /// <summary>
        /// 印刷ページ
        /// </summary>
        public string printpages { get; set; }
        /// <summary>
        /// 印刷枚数
        /// </summary>
        public int copies { get; set; }
        /// <summary>
        /// 印刷データファイル
        /// </summary>
        public string datapath { get; set; }
    }
}
