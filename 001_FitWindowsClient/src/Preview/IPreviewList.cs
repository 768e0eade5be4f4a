/*
 * An indexed, enumerable list of preview pages that can report its load state, load one entry,
 * print, and supply a window title per index.
 */
using System.Collections;
using System.Collections.Generic;

namespace Fit.Windows.Client.Preview
{
    public interface IPreviewList<T> : IEnumerable<T>, IEnumerable where T : PreviewData
    {
        /// <summary>
        /// The indexer is typed PreviewData, not T.
        /// </summary>
        PreviewData this[int index]{ get; set; }

        int Count { get; }

        /// <summary>弊社内部利用専用OP</summary>
        bool IsAlive { get; }

        bool IsLoadCompleted { get; }

        void Print();

        /// <summary>エラー(=例外含み)が発生した場合は、NullかPreviewDataのErrorにContentにExceptionらしい内容を設定して返す</summary>
        /// <param name="index"></param>
        /// <returns></returns>
        PreviewData LoadData(int index);

        /// <summary>カスタムウィンドウタイトルを返す</summary>
        /// <returns></returns>
        string GetCustomWindowTitle(int index);
    }
}
