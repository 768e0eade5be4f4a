using System.Windows.Input;
using Fit.Windows.Client.Properties;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// プレビューウィンドウのコマンド定義。PreviewWindow が CommandBinding で処理する。
    /// </summary>
    /// <remarks>
    /// The first gesture of each command is the one ImageToolBarButton shows in its tooltip, so
    /// the keys that have no readable name carry their own display string.
    /// </remarks>
    public static class Commands
    {
        /// <summary>拡大（Ctrl + ＋）</summary>
        public static readonly RoutedUICommand ZoomIn = new RoutedUICommand(
            Resources.Text_ZoomIn, "ZoomIn", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.OemPlus, ModifierKeys.Control, "Ctrl++"),
                new KeyGesture(Key.Add, ModifierKeys.Control, "Ctrl++"),
            });

        /// <summary>縮小（Ctrl + －）</summary>
        public static readonly RoutedUICommand ZoomOut = new RoutedUICommand(
            Resources.Text_ZoomOut, "ZoomOut", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.OemMinus, ModifierKeys.Control, "Ctrl+-"),
                new KeyGesture(Key.Subtract, ModifierKeys.Control, "Ctrl+-"),
            });

        /// <summary>全体表示（Ctrl + ＊）</summary>
        public static readonly RoutedUICommand ZoomExtent = new RoutedUICommand(
            Resources.Text_ZoomExtent, "ZoomExtent", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.Multiply, ModifierKeys.Control, "Ctrl+*"),
            });

        /// <summary>横幅合わせ（Ctrl + →）</summary>
        public static readonly RoutedUICommand ZoomToWidth = new RoutedUICommand(
            Resources.Text_ZoomToWidth, "ZoomToWidth", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.Right, ModifierKeys.Control),
            });

        /// <summary>高さ合わせ（Ctrl + ↓）</summary>
        public static readonly RoutedUICommand ZoomToHeight = new RoutedUICommand(
            Resources.Text_ZoomToHeight, "ZoomToHeight", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.Down, ModifierKeys.Control),
            });

        /// <summary>先頭ページ（Ctrl + Home）</summary>
        public static readonly RoutedUICommand MoveToPageFirst = new RoutedUICommand(
            Resources.Text_MoveToPageFirst, "MoveToPageFirst", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.Home, ModifierKeys.Control),
            });

        /// <summary>後方へのページ送り</summary>
        public static readonly RoutedUICommand MoveToPagePrevious = new RoutedUICommand(
            Resources.Text_MoveToPagePrevious, "MoveToPagePrevious", typeof(Commands));

        /// <summary>前方へのページ送り</summary>
        public static readonly RoutedUICommand MoveToPageNext = new RoutedUICommand(
            Resources.Text_MoveToPageNext, "MoveToPageNext", typeof(Commands));

        /// <summary>末尾ページ（Ctrl + End）</summary>
        public static readonly RoutedUICommand MoveToPageLast = new RoutedUICommand(
            Resources.Text_MoveToPageLast, "MoveToPageLast", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.End, ModifierKeys.Control),
            });

        /// <summary>倍率指定（倍率ボタンのドロップダウン）</summary>
        public static readonly RoutedUICommand ChangeZoomRate = new RoutedUICommand(
            Resources.Text_SpecifyMagnification, "ChangeZoomRate", typeof(Commands));

        /// <summary>印刷（Ctrl + P）</summary>
        public static readonly RoutedUICommand Print = new RoutedUICommand(
            Resources.Text_Print, "Print", typeof(Commands), new InputGestureCollection()
            {
                new KeyGesture(Key.P, ModifierKeys.Control),
            });

        /// <summary>閉じる</summary>
        public static readonly RoutedUICommand Close = new RoutedUICommand(
            Resources.Text_Close, "Close", typeof(Commands));
    }
}
