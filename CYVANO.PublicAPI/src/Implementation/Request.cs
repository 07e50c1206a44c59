/*
 * Fluent builder for one HTTP request: With adds query parameters, Post adds file parts, and
 * CreateRequestMessage assembles a relative URL and an optional multipart body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace CYVANO.PublicAPI.Implementation
{
    internal sealed class Request
    {
        private readonly string _url;
        private readonly Dictionary<string, string> _queryParameters = new Dictionary<string, string>();
        private readonly List<FileContent> _files = new List<FileContent>();

        private Request(string url)
        {
            _url = url;
        }

        public string Url => _url;

        public static Request Create(string url)
        {
            return new Request(url);
        }

        public Request With(string key, object value)
        {
            if (value != null)
            {
                // Null values are skipped, and a repeated key overwrites the earlier value. Values
                // are converted with ToString and then escaped, so an enum goes by its name:
                // SortDirection.Desc becomes sortdir=Desc. Keys are used as given.
                _queryParameters[key] = Uri.EscapeDataString(value.ToString());
            }

            return this;
        }

        public Request Post(FileContent file)
        {
            if (file != null)
            {
                _files.Add(file);
            }

            return this;
        }

        public HttpRequestMessage CreateRequestMessage(HttpMethod method)
        {
            string resourceUri = _url;
            if (_queryParameters.Count > 0)
            {
                resourceUri += "?";
                // For example, page 2 and pageSize 50 give a query with page=2 and pageSize=50
                // joined by &.
                resourceUri += string.Join("&", _queryParameters.Select(p => $"{p.Key}={p.Value}"));
            }

            var requestMessage = new HttpRequestMessage(method, resourceUri);
            if (_files.Count > 0)
            {
                var multipartContent = new MultipartFormDataContent();
                requestMessage.Content = multipartContent;

                foreach (var file in _files)
                {
                    // Each file becomes a form part named after file.Name, in the order in which
                    // Post was called.
                    multipartContent.Add(new StreamContent(file.GetStream()), file.Name);
                }
            }

            return requestMessage;
        }
    }
}
