/*
 * Carries the page number and the PreviewWindow of a preview page change. The constructor leaves
 * Data null, and it can be set afterward.
 */
using System;

namespace Fit.Windows.Client.Preview
{
    public class PreviewPageChangeEventArgs : EventArgs
    {
        public Int32 PageNumber { get; private set; }

        public PreviewWindow PreviewWindow { get; private set; }

        public Byte[] Data { get; set; }

        public PreviewPageChangeEventArgs(Int32 pageNumber, PreviewWindow previewWindow)
        {
            this.PageNumber = pageNumber;
            this.PreviewWindow = previewWindow;
        }
    }
}
