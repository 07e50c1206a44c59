using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Wrapper for files passed to and returned by API.
    /// </summary>
    public sealed class FileContent
    {
        private const string OCTET_STREAM = "application/octet-stream";

        private readonly string _name;
        private readonly string _contentType;
        private readonly Func<Stream> _streamFactory;

        private FileContent(string name, string contentType, Func<Stream> streamFactory)
        {
            _name = name;
            _contentType = contentType;
            _streamFactory = streamFactory;
        }

        /// <summary>
        /// Gets the name of content.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets the content type;
        /// </summary>
        public string ContentType => _contentType;

        /// <summary>
        /// Opens stream for reading content.
        /// Client code is responsible for closing stream after reading is finished.
        /// </summary>
        public Stream GetStream()
        {
            return _streamFactory();
        }

        /// <summary>
        /// Saves content to file.
        /// </summary>
        public void Save(string path)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            using (var outputStream = File.Open(path, FileMode.Create))
            using (var inputStream = GetStream())
            {
                inputStream.CopyTo(outputStream);
                outputStream.Flush();
            }
        }

        /// <summary>
        /// Copies content to array of bytes.
        /// </summary>
        public byte[] ToByteArray()
        {
            using (var stream = GetStream())
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Creates file content from file.
        /// </summary>
        public static FileContent FromFile(string path, string contentType = null)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));

            return FromFile(Path.GetFileName(path), path, contentType);
        }

        /// <summary>
        /// Creates file content from file.
        /// </summary>
        public static FileContent FromFile(string name, string path, string contentType = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException(nameof(path));
            if (string.IsNullOrEmpty(contentType))
                contentType = OCTET_STREAM;

            return new FileContent(name, contentType, () => File.OpenRead(path));
        }

        /// <summary>
        /// Creates file content from byte array.
        /// </summary>
        public static FileContent FromByteArray(string name, byte[] bytes, string contentType = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (bytes == null)
                throw new ArgumentNullException(nameof(bytes));

            return new FileContent(name, contentType, () => new MemoryStream(bytes));
        }

        /// <summary>
        /// Creates file content from string.
        /// </summary>
        public static FileContent FromString(string name, string str, Encoding encoding = null,
            string contentType = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (str == null)
                throw new ArgumentNullException(nameof(str));

            encoding = encoding ?? Encoding.UTF8;
            var bytes = encoding.GetBytes(str);
            return FromByteArray(name, bytes, contentType);
        }

        /// <summary>
        /// Creates file content from stream.
        /// </summary>
        public static FileContent FromStream(string name, Stream stream, string contentType = null)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException(nameof(name));
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (string.IsNullOrEmpty(contentType))
                contentType = OCTET_STREAM;

            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return FromByteArray(name, memoryStream.ToArray(), contentType);
            }
        }

        internal static async Task<FileContent> FromHttpResponseAsync(HttpResponseMessage responseMessage)
        {
            var filename = responseMessage.Content.Headers.ContentDisposition != null
                ? responseMessage.Content.Headers.ContentDisposition.FileName?.Trim('"')
                : string.Empty;
            var contentType = responseMessage.Content.Headers.ContentType != null
                ? responseMessage.Content.Headers.ContentType.MediaType
                : OCTET_STREAM;
            var bytes = await responseMessage.Content.ReadAsByteArrayAsync();

            return new FileContent(filename, contentType, () => new MemoryStream(bytes));
        }
    }
}
