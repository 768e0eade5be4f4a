using Fit.Windows.Data.Types;
using Fit.Windows.IO;

namespace Fit.Windows.Data
{
	/// <summary>
	/// EMF+の1ページ分の印刷データ。読み込みはEmfと同じです。
	/// </summary>
	public class EmfPlus : Emf
	{
		/// <summary>
		/// 印刷データタイプ。
		/// </summary>
		public override DataType DataType
		{
			get { return DataType.EmfPlus; }
		}

		/// <summary>
		/// ストリームから1ページ分（ページヘッダとEMF+本体）を読み込みます。
		/// </summary>
		/// <param name="stream">印刷データストリーム。</param>
		/// <param name="tempFile">EMF+本体を追記する一時ファイル。</param>
		public EmfPlus( PrintDataStream stream, string tempFile )
			: base( stream, tempFile )
		{
		}
	}
}
