namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// カーソル操作定義
    /// </summary>
    internal enum DragMode
    {
        //-----------------------
        None = 0,

        //-----------------------
        /// <summary>スナップ移動モード</summary>
        SnapMove,

        /// <summary>スクリーンドラッグモード</summary>
        PanDrag,

        /// <summary>ズームドラッグモード</summary>
        ZoomDrag,
    }
}
