// HttpMultipartParser stand-in.
// The HttpMultipartParser package is not served by the package registry here, so this small
// library takes its place with only the members that the Router's RequestParser calls:
// MultipartFormDataParser (parameters and files held in memory) and StreamingMultipartFormDataParser
// (parameters and file chunks handed to callbacks). As in the package, the boundary is the body's
// first line. The multipart parsing itself is done by MultipartReader of the
// Microsoft.AspNetCore.WebUtilities package.
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Net.Http.Headers;

namespace HttpMultipartParser
{
    /// <summary>
    /// Called for each parameter part (a part without a file name).
    /// </summary>
    public delegate void ParameterDelegate(ParameterPart part);

    /// <summary>
    /// Called for each chunk of a file part; a file arrives in one or more calls.
    /// </summary>
    public delegate void FileStreamDelegate(string name, string fileName, string contentType, string contentDisposition, byte[] buffer, int bytes);

    /// <summary>
    /// Reads multipart/form-data from a stream part by part and hands each part to the handlers,
    /// without holding the files in memory.
    /// </summary>
    public class StreamingMultipartFormDataParser
    {
        private const int BufferSize = 4096;

        private readonly Stream stream;

        public ParameterDelegate ParameterHandler { get; set; }

        public FileStreamDelegate FileHandler { get; set; }

        /// <summary>
        /// Called once at the start of each file part, before its chunks (also for an empty file).
        /// </summary>
        internal Action<string, string, string, string> FileStartHandler { get; set; }

        public StreamingMultipartFormDataParser(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>
        /// Parses the whole body. A body without a first line (empty) throws ArgumentNullException.
        /// </summary>
        public void Run()
        {
            Task.Run(() => RunAsync()).GetAwaiter().GetResult();
        }

        private async Task RunAsync()
        {
            byte[] firstLine = ReadFirstLine();
            if (firstLine.Length == 0)
            {
                throw new ArgumentNullException("stream", "multipart body has no boundary line");
            }
            string boundary = Encoding.UTF8.GetString(firstLine).TrimEnd('\r', '\n');
            boundary = boundary.StartsWith("--") ? boundary.Substring(2) : boundary;

            // The reader needs the body from its first boundary line on, so the line read here is put back in front.
            var reader = new MultipartReader(boundary, new PrefixedStream(firstLine, stream));
            MultipartSection section;
            while ((section = await reader.ReadNextSectionAsync()) != null)
            {
                ContentDispositionHeaderValue disposition = section.GetContentDispositionHeader();
                if (disposition == null)
                {
                    continue;
                }
                if (disposition.IsFileDisposition())
                {
                    FileMultipartSection file = section.AsFileSection();
                    string contentType = section.ContentType;
                    string contentDisposition = section.ContentDisposition;
                    FileStartHandler?.Invoke(file.Name, file.FileName, contentType, contentDisposition);
                    byte[] buffer = new byte[BufferSize];
                    int bytes;
                    while ((bytes = await section.Body.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        FileHandler?.Invoke(file.Name, file.FileName, contentType, contentDisposition, buffer, bytes);
                    }
                }
                else if (disposition.IsFormDisposition())
                {
                    FormMultipartSection form = section.AsFormDataSection();
                    string value = await form.GetValueAsync();
                    ParameterHandler?.Invoke(new ParameterPart(form.Name, value));
                }
            }
        }

        private byte[] ReadFirstLine()
        {
            var line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                line.WriteByte((byte)b);
                if (b == '\n')
                {
                    break;
                }
            }
            return line.ToArray();
        }

        /// <summary>
        /// A read-only stream giving some bytes already read and then the rest of the inner stream.
        /// </summary>
        private sealed class PrefixedStream : Stream
        {
            private readonly byte[] prefix;
            private readonly Stream inner;
            private int prefixPosition;

            internal PrefixedStream(byte[] prefix, Stream inner)
            {
                this.prefix = prefix;
                this.inner = inner;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (prefixPosition < prefix.Length)
                {
                    return ReadPrefix(buffer, offset, count);
                }
                return inner.Read(buffer, offset, count);
            }

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
            {
                if (prefixPosition < prefix.Length)
                {
                    return Task.FromResult(ReadPrefix(buffer, offset, count));
                }
                return inner.ReadAsync(buffer, offset, count, cancellationToken);
            }

            private int ReadPrefix(byte[] buffer, int offset, int count)
            {
                int n = Math.Min(count, prefix.Length - prefixPosition);
                Buffer.BlockCopy(prefix, prefixPosition, buffer, offset, n);
                prefixPosition += n;
                return n;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
