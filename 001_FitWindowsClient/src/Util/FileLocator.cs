/*
 * Wraps one file path and opens StreamReader or StreamWriter objects on it, resolving encoding
 * names through EncodingUtil; FileSize returns zero when the path is null, empty or missing.
 */
using System.IO;
using System.Text;

namespace Fit.Windows.Client.Util
{
	public class FileLocator
	{
		private string fileName;

		public string FileName
		{
			get { return fileName; }
		}

		public long FileSize
		{
			get
			{
				long len = 0;

				if (!string.IsNullOrEmpty(fileName))
				{
					FileInfo file = new FileInfo(fileName);

					if (file.Exists)
					{
						len = file.Length;
					}
				}

				return len;
			}
		}

		public FileLocator(string fileName)
		{
			this.fileName = fileName;
		}

		public TextReader GetTextReader(string encName)
		{
			return GetTextReader(EncodingUtil.GetEncoding(encName));
		}

		public TextReader GetTextReader(string encName, bool detectEncodingFromOrderMarks)
		{
			return GetTextReader(EncodingUtil.GetEncoding(encName), detectEncodingFromOrderMarks);
		}

		public TextReader GetTextReader(Encoding enc)
		{
			return new StreamReader(fileName, enc);
		}

		public TextReader GetTextReader(Encoding enc, bool detectEncodingFromOrderMarks)
		{
			// When detectEncodingFromOrderMarks is true, a byte order mark found in the file
			// overrides enc.
			return new StreamReader(fileName, enc, detectEncodingFromOrderMarks);
		}

		public TextWriter GetTextWriter(Encoding enc, bool fSync)
		{
			// Passing false for append truncates and overwrites any existing file instead of
			// extending it.
			return new StreamWriter(fileName, false, enc);
		}

		public override string ToString()
		{
			return FileName;
		}
	}
}
