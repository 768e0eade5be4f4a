/*
 * Parses the fixed-length header that starts each page. It reads an 8-byte ASCII version, then
 * fifteen Int32 settings in turn from byte 8, then the UInt32 body length at byte 96. The
 * parameterless constructor makes the end-of-data header that Emf uses when a full header cannot
 * be read. CompareTo tells whether two pages share every print setting.
 */
using System;
using System.Text;

using Fit.Windows.Client;
using Fit.Windows.Data.Types;

namespace Fit.Windows.Data
{
	/// <summary>
	/// EMFのページヘッダ（各ページ先頭の100バイト）。
	/// </summary>
	/// <remarks>
	/// レイアウト（数値はすべてリトルエンディアン）:
	/// <code>
	///  0- 7  Version                 ASCII 8バイト（余りは0埋め）
	///  8-11  Resolution              Int32（dpi）
	/// 12-15  PaperSize               Int32（PaperSize.Parse）
	/// 16-19  Orientation             Int32（Orientation.Parse）
	/// 20-23  Width                   Int32
	/// 24-27  Height                  Int32
	/// 28-31  Reduce                  Int32（ReduceType.Parse）
	/// 32-35  FeedTray                Int32（給紙トレイ番号、0は指定なし）
	/// 36-39  DuplexMode              Int32（DuplexMode.Parse）
	/// 40-43  DuplexMargin            Int32
	/// 44-47  CatchTray               Int32（CatchTray.Parse）
	/// 48-51  Staple                  Int32
	/// 52-55  Sorter                  Int32
	/// 56-59  Punch                   Int32
	/// 60-63  XSizeMicronMillimeters  Int32（用紙幅、1/1000mm）
	/// 64-67  YSizeMicronMillimeters  Int32（用紙高さ、1/1000mm）
	/// 68-95  予約（0）
	/// 96-99  EmfLength               UInt32（続くEMF本体のバイト数）
	/// </code>
	/// </remarks>
	public class EmfHeader
	{
		/// <summary>ヘッダ長。</summary>
		internal const int HeaderLength = Constants.C_EMF_PAGEHEADER_DEFAULT_LENGTH;
		/// <summary>Versionのバイト数。</summary>
		private const int VersionLength = 8;
		/// <summary>EmfLengthの位置。</summary>
		private const int EmfLengthOffset = 96;

		/// <summary>バージョン。</summary>
		public string Version { get; private set; }
		/// <summary>解像度。</summary>
		public int Resolution { get; private set; }
		/// <summary>用紙サイズ（縮小印刷時はDmPrinterSettingsが書き換える）。</summary>
		public PaperSize PaperSize { get; set; }
		/// <summary>印刷向き。</summary>
		public Orientation Orientation { get; private set; }
		/// <summary>描画幅。</summary>
		public int Width { get; private set; }
		/// <summary>描画高さ。</summary>
		public int Height { get; private set; }
		/// <summary>縮小モード。</summary>
		public ReduceType Reduce { get; private set; }
		/// <summary>給紙トレイ番号。</summary>
		public int FeedTray { get; private set; }
		/// <summary>両面印刷モード。</summary>
		public DuplexMode DuplexMode { get; private set; }
		/// <summary>両面印刷の綴じ代。</summary>
		public int DuplexMargin { get; private set; }
		/// <summary>排紙トレイ。</summary>
		public CatchTray CatchTray { get; private set; }
		/// <summary>ステープル。</summary>
		public int Staple { get; private set; }
		/// <summary>ソート。</summary>
		public int Sorter { get; private set; }
		/// <summary>パンチ。</summary>
		public int Punch { get; private set; }
		/// <summary>用紙幅（1/1000mm）。</summary>
		public int XSizeMicronMillimeters { get; private set; }
		/// <summary>用紙高さ（1/1000mm）。</summary>
		public int YSizeMicronMillimeters { get; private set; }
		/// <summary>続くEMF本体のバイト数。0はデータ終端。</summary>
		public UInt32 EmfLength { get; private set; }

