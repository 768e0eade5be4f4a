using System.Collections.Specialized;

namespace Fit.Windows.Client.Util
{
		/// <summary>
		/// プロパティを取得するクラス
		/// </summary>
    public class Properties : OrderedDictionary
    {
			/// <summary>
			/// キーと値をセットして取得する
			/// </summary>
			/// <param name="key">セットするキー</param>
			/// <param name="def">デフォルトの値</param>
			/// <returns>セットされた値を返す</returns>
			public object GetProperty(object key, object def)
        {
            // The OrderedDictionary indexer returns null for a missing key, so a key stored with a
            // null value also yields `def`.
            object val = this[key];
            if ( val == null )
            {
                return def;
            }
            return val;
        }
    }
}
