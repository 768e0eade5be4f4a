/*
 * Wraps a byte source and first peeks two bytes for the gzip signature; if they match, the source
 * is read through a GZipStream. It then peeks up to 32 bytes of the possibly decompressed data for
 * a tag bounded by '#'. Each peek is put back by a HeadStream, which replays the peeked bytes
 * before reading its inner stream, so Read still returns the data from its first byte, tag
 * included. Close disposes the outer HeadStream, and that disposal passes down the chain to the
 * source.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Fit.Windows.IO
{
	/// <summary>
	/// 印刷データ（EMFPLUS/EMF/RAW、gzip圧縮も可）の入力ストリーム。
	/// </summary>
	/// <remarks>
	/// gzipの署名（1F 8B）で始まるデータは展開しながら読みます。
	/// 先頭のタグ（#SVF_EMF# など、2つ目の'#'まで）は読み進めずに参照できます。
	/// </remarks>
	public class PrintDataStream
	{
		/// <summary>gzipの署名。</summary>
		private static readonly byte[] GZipSignature = new byte[] { 0x1F, 0x8B };
		/// <summary>タグを探す最大バイト数。</summary>
		private const int MaxTagLength = 32;

		/// <summary>読み込み元。</summary>
		private Stream _Stream;

		/// <summary>
		/// 先頭のタグ（先頭の'#'から2つ目の'#'まで）。タグが無い場合は空文字列。
		/// </summary>
		public string Tag { get; private set; }

		/// <summary>
		/// データがgzip圧縮されていたかどうか。
		/// </summary>
		public bool IsCompressData { get; private set; }

		/// <summary>
		/// ファイルを読み込みます。
		/// </summary>
		/// <param name="path">ファイルパス。</param>
		public PrintDataStream( string path )
			: this( new FileStream( path, FileMode.Open, FileAccess.Read, FileShare.Read ) )
		{
		}

		/// <summary>
		/// バッファを読み込みます。
		/// </summary>
		/// <param name="buffer">印刷データ。</param>
		public PrintDataStream( byte[] buffer )
			: this( new MemoryStream( buffer, false ) )
		{
		}

		/// <summary>
		/// ストリームを読み込みます。
		/// </summary>
		/// <param name="stream">印刷データ。</param>
		public PrintDataStream( Stream stream )
		{
			// A tagMark of -1 reads up to two bytes with no tag rule; input shorter than that
			// yields fewer bytes.
			byte[] signature = ReadHead( stream, GZipSignature.Length, -1 );
			Stream source = new HeadStream( signature, stream );
			// Empty or one-byte input fails the length test and is read uncompressed.
			if ( signature.Length == GZipSignature.Length && signature[0] == GZipSignature[0] && signature[1] == GZipSignature[1] )
			{
				this.IsCompressData = true;
				source = new GZipStream( source, CompressionMode.Decompress );
			}

			// タグは読み進めないよう、読んだ分を先頭に戻す。
			byte[] head = ReadHead( source, MaxTagLength, '#' );
			// A tag needs more than one byte, starting and ending with '#'. Data beginning
			// "#ABC#x" gives head and Tag "#ABC#". Data beginning with 'X' stops after one byte
			// and gives an empty Tag. A '#' with no closing '#' within 32 bytes also gives an
			// empty Tag.
			this.Tag = ( head.Length > 1 && head[0] == '#' && head[head.Length - 1] == '#' ) ? Encoding.ASCII.GetString( head ) : string.Empty;
			// The peeked bytes go back in front, so reading the tag consumes nothing.
			_Stream = new HeadStream( head, source );
		}

		/// <summary>
		/// 先頭から最大countバイトを読みます。
		/// </summary>
		/// <param name="stream">読み込み元。</param>
		/// <param name="count">最大バイト数。</param>
		/// <param name="tagMark">0以上の場合はタグとして読み、先頭がこの文字でなければ1バイト、2つ目のこの文字で終える。</param>
		private static byte[] ReadHead( Stream stream, int count, int tagMark )
		{
			MemoryStream head = new MemoryStream();
			while ( head.Length < count )
			{
				int b = stream.ReadByte();
				if ( b < 0 )
					break;
				head.WriteByte( (byte)b );
				// With a mark, reading stops after the first byte if that byte is not the mark;
				// otherwise it stops at the next mark, so "##" stops after two bytes.
				if ( tagMark >= 0 && ( head.Length == 1 ? b != tagMark : b == tagMark ) )
					break;
			}
			return head.ToArray();
		}

		/// <summary>
		/// データを読みます。データ終端でない限りcountバイトすべてを読みます。
		/// </summary>
		/// <param name="buffer">読み込み先。</param>
		/// <param name="offset">読み込み先の位置。</param>
		/// <param name="count">読むバイト数。</param>
		/// <returns>読んだバイト数。countより少ない場合はデータ終端。</returns>
		public int Read( byte[] buffer, int offset, int count )
		{
			int total = 0;
			// A single inner Read can come back short, because a HeadStream call returns only head
			// bytes and a GZipStream may return less. The loop keeps reading, so a result smaller
			// than count can only mean end of data.
			while ( total < count )
			{
				int read = _Stream.Read( buffer, offset + total, count - total );
				if ( read <= 0 )
					break;
				total += read;
			}
			return total;
		}

		/// <summary>
		/// ストリームを閉じます。
		/// </summary>
		public void Close()
		{
			_Stream.Close();
		}

		/// <summary>
		/// 先読みしたバイト列を先頭に戻した読み込み専用ストリーム。
		/// </summary>
		private class HeadStream : Stream
		{
			private readonly byte[] _Head;
			private int _HeadPosition;
			private readonly Stream _Inner;

			public HeadStream( byte[] head, Stream inner )
			{
				_Head = head;
				_Inner = inner;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position
			{
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}

			public override int Read( byte[] buffer, int offset, int count )
			{
				// One call never mixes head and inner bytes. With 5 head bytes left and a count of
				// 8192, it returns 5, and the next call goes to the inner stream.
				if ( _HeadPosition < _Head.Length )
				{
					int n = Math.Min( count, _Head.Length - _HeadPosition );
					Buffer.BlockCopy( _Head, _HeadPosition, buffer, offset, n );
					_HeadPosition += n;
					return n;
				}
				return _Inner.Read( buffer, offset, count );
			}

			public override void Flush() { }
			public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
			public override void SetLength( long value ) { throw new NotSupportedException(); }
			public override void Write( byte[] buffer, int offset, int count ) { throw new NotSupportedException(); }

			protected override void Dispose( bool disposing )
			{
				// Disposing the inner stream here is what lets Close reach the GZipStream and the
				// original source.
				if ( disposing )
					_Inner.Dispose();
				base.Dispose( disposing );
			}
		}
	}
}
