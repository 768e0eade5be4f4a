namespace Fit.Windows.Client.Util
{
		/// <summary>
		/// キーと値のセットを持つクラス
		/// </summary>
    public class KeyAndValue
    {
				/// <summary>
				/// キー
				/// </summary>
        private string key;

				/// <summary>
				/// 値
				/// </summary>
        private string value;

    	/// <summary>
    	/// キー
    	/// </summary>
			public string Key
			{
				// The key is stored exactly as given; null and empty strings are kept without any
				// check.
				get { return key; }
				set { key = value; }
			}
		
			/// <summary>
			/// 値
			/// </summary>
			public string Value
			{
				// `value` here is the backing field. The setter needs `this.value` because the
				// setter's own parameter has the same name.
				get { return value; }
				set { this.value = value; }
			}

				/// <summary>
				/// コンストラクタ
				/// </summary>
				public KeyAndValue(){}
		
        /// <summary>
        /// コンストラクタ
				/// セットされるキーと値
        /// </summary>
        /// <param name="key">セットされるキー</param>
        /// <param name="value">セットされる値</param>
        public KeyAndValue(string key, string value)
        {
            // Both fields are assigned as passed, so null keys or values are allowed.
            this.key = key;
            this.value = value;
        }

    }
}
