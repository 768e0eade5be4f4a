/*
 * Pairs one parsed EMF or EMF+ page with its page number. It derives the page's size at 100
 * percent from the header's paper size in micrometres, divided by Constants.DpiX and DpiY.
 * GetImage renders the body onto a bitmap sized from the paper size and the header resolution. The
 * Get methods turn header settings into display text through resource strings and caller formats.
 * Reading the body through Emf.PrintData may load it from the page's temp file.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using Fit.Windows.Client.Properties;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;

namespace Fit.Windows.Client.Preview
{
    /// <summary>
    /// One preview page: the parsed EMF/EMF+ page, its page number, the rendered image and the
    /// header texts shown under the viewer.
    /// </summary>
    internal class PreviewImage
    {
        private readonly int pageNumber;
        private readonly Emf emf;

        public PreviewImage(int pageNumber, Emf emf)
        {
            this.pageNumber = pageNumber;
            this.emf = emf;
        }

        /// <summary>ページ番号</summary>
        public int PageNumber
        {
            get { return this.pageNumber; }
        }

        /// <summary>ページの印刷データ</summary>
        public Emf EmfData
        {
            get { return this.emf; }
        }

        /// <summary>
        /// Width of the page at 100 percent. The same formula as PageViewerButton, so that the
        /// navigation frame there matches the viewer's scroll range.
        /// </summary>
        public double OrignalImageWidth
        {
            // For an A4 width of 210000, dividing by 2.54 gives about 82677.2, which is then
            // divided by Constants.DpiX.
            get { return (this.emf.Header.XSizeMicronMillimeters / 2.54) / Constants.DpiX; }
        }

        /// <summary>
        /// 100%表示時の高さ
        /// </summary>
        public double OrignalImageHeight
        {
            get { return (this.emf.Header.YSizeMicronMillimeters / 2.54) / Constants.DpiY; }
        }

        /// <summary>
        /// Renders the page on a white bitmap at the resolution in its header. For example, an A4
        /// page (210000 x 297000 µm) at 600 dpi gives 4960 x 7015 pixels. The caller owns the
        /// returned image and disposes it.
        /// </summary>
        /// <param name="smooth">アンチエイリアスを掛ける場合 true</param>
        public System.Drawing.Image GetImage(bool smooth)
        {
            // The page must still hold its body. PrintData is null once the body has been released
            // and is not kept in memory, and this method needs a non-null array.
            byte[] printData = this.emf.PrintData;
            int resolution = this.emf.Header.Resolution;
            // Pixels are micrometres times dpi over 25400, truncated: a 215900 µm Letter width at
            // 300 dpi gives 2550. A resolution of 0 gives a width of 0, and the Bitmap constructor
            // then throws ArgumentException.
            int width = (int)(this.emf.Header.XSizeMicronMillimeters * (double)resolution / 25400.0);
            int height = (int)(this.emf.Header.YSizeMicronMillimeters * (double)resolution / 25400.0);

            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            try
            {
                bitmap.SetResolution(resolution, resolution);
                using (MemoryStream stream = new MemoryStream(printData, 0, printData.Length, false))
                using (Metafile metafile = new Metafile(stream))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // A new ARGB bitmap is transparent, so clearing to white gives the page an
                    // opaque background wherever the metafile draws nothing.
                    graphics.Clear(Color.White);
                    // Smooth mode antialiases shapes and text and resamples with bicubic
                    // filtering. The other branch turns all of these off for hard-edged, faster
                    // output.
                    if (smooth)
                    {
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        graphics.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                    }
                    else
                    {
                        graphics.SmoothingMode = SmoothingMode.None;
                        graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                        graphics.PixelOffsetMode = PixelOffsetMode.None;
                        graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    }
                    // The metafile is stretched to fill the whole bitmap, whatever bounds it
                    // records for itself.
                    graphics.DrawImage(metafile, new Rectangle(0, 0, width, height));
                }
            }
            catch
            {
                bitmap.Dispose();
                throw;
            }
            return bitmap;
        }

        /// <summary>
        /// 印刷データ種別（EMF / EMFPlus）をフォーマットに従って返す
        /// </summary>
        public string GetDataType(string format)
        {
            string type = string.Empty;
            // Types other than EMF and EMF+ leave the text empty. Unlike the other Get methods,
            // this one still applies the format to the empty text.
            switch (this.emf.DataType)
            {
                case DataType.Emf:
                    type = "EMF";
                    break;
                case DataType.EmfPlus:
                    type = "EMFPlus";
                    break;
            }
            return string.Format(format, type);
        }

        /// <summary>
        /// 用紙サイズ（mm）をフォーマットに従って返す。{0} が幅、{1} が高さ
        /// </summary>
        public string GetPaperSize(string format)
        {
            // The header sizes are in micrometres: 210000 x 297000 gives "210 x 297mm".
            return string.Format(format, this.emf.Header.XSizeMicronMillimeters / 1000d, this.emf.Header.YSizeMicronMillimeters / 1000d);
        }

        /// <summary>
        /// 用紙名称をフォーマットに従って返す。該当する名称が無い場合は空文字
        /// </summary>
        public string GetPaperSizeName(string format)
        {
            PaperSize paperSize = this.emf.Header.PaperSize;
            string name = string.Empty;
            // Sizes with no match leave the name empty, so the result is an empty string, not a
            // formatted blank.
            if (paperSize.Equals(PaperSize.A3)) { name = Resources.Text_PaperSize_A3; }
            else if (paperSize.Equals(PaperSize.A4)) { name = Resources.Text_PaperSize_A4; }
            else if (paperSize.Equals(PaperSize.A5)) { name = Resources.Text_PaperSize_A5; }
            else if (paperSize.Equals(PaperSize.B4)) { name = Resources.Text_PaperSize_B4; }
            else if (paperSize.Equals(PaperSize.B5)) { name = Resources.Text_PaperSize_B5; }
            else if (paperSize.Equals(PaperSize.Continuous)) { name = Resources.Text_PaperSize_Continuous; }
            else if (paperSize.Equals(PaperSize.Letter)) { name = Resources.Text_PaperSize_Letter; }
            else if (paperSize.Equals(PaperSize.Postcard)) { name = Resources.Text_PaperSize_Postcard; }
            else if (paperSize.Equals(PaperSize.FreeSize)) { name = Resources.Text_PaperSize_Free; }

            return Format(format, name);
        }

        /// <summary>
        /// 用紙方向（縦・横）をフォーマットに従って返す
        /// </summary>
        public string GetPaperOrientation(string format)
        {
            Orientation orientation = this.emf.Header.Orientation;
            string text = string.Empty;
            // Only these three values have text; any other orientation gives an empty string.
            if (orientation.Equals(Orientation.Landscape)) { text = Resources.Text_Landscape; }
            else if (orientation.Equals(Orientation.Portrait)) { text = Resources.Text_Portrait; }
            else if (orientation.Equals(Orientation.Unknown)) { text = Resources.Text_Unknown; }

            return Format(format, text);
        }

        /// <summary>
        /// 印刷面（片面・両面の綴じ方向）をフォーマットに従って返す
        /// </summary>
        public string GetPrintSurface(string format)
        {
            DuplexMode duplexMode = this.emf.Header.DuplexMode;
            string text = string.Empty;
            // A duplex mode not listed here gives an empty string, like the other Get methods.
            if (duplexMode.Equals(DuplexMode.Top)) { text = Resources.Text_DuplexTop; }
            else if (duplexMode.Equals(DuplexMode.Left)) { text = Resources.Text_DuplexLeft; }
            else if (duplexMode.Equals(DuplexMode.Right)) { text = Resources.Text_DuplexRight; }
            else if (duplexMode.Equals(DuplexMode.SingleSide)) { text = Resources.Text_Simplex; }
            else if (duplexMode.Equals(DuplexMode.Unknown)) { text = Resources.Text_Unknown; }

            return Format(format, text);
        }

        /// <summary>
        /// An empty text gives an empty string, so the header carries no stray separator.
        /// </summary>
        private static string Format(string format, string text)
        {
            // Null and empty text both return an empty string without calling string.Format.
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return string.Format(format, text);
        }
    }
}
