/*
 * Reads one page from a print data stream: a fixed-length header, then a body whose length the
 * header gives. The body is appended to a temp file and read back into memory only when PrintData
 * is first asked for. A static count per temp file path records how many pages keep a body in that
 * file, so many pages can share one file. ReleasePrintData counts down and deletes the file when
 * the last holder releases. ClearData drops only the memory copy, so the body can be read again
 * until ReleasePrintData; Dispose does both, in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Fit.Windows.Data.Types;
using Fit.Windows.IO;

namespace Fit.Windows.Data
{
	/// <summary>
	/// EMFの1ページ分の印刷データ（ページヘッダ＋EMF本体）。
	/// </summary>
	/// <remarks>
	/// EMF本体は一時ファイルに追記して保持し、PrintData参照時に読み込みます。
	/// 一時ファイルは複数ページで共有し、最後のページが解放された時点で削除します。
	/// </remarks>
	public class Emf : IPrintData
	{
		/// <summary>
		/// 一時ファイルごとの、本体を保持しているページ数。
		/// </summary>
		private static readonly Dictionary<string, int> _CashFileUsers = new Dictionary<string, int>( StringComparer.OrdinalIgnoreCase );

		/// <summary>
		/// Guards _PrintData and _CashFile for this page. The static dictionary has its own lock,
		/// and ReleasePrintData always takes this lock first and then the dictionary's.
		/// </summary>
		private readonly object _SyncRoot = new object();
		/// <summary>本体を保持している一時ファイル（解放後はnull）。</summary>
		private string _CashFile;
		/// <summary>一時ファイル内の本体の位置。</summary>
		private long _Offset;
		/// <summary>読み込み済みの本体。</summary>
		private byte[] _PrintData;

		/// <summary>
		/// ページヘッダ。
		/// </summary>
		public EmfHeader Header { get; private set; }

		/// <summary>
		/// 印刷データタイプ。
		/// </summary>
		public virtual DataType DataType
		{
			get { return DataType.Emf; }
		}

		/// <summary>
		/// ページのEMFデータ（ReleasePrintData後は、メモリに読み込み済みでなければnull）。
		/// </summary>
		public byte[] PrintData
		{
			get
			{
				lock ( _SyncRoot )
				{
					if ( _PrintData == null && _CashFile != null )
					{
						// The buffer is sized from the header, so exactly EmfLength bytes are
						// read, starting at the offset recorded when the body was appended.
						byte[] data = new byte[this.Header.EmfLength];
						// The share flags let this read open the file while another page appends
						// to it, or while another page's release deletes it.
						using ( FileStream fs = new FileStream( _CashFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete ) )
						{
							fs.Seek( _Offset, SeekOrigin.Begin );
							int total = 0;
							// FileStream.Read may return fewer bytes than asked, so the loop keeps
							// reading. A zero return before the buffer is full means the file is
							// shorter than the body, and the EndOfStreamException names the file.
							while ( total < data.Length )
							{
								int read = fs.Read( data, total, data.Length - total );
								if ( read <= 0 )
									throw new EndOfStreamException( _CashFile );
								total += read;
							}
						}
						_PrintData = data;
					}
					return _PrintData;
				}
			}
		}

		/// <summary>
		/// ストリームから1ページ分（ページヘッダとEMF本体）を読み込みます。
		/// </summary>
		/// <remarks>
		/// データ終端でページヘッダが読めない場合は、EmfLengthが0のヘッダになります。
		/// </remarks>
		/// <param name="stream">印刷データストリーム。</param>
		/// <param name="tempFile">EMF本体を追記する一時ファイル。</param>
		public Emf( PrintDataStream stream, string tempFile )
		{
			byte[] buff = new byte[EmfHeader.HeaderLength];
			// PrintDataStream.Read comes back short only at end of data. A short read therefore
			// marks the end of pages: the header gets EmfLength 0 and no temp file is used.
			if ( stream.Read( buff, 0, buff.Length ) < buff.Length )
			{
				this.Header = new EmfHeader();
				return;
			}
			this.Header = new EmfHeader( buff );
			// With no body, _CashFile stays null, so PrintData returns null and ReleasePrintData
			// does nothing.
			if ( this.Header.EmfLength < 1 )
				return;

			// Holding the static lock serialises every append. Each body therefore lies in one
			// unbroken range, and the Append position is where it starts: a first body of 5000
			// bytes gets offset 0, and the next gets 5000.
			lock ( _CashFileUsers )
			{
				using ( FileStream fs = new FileStream( tempFile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete ) )
				{
					_Offset = fs.Position;
					byte[] copyBuff = new byte[8192];
					long rest = this.Header.EmfLength;
					while ( rest > 0 )
					{
						// Each chunk is capped at the bytes still owed, so the copy never reads
						// into the next page's header.
						int read = stream.Read( copyBuff, 0, (int)Math.Min( copyBuff.Length, rest ) );
						if ( read <= 0 )
							throw new InvalidDataException( string.Format( "EMF data ends {0} bytes before the length in its page header.", rest ) );
						fs.Write( copyBuff, 0, read );
						rest -= read;
					}
				}
				int users;
				// A path not yet in the table reads as 0 users, so the first page on it registers
				// 1.
				_CashFileUsers.TryGetValue( tempFile, out users );
				_CashFileUsers[tempFile] = users + 1;
				_CashFile = tempFile;
			}
		}

		/// <summary>
		/// 読み込み済みのEMFデータをメモリから破棄します（一時ファイルからは再度読み込めます）。
		/// </summary>
		public void ClearData()
		{
			lock ( _SyncRoot )
			{
				_PrintData = null;
			}
		}

		/// <summary>
		/// 一時ファイル上のEMFデータを解放します。一時ファイルを使うページが無くなったら削除します。
		/// </summary>
		public void ReleasePrintData()
		{
			lock ( _SyncRoot )
			{
				if ( _CashFile == null )
					return;

				lock ( _CashFileUsers )
				{
					int users;
					_CashFileUsers.TryGetValue( _CashFile, out users );
					// The test also catches a missing entry (0). The last holder removes the entry
					// and deletes the file.
					if ( users <= 1 )
					{
						_CashFileUsers.Remove( _CashFile );
						File.Delete( _CashFile );
					}
					else
					{
						_CashFileUsers[_CashFile] = users - 1;
					}
				}
				// Clearing the path makes any later call return at once, so one page counts down
				// only once.
				_CashFile = null;
			}
		}

		/// <summary>
		/// EMFデータを破棄します。
		/// </summary>
		public void Dispose()
		{
			this.ClearData();
			this.ReleasePrintData();
		}
	}
}
