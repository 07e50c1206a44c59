// Stands in for Microsoft.Owin.StaticFiles (FileServerOptions, UseFileServer) and
// Microsoft.Owin.FileSystems (EmbeddedResourceFileSystem), which are not served here:
// GET/HEAD requests whose path names an embedded resource (or, for a folder, one of its
// default files) are answered with that resource; other requests go on down the pipeline.
namespace Microsoft.Owin.FileSystems
{
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Katana's IFileSystem offers TryGetFileInfo and TryGetDirectoryContents, while this stub has
    /// only OpenRead.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>Opens the file at subpath ("/a/b.js"), or returns null when there is none.</summary>
        Stream OpenRead(string subpath);
    }

    public class EmbeddedResourceFileSystem : IFileSystem
    {
        private readonly Assembly _assembly;
        private readonly string _baseNamespace;

        public EmbeddedResourceFileSystem(Assembly assembly, string baseNamespace)
        {
            _assembly = assembly;
            _baseNamespace = string.IsNullOrEmpty(baseNamespace) ? "" : baseNamespace + ".";
        }

        public Stream OpenRead(string subpath)
        {
            // Resource names join the folders with dots: /src/editforms/config.json -> <base>.src.editforms.config.json
            string name = _baseNamespace + subpath.TrimStart('/').Replace('/', '.');
            return subpath.EndsWith("/") ? null : _assembly.GetManifestResourceStream(name);
        }
    }
}

namespace Microsoft.Owin.StaticFiles
{
    using System.Collections.Generic;
    using Microsoft.Owin.FileSystems;

    public class DefaultFilesOptions
    {
        /// <summary>
        /// In this stub only index.html is a default file, while Katana's DefaultFilesOptions also
        /// lists default.htm, default.html and index.htm.
        /// </summary>
        public IList<string> DefaultFileNames { get; set; } = new List<string> { "index.html" };
    }

    public class FileServerOptions
    {
        public bool EnableDefaultFiles { get; set; }

        public IFileSystem FileSystem { get; set; }

        public DefaultFilesOptions DefaultFilesOptions { get; } = new DefaultFilesOptions();
    }
}

namespace Owin
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading.Tasks;
    using Microsoft.Owin.StaticFiles;

    public static class FileServerExtensions
    {
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".html", "text/html; charset=utf-8" }, { ".htm", "text/html; charset=utf-8" },
            { ".js", "application/javascript" }, { ".css", "text/css" }, { ".json", "application/json" },
            { ".xml", "text/xml" }, { ".xsd", "text/xml" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".jpg", "image/jpeg" }, { ".svg", "image/svg+xml" }, { ".ico", "image/x-icon" },
        };

        public static IAppBuilder UseFileServer(this IAppBuilder app, FileServerOptions options)
        {
            Func<HttpListenerContext, Task<bool>> middleware = async context =>
            {
                var request = context.Request;
                if (request.HttpMethod != "GET" && request.HttpMethod != "HEAD")
                    return false;

                string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
                var candidates = new List<string>();
                if (path.EndsWith("/"))
                {
                    if (options.EnableDefaultFiles)
                        foreach (var name in options.DefaultFilesOptions.DefaultFileNames)
                            candidates.Add(path + name);
                }
                else
                {
                    candidates.Add(path);
                }

                foreach (var candidate in candidates)
                {
                    string contentType;
                    if (!ContentTypes.TryGetValue(Path.GetExtension(candidate), out contentType))
                        continue;
                    using (var stream = options.FileSystem.OpenRead(candidate))
                    {
                        if (stream == null)
                            continue;
                        // This stub always answers 200 with the whole body, while Katana's static
                        // file middleware also answers conditional and range requests with 304 or
                        // 206.
                        context.Response.StatusCode = 200;
                        context.Response.ContentType = contentType;
                        context.Response.ContentLength64 = stream.Length;
                        if (request.HttpMethod == "GET")
                            await stream.CopyToAsync(context.Response.OutputStream);
                        return true;
                    }
                }
                return false;
            };
            return app.Use(middleware);
        }
    }
}
