/*
 * Copies everything left in a print data stream into one readable stream, either a temp file or
 * memory, and rewinds it to the start. Dispose closes the stream, which also removes the temp
 * file.
 */
using System.IO;

using Fit.Windows.Data.Types;
using Fit.Windows.IO;

namespace Fit.Windows.Data
{
	/// <summary>
	/// RAWの印刷データ（データ全体を1つとして保持）。
	/// </summary>
	public class Raw : IPrintData
	{
		/// <summary>
		/// 印刷データ（先頭に位置付け済み、Length参照可）。
		/// </summary>
		public Stream Stream { get; private set; }

		/// <summary>
		/// 印刷データタイプ。
		/// </summary>
		public DataType DataType
		{
			get { return DataType.RawData; }
		}

		/// <summary>
		/// ストリームの残りすべてを読み込みます。
		/// </summary>
		/// <param name="stream">印刷データストリーム。</param>
		/// <param name="useTempFile">trueは一時ファイル（Dispose時に削除）、falseはメモリに保持する。</param>
		public Raw( PrintDataStream stream, bool useTempFile )
		{
			if ( useTempFile )
			{
				// CreateNew throws if the random name already exists, rather than overwriting that
				// file.
				string tempFile = Path.Combine( Path.GetTempPath(), "svfdirectprint_" + Path.GetRandomFileName() );
				// DeleteOnClose ties the file's lifetime to the stream, so closing it in Dispose
				// deletes it.
				this.Stream = new FileStream( tempFile, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.Read, 8192, FileOptions.DeleteOnClose );
			}
			else
			{
				this.Stream = new MemoryStream();
			}

			byte[] buff = new byte[8192];
			int read;
			// PrintDataStream.Read fills the buffer unless the data ends, so the loop stops at the
			// first zero. An empty remainder gives a stream of length 0.
			while ( ( read = stream.Read( buff, 0, buff.Length ) ) > 0 )
			{
				this.Stream.Write( buff, 0, read );
			}
			this.Stream.Position = 0;
		}

		/// <summary>
		/// 印刷データを破棄します。
		/// </summary>
		public void Dispose()
		{
			this.Stream.Close();
		}
	}
}
