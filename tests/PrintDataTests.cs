/*
 * Builds print files in memory and checks what the readers make of them. Each file is a tag header
 * padded to a fixed size, followed by pages that each carry a 100-byte header and a
 * length-prefixed body. PrintDataParser is given whole files, plain or gzip-compressed, and
 * reports type, compression and page count. Emf is driven page by page over one PrintDataStream
 * positioned past the file header, and all of its pages share one temp file whose lifetime follows
 * the pages. Raw data is handed back whole as a single Raw.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Fit.Windows.Data;
using Fit.Windows.Data.Types;
using Fit.Windows.IO;
using Xunit;

namespace Tests
{
    public class PrintDataTests
    {
        // One page: the 100-byte page header (layout of EmfHeader) and the body.
        static byte[] Page(int resolution, int paper, int orientation, int feedTray, int xSize, int ySize, byte[] body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            // An 8-byte version field: the text followed by zero padding.
            w.Write(Encoding.ASCII.GetBytes("V0750\0\0\0"));
            // Fifteen ints after the version, 8 + 15 × 4 = 68 bytes; the assertions below read
            // them back as resolution, paper, orientation, feed tray, duplex margin (10) and the
            // two sizes.
            int[] fields = { resolution, paper, orientation, 4960, 7016, 0, feedTray, 1, 10, 1, 0, 0, 0, xSize, ySize };
            foreach (int f in fields) w.Write(f);
            // Zeros from byte 68 up to byte 96; the 4-byte body length written next brings the
            // header to 100.
            w.Write(new byte[96 - 68]);
            w.Write((uint)body.Length);
            w.Write(body);
            return ms.ToArray();
        }

        // File header: the tag padded to 17 bytes (EMF) or 26 bytes (EMF+), then the pages.
        static byte[] PrintData(string tag, params byte[][] pages)
        {
            var ms = new MemoryStream();
            // 17 bytes for the plain EMF tag and 26 for any other tag, the tag zero-padded in both
            // cases.
            byte[] head = new byte[tag == "#SVF_EMF#" ? 17 : 26];
            Encoding.ASCII.GetBytes(tag).CopyTo(head, 0);
            ms.Write(head, 0, head.Length);
            foreach (byte[] p in pages) ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        static byte[] Gzip(byte[] data)
        {
            var ms = new MemoryStream();
            // Disposing the GZipStream writes the last compressed block first;
            // MemoryStream.ToArray still works after the stream is closed.
            using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(data, 0, data.Length);
            return ms.ToArray();
        }

        static byte[] Body(int length, byte seed)
        {
            // Byte i is seed + i, wrapping past 255, so bodies with different seeds differ and a
            // misplaced byte shows up.
            return Enumerable.Range(0, length).Select(i => (byte)(seed + i)).ToArray();
        }

        [Theory]
        [InlineData("#SVF_EMF#", DataType.Emf, false)]
        [InlineData("#SVF_EMF_PLUS#", DataType.EmfPlus, false)]
        [InlineData("#SVF_EMF_PLUS#", DataType.EmfPlus, true)]
        public void Parser_GivesTypeCompressionAndPageCount(string tag, DataType type, bool gzip)
        {
            // The second body is longer than the 8192-byte skip buffer.
            byte[] data = PrintData(tag, Page(600, 2, 0, 1, 210000, 297000, Body(300, 1)),
                                         Page(600, 3, 1, 2, 297000, 420000, Body(20000, 7)));
            // The same bytes either plain or gzipped, so the parser has to detect compression from
            // the data itself.
            var parser = new PrintDataParser(gzip ? Gzip(data) : data, null);

            Assert.Equal(type, parser.Type);
            Assert.Equal(gzip, parser.IsCompressData);
            // Two pages even though the second body (20000 bytes) is longer than one 8192-byte
            // skip, so counting must step over it fully.
            Assert.Equal(2, parser.getPageCount());
        }

        [Fact]
        public void Emf_ReadsPageHeadersAndBodiesUntilTheEnd()
        {
            string tag = "#SVF_EMF#";
            int fileHeader = 17;
            byte[] body1 = Body(300, 1), body2 = Body(9000, 5), body3 = Body(40, 9);
            byte[] data = PrintData(tag, Page(600, 2, 0, 1, 210000, 297000, body1),
                                         Page(600, 2, 0, 1, 210000, 297000, body2),
                                         Page(400, 3, 1, 2, 297000, 420000, body3));
            // Not the "svfdirectprint_" prefix: the service deletes those temp files when it starts.
            string temp = Path.Combine(Path.GetTempPath(), "printdatatests_" + Path.GetRandomFileName());
            var stream = new PrintDataStream(data);
            Assert.Equal(tag, stream.Tag);
            // The file header is read off first, leaving the stream at the first page header,
            // where Emf starts reading.
            Assert.Equal(fileHeader, stream.Read(new byte[fileHeader], 0, fileHeader));

            // Each call reads the next page from the shared stream, and all pages use the same
            // temp path.
            Func<Emf> next = () => new Emf(stream, temp);
            Emf p1 = next(), p2 = next(), p3 = next(), end = next();

            Assert.Equal("V0750", p1.Header.Version);
            Assert.Equal(600, p1.Header.Resolution);
            Assert.Equal(PaperSize.A4, p1.Header.PaperSize);
            Assert.Equal(Orientation.Portrait, p1.Header.Orientation);
            Assert.Equal(DuplexMode.Top, p1.Header.DuplexMode);
            Assert.Equal(CatchTray.Selected, p1.Header.CatchTray);
            Assert.Equal(10, p1.Header.DuplexMargin);
            Assert.Equal(210000, p1.Header.XSizeMicronMillimeters);
            Assert.Equal((uint)body1.Length, p1.Header.EmfLength);
            Assert.Equal(PaperSize.A3, p3.Header.PaperSize);
            Assert.Equal(Orientation.Landscape, p3.Header.Orientation);
            Assert.Equal(2, p3.Header.FeedTray);
            Assert.Equal(420000, p3.Header.YSizeMicronMillimeters);
            // The fourth read, past the last page, yields a header with EmfLength 0.
            Assert.Equal(0u, end.Header.EmfLength);

            Assert.Equal(body1, p1.PrintData);
            Assert.Equal(body2, p2.PrintData);
            Assert.Equal(body3, p3.PrintData);

            // Same settings with another body length compare equal; other settings do not.
            Assert.True(p2.Header.CompareTo(p1.Header));
            Assert.False(p3.Header.CompareTo(p2.Header));

            // A page whose memory copy is cleared reads its body again from the shared temp
            // file, which stays until the last page is released.
            p2.ClearData();
            p2.ReleasePrintData();
            // p1 is disposed and p2 released, but p3 still holds the temp file, so it must remain.
            p1.Dispose();
            Assert.True(File.Exists(temp));
            Assert.Equal(body3, p3.PrintData);
            // p3 was the last page holding the file, so disposing it removes it.
            p3.Dispose();
            Assert.False(File.Exists(temp));
        }

        [Fact]
        public void Parser_HandsRawDataWholeToRaw()
        {
            byte[] data = Encoding.ASCII.GetBytes("#SVF_PDF#%PDF-1.4\n" + new string('x', 10000) + "%%EOF\n");
            var parser = new PrintDataParser(data, null);

            Assert.Equal(DataType.RawData, parser.Type);
            IPrintData[] result = parser.DoParse();
            var raw = Assert.IsType<Raw>(Assert.Single(result));
            Assert.Equal(DataType.RawData, raw.DataType);
            // The length covers the tag too: the whole input of 9 + 9 + 10000 + 6 = 10024 bytes is
            // passed on unchanged.
            Assert.Equal(data.Length, raw.Stream.Length);
            var copy = new MemoryStream();
            raw.Stream.CopyTo(copy);
            Assert.Equal(data, copy.ToArray());
            raw.Dispose();
        }
    }
}
