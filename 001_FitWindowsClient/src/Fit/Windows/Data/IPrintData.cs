using Fit.Windows.Data.Types;
using System;

namespace Fit.Windows.Data
{
    /// <summary>
    /// 印刷データ　基本情報
    /// </summary>
    public interface IPrintData : IDisposable
    {
        /// <summary>PrintData系共通の対象データタイプ判定用プロパティ</summary>
        DataType DataType { get; }
    }
}
