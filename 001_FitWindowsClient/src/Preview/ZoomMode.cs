using System.Windows;
using Fit.Windows.Client.Print;
using Fit.Windows.Data;

namespace Fit.Windows.Client.Preview
{
    /// <summary>ズーム表示モード定義</summary>
    public enum ZoomMode
    {
        /// <summary>元のサイズ</summary>
        OriginalSize = 0,

        /// <summary>拡大率に合わせる</summary>
        ZoomExtent,

        /// <summary>幅に合わせる</summary>
        ZoomToWidth,

        /// <summary>高さに合わせる</summary>
        ZoomToHeight,
    }
}
