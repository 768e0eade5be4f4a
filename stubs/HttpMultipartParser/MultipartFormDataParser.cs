// HttpMultipartParser stand-in (see StreamingMultipartFormDataParser.cs): parses the whole
// multipart/form-data body at once and holds its parameters and files in memory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HttpMultipartParser
{
    public class MultipartFormDataParser
    {
        public List<FilePart> Files { get; private set; }

        private List<ParameterPart> Parameters { get; set; }

        public MultipartFormDataParser(Stream stream)
        {
            Files = new List<FilePart>();
            Parameters = new List<ParameterPart>();

            var parser = new StreamingMultipartFormDataParser(stream);
            parser.ParameterHandler += part => Parameters.Add(part);
            parser.FileStartHandler = (name, fileName, type, disposition) => Files.Add(new FilePart(name, new MemoryStream()));
            parser.FileHandler += (name, fileName, type, disposition, buffer, bytes) => Files[Files.Count - 1].Data.Write(buffer, 0, bytes);
            parser.Run();

            foreach (var file in Files)
            {
                file.Data.Position = 0;
            }
        }

        /// <summary>
        /// The value of the first parameter with that name, or null when there is none.
        /// </summary>
        public string GetParameterValue(string name)
        {
            ParameterPart part = Parameters.FirstOrDefault(p => p.Name == name);
            return part == null ? null : part.Data;
        }
    }

    /// <summary>
    /// A file part held in memory.
    /// </summary>
    public class FilePart
    {
        public string Name { get; private set; }

        public Stream Data { get; private set; }

        public FilePart(string name, Stream data)
        {
            Name = name;
            Data = data;
        }
    }

    /// <summary>
    /// A parameter part: its name and its value.
    /// </summary>
    public class ParameterPart
    {
        public string Name { get; private set; }

        public string Data { get; private set; }

        public ParameterPart(string name, string data)
        {
            Name = name;
            Data = data;
        }
    }
}
