namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// One page of an IPreviewList. RawData holds the page's print data (EMF or EMF+ as the
    /// service sends it); it stays null until the page is loaded. A load that fails may return a
    /// PreviewData whose RawData is null and whose Content describes the error.
    /// </summary>
    public class PreviewData
    {
        /// <summary>ページの印刷データ（未読込・読込失敗時は null）</summary>
        public byte[] RawData { get; set; }

        /// <summary>読込失敗時のエラー内容（例外など）</summary>
        public object Content { get; set; }
    }
}
