using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using RepositoryHtmlPrintForm;

namespace RepositoryServer
{
    /// <summary>
    /// The repository's HTTP API (/api/v1/...) on an HttpListener: Basic authentication against
    /// the accounts, JSON answers, files as attachments, errors as {code, message, method,
    /// resource, requestId}.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private const string StylesheetsPrefix = "RepositoryHtmlPrintForm.xslt.";
        private const int DefaultPageSize = 20;
        private const int DefaultChunkSize = 100;

        private static readonly JsonSerializerSettings Json = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };

        private readonly ServerSettings _settings;
        private readonly Store _store = new Store();
        private readonly Processor _processor;
        private readonly HttpListener _listener = new HttpListener();
        private long _requestNumber;

        public ApiServer(ServerSettings settings)
        {
            _settings = settings;
            _processor = new Processor(_store, settings);
            GenerateHtml.XsltFolderPath = StylesheetsPrefix;
        }

        public string Address { get; private set; }

        public void Start(int port)
        {
            Address = $"http://localhost:{port}/";
            _listener.Prefixes.Add(Address);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "listener" }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
            _processor.Dispose();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.RawUrl.Split('?')[0];
            try
            {
                var account = Authenticate(request);
                if (account == null)
                {
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"repository\"");
                    response.StatusCode = 401;
                }
                else
                {
                    var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                    if (segments.Length < 3 || segments[0] != "api" || segments[1] != "v1")
                        throw new ApiException(404);
                    Route(request.HttpMethod, segments.Skip(2).ToArray(), request, response, account);
                }
            }
            catch (ApiException e) when (e.Status == 304 || e.Status == 404)
            {
                response.StatusCode = e.Status;
            }
            catch (Exception e)
            {
                var api = e as ApiException;
                response.StatusCode = api?.Status ?? 500;
                WriteJson(response, new ErrorContract
                {
                    Code = api?.Code ?? "E_INTERNAL_ERROR",
                    Message = e.Message,
                    Method = request.HttpMethod,
                    Resource = path,
                    RequestId = Interlocked.Increment(ref _requestNumber).ToString(),
                });
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private AccountSettings Authenticate(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string credential;
            try
            {
                credential = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            var colon = credential.IndexOf(':');
            return colon < 0 ? null : _settings.FindAccount(credential.Substring(0, colon), credential.Substring(colon + 1));
        }

        private void Route(string method, string[] s, HttpListenerRequest request, HttpListenerResponse response, AccountSettings account)
        {
            var query = request.QueryString;
            if (method == "POST")
            {
                if (s.Length != 1 || s[0] != _store.InMessages.Name)
                    throw new ApiException(405, "METHOD_NOT_ALLOWED", $"{method} is not allowed here");
                PostMessage(request, response, account);
                return;
            }
            if (method != "GET")
                throw new ApiException(405, "METHOD_NOT_ALLOWED", $"{method} is not allowed here");

            var ownParty = _settings.FindParty("REP", account.Party);
            switch (s[0])
            {
                case "version" when s.Length == 1:
                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    WriteJson(response, new { major = version.Major, minor = version.Minor, build = version.Build });
                    return;
                case "account" when s.Length == 1:
                    WriteJson(response, new { login = account.Login, firstName = account.FirstName, middleName = account.MiddleName, lastName = account.LastName });
                    return;
                case "party" when s.Length == 1:
                    WriteJson(response, new Party
                    {
                        Id = ownParty.Id, ShortNameEn = ownParty.ShortNameEn, ShortNameRu = ownParty.ShortNameRu,
                        FullNameEn = ownParty.FullNameEn, FullNameRu = ownParty.FullNameRu, IsNonReportingParty = ownParty.IsNonReportingParty,
                        Identifiers = ownParty.Identifiers.Where(i => i.Type == "REP").Take(1).ToArray(),
                    });
                    return;
                case "parties" when s.Length == 1 && query["id"] != null:
                    WriteJson(response, _settings.FindParty(query["type"] ?? "REP", query["id"]) ?? throw new ApiException(404));
                    return;
                case "parties" when s.Length == 1:
                    var withIds = string.Equals(query["includeIds"], "true", StringComparison.OrdinalIgnoreCase);
                    WriteJson(response, new { parties = _settings.Parties.Select(p => withIds ? p : p.WithoutIdentifiers()) });
                    return;
                case "parties" when s.Length == 2:
                    WriteJson(response, _settings.Parties.FirstOrDefault(p => p.Id.ToString() == s[1]) ?? throw new ApiException(404));
                    return;
            }

            var collection = _store.All.FirstOrDefault(c => c.Name == s[0]) ?? throw new ApiException(404);
            if (s.Length == 1)
            {
                WriteJson(response, List(collection, account.Party, query));
                return;
            }
            if (s.Length == 2 && s[1] == "stream")
            {
                WriteJson(response, Stream(collection, account.Party, query));
                return;
            }

            ItemVersion chosen;
            var name = s[1];
            lock (_store.Sync)
            {
                var item = _store.Find(collection, s[1]);
                if (item == null || !item.Parties.Contains(account.Party))
                    throw new ApiException(404);
                if (s.Length == 2)
                {
                    if (long.TryParse(query["since"], out var since) && item.Info.Revision <= since)
                        throw new ApiException(304);
                    chosen = item.Current;
                }
                else if (s[2] == "history" && collection.HasHistory)
                {
                    if (s.Length == 3)
                    {
                        WriteJson(response, new { histories = item.Versions.Select(v => v.Info).ToArray() });
                        return;
                    }
                    if (!int.TryParse(s[3], out var number) || number < 0 || number >= item.Versions.Count)
                        throw new ApiException(404);
                    chosen = item.Versions[number];
                    name += "-" + number;
                    s = new[] { s[0], s[1] }.Concat(s.Skip(4)).ToArray();
                }
                else
                {
                    chosen = item.Current;
                }
            }

            switch (s.Length == 2 ? "" : s[2])
            {
                case "":
                    WriteJson(response, chosen.Info);
                    return;
                case "xml" when s.Length == 3:
                    WriteFile(response, name + ".xml", "application/xml", chosen.Xml);
                    return;
                case "xml-print-form" when s.Length == 3:
                    WriteFile(response, name + ".html", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(PrintForm(chosen.Xml)));
                    return;
                case "attachment" when s.Length == 3:
                    var attachment = chosen.Attachment ?? throw new ApiException(404);
                    WriteFile(response, attachment.Name ?? name + ".bin", attachment.ContentType ?? "application/octet-stream", attachment.Content);
                    return;
                default:
                    throw new ApiException(404);
            }
        }

        private static string PrintForm(byte[] xml)
        {
            string text;
            using (var reader = new StreamReader(new MemoryStream(xml), Encoding.UTF8, true))
                text = reader.ReadToEnd();
            var html = GenerateHtml.Html(text);
            if (!html.TrimStart().StartsWith("<"))
                throw new ApiException(500, "PRINT_FORM_FAILED", html);
            return html;
        }

        private ListPage List(Collection collection, string party, System.Collections.Specialized.NameValueCollection query)
        {
            var page = int.TryParse(query["page"], out var p) ? p : 0;
            var pageSize = int.TryParse(query["pageSize"], out var size) ? size : DefaultPageSize;
            if (page < 0 || pageSize < 0)
                throw new ApiException(400, "BAD_REQUEST", "page and pageSize must not be negative");
            var sortBy = query["sortby"] ?? "Id";
            var descending = string.Equals(query["sortdir"], "Desc", StringComparison.OrdinalIgnoreCase);

            List<ItemInfo> items;
            lock (_store.Sync)
                items = collection.Items.Values.Where(i => i.Parties.Contains(party)).Select(i => i.Info).ToList();
            var key = collection.InfoType.GetProperty(sortBy, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)
                ?? throw new ApiException(400, "BAD_SORT", $"{collection.Name} cannot be sorted by {sortBy}");
            var sorted = descending
                ? items.OrderByDescending(i => key.GetValue(i)).ToList()
                : items.OrderBy(i => key.GetValue(i)).ToList();

            var hasNext = pageSize > 0 && (long)(page + 1) * pageSize < sorted.Count;
            return new ListPage
            {
                TotalCount = sorted.Count,
                Page = page,
                PageSize = pageSize,
                Messages = sorted.Skip(page * pageSize).Take(pageSize).ToList(),
                NextPageUrl = hasNext ? $"/api/v1/{collection.Name}?page={page + 1}&pageSize={pageSize}&sortby={sortBy}&sortdir={(descending ? "Desc" : "Asc")}" : null,
            };
        }

        private StreamChunk Stream(Collection collection, string party, System.Collections.Specialized.NameValueCollection query)
        {
            var since = long.TryParse(query["since"], out var s) ? s : 0;
            var max = int.TryParse(query["max"], out var m) && m > 0 ? m : DefaultChunkSize;
            List<ItemInfo> newer;
            lock (_store.Sync)
                newer = collection.Items.Values.Where(i => i.Parties.Contains(party) && i.Info.Revision > since)
                    .Select(i => i.Info).OrderBy(i => i.Revision).ToList();
            if (newer.Count == 0)
                throw new ApiException(304);
            var chunk = newer.Take(max).ToList();
            var last = chunk[chunk.Count - 1].Revision;
            return new StreamChunk
            {
                RemainingCount = newer.Count - chunk.Count,
                LastRevision = last,
                ChunkSize = max,
                Messages = chunk,
                NextPageUrl = newer.Count > chunk.Count ? $"/api/v1/{collection.Name}/stream?since={last}&max={max}" : null,
            };
        }

        private void PostMessage(HttpListenerRequest request, HttpListenerResponse response, AccountSettings account)
        {
            byte[] body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = memory.ToArray();
            }
            var parts = Multipart.Parse(request.ContentType, body);
            if (parts.Count == 0)
                throw new ApiException(400, "BAD_REQUEST", "The request carries no multipart/form-data part with the message");
            var attachment = parts.Count > 1 ? parts[1] : null;
            var posted = _processor.Post(account, parts[0].Content, attachment);
            response.StatusCode = 201;
            response.AddHeader("Location", $"/api/v1/{_store.InMessages.Name}/{posted.Id}");
            WriteJson(response, posted);
        }

        private static void WriteJson(HttpListenerResponse response, object value)
        {
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, Json));
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteFile(HttpListenerResponse response, string name, string contentType, byte[] content)
        {
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=\"" + name.Replace("\"", "") + "\"");
            response.ContentLength64 = content.Length;
            response.OutputStream.Write(content, 0, content.Length);
        }
    }

    internal sealed class ApiException : Exception
    {
        public ApiException(int status, string code = null, string message = null) : base(message ?? "HTTP " + status)
        {
            Status = status;
            Code = code;
        }

        public int Status { get; }
        public string Code { get; }
    }
}
