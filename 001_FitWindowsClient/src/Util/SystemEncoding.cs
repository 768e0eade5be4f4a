using System.Text;

namespace Fit.Windows.Client.Util
{
		/// <summary>
		/// ローカルコードページと現在のアプリケーションドメインに関連付けられている既定の
		/// Windows ANSI コード ページのどちらか一致するエンコーディングオブジェクトを取得する静的クラス
		/// </summary>
    public static class SystemEncoding
    {
        /// <summary>
        /// This field is filled on first use and is never reset afterwards.
        /// </summary>
        private static Encoding _systemEncoding;

				/// <summary>
				/// ローカルコードページと現在のアプリケーションドメインに関連付けられている既定の
				/// Windows ANSI コード ページのどちらか一致するエンコーディングオブジェクトを取得する
				/// </summary>
				/// <returns>ローカルコードページと現在のアプリケーションドメインに関連付けられている既定の
				/// コントロールパネルの「地域と言語のオプション」で指定されている言語の設定</returns>
				public static Encoding SystemEncodeing
        {
            get
            {
                // Lazy set-up without a lock. Concurrent first calls each assign the same
                // Encoding.Default, so the result is the same either way.
                if (_systemEncoding == null)
                    SetupSystemEncoding();
                return _systemEncoding;
            }
        }
				/// <summary>
				/// SystemEncodeingプロパティをセットアップする
				/// </summary>
				static void SetupSystemEncoding()
        {
            // レキシコンでは、システムのエンコードを採用する。
            _systemEncoding = Encoding.Default;
        }
    }
}