		/// <summary>
		/// データ終端を表すヘッダ（EmfLengthは0）を作成します。
		/// </summary>
		internal EmfHeader()
		{
			// The numeric properties keep their defaults, so EmfLength is 0, which is the value
			// Emf treats as no body and end of pages.
			this.Version = string.Empty;
		}

		/// <summary>
		/// ヘッダのバイト列を解析します。
		/// </summary>
		/// <param name="buffer">ヘッダ（HeaderLengthバイト）。</param>
		internal EmfHeader( byte[] buffer )
		{
			// Trailing zero padding and spaces are trimmed, so a version padded to eight bytes
			// compares equal to the same text without padding.
			this.Version = Encoding.ASCII.GetString( buffer, 0, VersionLength ).TrimEnd( '\0', ' ' );
			// Each ReadInt32 call advances the offset by 4, so the order of the calls below is the
			// byte layout. Resolution is read at 8, PaperSize at 12, and so on to
			// YSizeMicronMillimeters at 64; moving or removing one call shifts every later field.
			int offset = VersionLength;
			this.Resolution = ReadInt32( buffer, ref offset );
			this.PaperSize = PaperSize.Parse( ReadInt32( buffer, ref offset ) );
			this.Orientation = Orientation.Parse( ReadInt32( buffer, ref offset ) );
			this.Width = ReadInt32( buffer, ref offset );
			this.Height = ReadInt32( buffer, ref offset );
			this.Reduce = ReduceType.Parse( ReadInt32( buffer, ref offset ) );
			this.FeedTray = ReadInt32( buffer, ref offset );
			this.DuplexMode = DuplexMode.Parse( ReadInt32( buffer, ref offset ) );
			this.DuplexMargin = ReadInt32( buffer, ref offset );
			this.CatchTray = CatchTray.Parse( ReadInt32( buffer, ref offset ) );
			this.Staple = ReadInt32( buffer, ref offset );
			this.Sorter = ReadInt32( buffer, ref offset );
			this.Punch = ReadInt32( buffer, ref offset );
			this.XSizeMicronMillimeters = ReadInt32( buffer, ref offset );
			// After this read the offset is 68. Bytes 68 to 95 are skipped, and the length is
			// taken from the fixed position 96, not from the running offset. The buffer must hold
			// at least 100 bytes, or BitConverter throws ArgumentException.
			this.YSizeMicronMillimeters = ReadInt32( buffer, ref offset );
			// PrintDataParserと同じく、本体長はバイト96～99から読む。
			this.EmfLength = BitConverter.ToUInt32( buffer, EmfLengthOffset );
		}

		/// <summary>
		/// Returns the Int32 at the offset and moves the offset past it. Callers depend on this
		/// side effect to walk the layout.
		/// </summary>
		private static int ReadInt32( byte[] buffer, ref int offset )
		{
			int value = BitConverter.ToInt32( buffer, offset );
			offset += 4;
			return value;
		}

		/// <summary>
		/// ページ設定が同じかどうかを比較します（EmfLengthは比較しない）。
		/// </summary>
		/// <param name="header">比較するヘッダ。</param>
		/// <returns>同じ場合はtrue。</returns>
		public bool CompareTo( EmfHeader header )
		{
			// A null header counts as different instead of throwing.
			if ( header == null )
				return false;

			// EmfLength is left out, so two pages with the same settings but bodies of different
			// sizes compare equal. Any one differing field, even a trimmed version text or a tray
			// number, gives false.
			return this.Version == header.Version
				&& this.Resolution == header.Resolution
				&& this.PaperSize == header.PaperSize
				&& this.Orientation == header.Orientation
				&& this.Width == header.Width
				&& this.Height == header.Height
				&& this.Reduce == header.Reduce
				&& this.FeedTray == header.FeedTray
				&& this.DuplexMode == header.DuplexMode
				&& this.DuplexMargin == header.DuplexMargin
				&& this.CatchTray == header.CatchTray
				&& this.Staple == header.Staple
				&& this.Sorter == header.Sorter
				&& this.Punch == header.Punch
				&& this.XSizeMicronMillimeters == header.XSizeMicronMillimeters
				&& this.YSizeMicronMillimeters == header.YSizeMicronMillimeters;
		}
	}
}
