using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Fit.Windows.Data;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// Holds the preview pages by page number. Pages arrive either through AddPreviewData (parsed
    /// print data, possibly on the parser thread) or from the caller's PreviewList, whose loaded
    /// RawData is parsed into a page the first time it is asked for.
    /// </summary>
    internal class PreviewImageContainer : INotifyPropertyChanged
    {
        private readonly object syncRoot = new object();
        private readonly Dictionary<int, PreviewImage> previewImages = new Dictionary<int, PreviewImage>();
        /// <summary>
        /// Pages parsed here from PreviewList data. The container made them, so it always
        /// disposes them, whatever Dispose is told about the print images.
        /// </summary>
        private readonly List<int> listPages = new List<int>();
        private int pageCount;
        private IPreviewList<PreviewData> previewList;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ページ数。Setting it, or adding a page, raises PropertyChanged("PageCount").
        /// </summary>
        public int PageCount
        {
            get
            {
                return this.pageCount;
            }
            set
            {
                this.pageCount = value;
                this.OnPropertyChanged("PageCount");
            }
        }

        /// <summary>表示中のページ番号</summary>
        public int CurrentPageNumber { get; set; }

        /// <summary>表示中のページ（データが無い場合は null）</summary>
        public PreviewImage CurrentPageData
        {
            get { return this.GetPreviewData(this.CurrentPageNumber); }
        }

        /// <summary>
        /// The caller's page list. Handing one in sets PageCount to its Count.
        /// </summary>
        public IPreviewList<PreviewData> PreviewList
        {
            get
            {
                return this.previewList;
            }
            set
            {
                this.previewList = value;
                if (value != null)
                {
                    this.PageCount = value.Count;
                }
            }
        }

        /// <summary>
        /// ページを追加する。PageCount grows to the highest page number held, so pages 5 to 7
        /// added to an empty container give a PageCount of 7.
        /// </summary>
        public void AddPreviewData(PreviewImage previewImage)
        {
            int count;
            lock (this.syncRoot)
            {
                this.previewImages[previewImage.PageNumber] = previewImage;
                count = Math.Max(this.pageCount, previewImage.PageNumber);
            }
            // Raised outside the lock: the window's handler waits for the UI thread, which may be
            // reading pages at the same time.
            this.PageCount = count;
        }

        /// <summary>
        /// 指定ページのデータを返す。無い場合は null
        /// </summary>
        public PreviewImage GetPreviewData(int pageNumber)
        {
            PreviewImage previewImage;
            lock (this.syncRoot)
            {
                if (this.previewImages.TryGetValue(pageNumber, out previewImage))
                {
                    return previewImage;
                }
            }

            // ページリストに読み込み済みのデータがあれば解析して保持する
            if (this.previewList == null || pageNumber < 1 || this.previewList.Count < pageNumber)
            {
                return null;
            }
            PreviewData previewData = this.previewList[pageNumber - 1];
            if (previewData == null || previewData.RawData == null)
            {
                return null;
            }

            previewImage = this.CreatePreviewImage(pageNumber, previewData.RawData);
            if (previewImage != null)
            {
                lock (this.syncRoot)
                {
                    // The worker thread and the UI thread can parse the same page at once; the
                    // first one stored is kept and the other copy released.
                    PreviewImage stored;
                    if (this.previewImages.TryGetValue(pageNumber, out stored))
                    {
                        previewImage.EmfData.Dispose();
                        return stored;
                    }
                    this.previewImages[pageNumber] = previewImage;
                    this.listPages.Add(pageNumber);
                }
            }
            return previewImage;
        }

        /// <summary>
        /// Parses one page of print data. Only the first EMF/EMF+ page is kept; any other parsed
        /// data is disposed.
        /// </summary>
        private PreviewImage CreatePreviewImage(int pageNumber, byte[] rawData)
        {
            PreviewImage previewImage = null;
            PrintDataParser parser = new PrintDataParser(rawData, null);
            try
            {
                foreach (IPrintData printData in parser.DoParse())
                {
                    if (previewImage == null && printData is Emf)
                    {
                        previewImage = new PreviewImage(pageNumber, (Emf)printData);
                    }
                    else
                    {
                        printData.Dispose();
                    }
                }
            }
            finally
            {
                parser.Close();
            }
            return previewImage;
        }

        /// <summary>
        /// 保持している全ページの印刷データをページ順に返す
        /// </summary>
        public IPrintData[] GetEmfs()
        {
            lock (this.syncRoot)
            {
                return this.previewImages.OrderBy(x => x.Key).Select(x => (IPrintData)x.Value.EmfData).ToArray();
            }
        }

        /// <summary>
        /// Releases the pages. The print data that was handed in is disposed only when
        /// disposePrintImages is true; pages parsed from PreviewList data are always disposed.
        /// </summary>
        public void Dispose(bool disposePrintImages)
        {
            lock (this.syncRoot)
            {
                foreach (KeyValuePair<int, PreviewImage> page in this.previewImages)
                {
                    if (disposePrintImages || this.listPages.Contains(page.Key))
                    {
                        page.Value.EmfData.Dispose();
                    }
                }
                this.previewImages.Clear();
                this.listPages.Clear();
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
