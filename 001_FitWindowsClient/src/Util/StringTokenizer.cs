using System;
using System.Collections;

namespace Fit.Windows.Client.Util
{
		/// <summary>
		/// 値を返す列挙子を提供します。
		/// </summary>
	public class StringTokenizer : IEnumerable
	{
				/// <summary>
				/// 指定された区切り文字によってTSTRINGを新しいT文字列にセットするクラス
				/// </summary>
        private string[] _tokens;

				/// <summary>
				/// 指定された区切り文字によってTSTRINGを新しいT文字列にセットする
				/// </summary>
				/// <param name="text">区切られる文字列</param>
				/// <param name="delimiters">区切られるの文字列</param>
		public StringTokenizer( string text, char[] delimiters )
		{
			// String.Split keeps empty entries, so "a,,b" gives three tokens ("a", "", "b") and an
			// empty text gives one empty token. A null text throws here.
			_tokens = text.Split( delimiters );
		}

		/// <summary>
		/// 指定された区切り文字によってTSTRINGを新しいT文字列にセットする
		/// </summary>
		/// <param name="text">区切られる文字列</param>
		/// <param name="delimiters">区切られるの文字列</param>
		public StringTokenizer( string text, string delimiters )
		{
			// Every character of `delimiters` is its own separator. For example, ", " splits on
			// both comma and space.
			_tokens = text.Split( delimiters.ToCharArray() );
		}

		/// <summary>
		/// 値を返す列挙子を提供
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			// Each call returns a new enumerator starting before the first token, so enumerations
			// never share a position.
			return new TokenEnumerator( this );
		}

				/// <summary>
				/// 値を返す列挙子を実装するクラス
				/// </summary>
        private class TokenEnumerator : IEnumerator
		{
            private StringTokenizer _tokenizer;
            /// <summary>
            /// Starts at -1 so that the first MoveNext lands on token 0.
            /// </summary>
            private int _index = -1;
						/// <summary>
						/// コンストラクタ
						/// </summary>
						/// <param name="tokenizer">列挙子</param>
            public TokenEnumerator(StringTokenizer tokenizer)
			{
				_tokenizer = tokenizer;
			}
			
			public object Current
			{
				// Reading Current before MoveNext, or after a MoveNext that returned false without
				// a further advance, indexes -1 or the last slot. Only a successful MoveNext makes
				// it valid.
				get { return _tokenizer._tokens[_index]; }
			}
		    /// <summary>
		    /// 次に進む
		    /// </summary>
		    /// <returns>次の列挙子に進むならTrue進まなかったらFalseを返す</returns>
			public bool MoveNext()
			{
				// The index stops at the last token. For example, with 3 tokens the index goes 0,
				// 1, 2 and the fourth call returns false.
				if( _index < _tokenizer._tokens.Length-1 )
				{
					_index++;
					return true;
				}

				return false;
			}

		    /// <summary>
		    /// 進めた列挙子を戻す
		    /// </summary>
			public void Reset()
			{
				 // Back to -1, the same state as a new enumerator.
				 _index = -1;
			}
		}
	}
}
