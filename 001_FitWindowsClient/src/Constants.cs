using System.Windows;
namespace Fit.Windows.Client
{
	using System.Printing;

	/// <summary>
    /// 定数定義。
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// バイナリデータのドキュメントパス。
        /// </summary>
        public const string C_DOCUMENT_NAME = @"Common/Client data";
        /// <summary>
        /// EMFのヘッダなし識別子（EMFのネイバーズタグの先頭部分）。
        /// </summary>
        public const string C_HEADER_EMF_PREFIX = "#SVF_EMF";
        /// <summary>
        /// EMFのヘッダあり識別子。
        /// </summary>
		public const string C_HEADER_EMF = C_HEADER_EMF_PREFIX + "#";
        /// <summary>
        /// EMFplusのヘッダあり識別子。
        /// </summary>
		public const string C_HEADER_EMF_PLUS = C_HEADER_EMF_PREFIX + "_PLUS#";
		/// <summary>
		/// Emfのページヘッダ長。
		/// </summary>
		public const int C_EMF_PAGEHEADER_DEFAULT_LENGTH = 100;

        /// <summary>
        /// V2INIのトレイ番号指定モード：変換モード。
        /// </summary>
        public const int C_TRAY_MODE_CONVENTIONAL = 0;
        /// <summary>
        /// V2INIのトレイ番号指定モード：enum。
        /// </summary>
        public const int C_TRAY_MODE_ENUM = 1;
        /// <summary>
        /// V2INIのトレイ番号指定モード：設定ファイル。
        /// </summary>
        public const int C_TRAY_MODE_CONF = 2;
		/// <summary>
		/// ドライバレジストリのふりわけ数。
		/// </summary>
		public const int C_PAPERSOURCE_MAXCNT = 32;
		/// <summary>
		/// 自動選択のデバイスNo.
		/// </summary>
		public const int C_DEVNO_AUTOSELECT = 0;
		/// <summary>
		/// PJLコマンドジョブ情報取得の間隔（msec）。
		/// </summary>
		public const int C_DEFAULT_GET_JOB_INTERVAL = 1000;
		/// <summary>
		/// プリント設定の用紙トレイの prefix
		/// </summary>
		public const string C_TRAYMAP_SVFTRAY_PREFIX = "Tray";
		/// <summary>
		/// プリント設定の"まとめて指定"の値.
		/// </summary>
		public const string C_TRAYMAP_FREETOFIXED = "FreeToFixed";
		/// <summary>
		/// ListBoxの1要素分の高さのマージン（px）
		/// </summary>
		internal static readonly int MarginHeight = 10;
		/// <summary>
		/// プレビュー用の画像サイズ（Px）
		/// </summary>
		internal static readonly Size PreviewImageSize = new Size(150, 150);
		/// <summary>
		/// プレビュー用のテキストボックスサイズ(Px).
		/// </summary>
		internal static readonly Size PreviewTexSize = new Size(150, 20);
		/// <summary>
		/// ListBoxのアイテムのマージン。
		/// </summary>
		internal static readonly int ListItemOffset = 4;
		/// <summary>
		/// コントロールから取れていたDPIが環境によって違っていたために定数化（96Dpi決め打ち）
		/// </summary>
		internal static double DpiX = 96.0;
		/// <summary>
		/// Both axes are fixed at 96 rather than queried, so sizes converted with them do not
		/// follow the display's actual DPI.
		/// </summary>
		internal static double DpiY = 96.0;
    }
}
