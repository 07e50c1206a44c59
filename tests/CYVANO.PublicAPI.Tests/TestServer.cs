/*
 * Runs a local HTTP listener that starts lazily on first use. Each request's raw URL is logged,
 * its path mapped to a fixed answer, and the body written as UTF-8 before the response is closed.
 * Known paths get canned JSON, XML or a 304; any other path must end in a number, which becomes
 * the response status.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace CYVANO.PublicAPI.Tests
{
    /// <summary>
    /// A tiny HttpListener answering the few resources the tests ask for; /in-messages/{code}
    /// answers with that status code.
    /// </summary>
    internal static class TestServer
    {
        public const string Address = "http://localhost:18100/";

        /// <summary>
        /// Shared by every test in the process; entries are only ever added.
        /// </summary>
        public static readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();

        /// <summary>
        /// Lazy runs Start once even when tests call EnsureStarted at the same time.
        /// </summary>
        private static readonly Lazy<HttpListener> Listener = new Lazy<HttpListener>(Start);

        public static void EnsureStarted() => _ = Listener.Value;

        private static HttpListener Start()
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(Address);
            listener.Start();
            // Requests are served one at a time on a pool thread, each completed before the next
            // is awaited.
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await listener.GetContextAsync();
                    // RawUrl keeps the query string, which the sort test matches; routing below
                    // uses the path alone.
                    Requests.Enqueue(context.Request.RawUrl);
                    var body = Answer(context.Request.Url.AbsolutePath, context.Response);
                    // A null answer sends an empty body, as for 304.
                    var bytes = Encoding.UTF8.GetBytes(body ?? "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
            return listener;
        }

        private static string Answer(string path, HttpListenerResponse response)
        {
            switch (path)
            {
                case "/api/v1/account":
                    return "{\"login\":\"ivanov\",\"firstName\":\"Ivan\",\"middleName\":\"I.\",\"lastName\":\"Ivanov\"}";
                case "/api/v1/party":
                    return "{\"id\":7,\"shortNameEn\":\"Test Party\",\"identifiers\":[{\"type\":\"REP\",\"value\":\"P0001\"}]}";
                case "/api/v1/version":
                    return "{\"major\":2,\"minor\":1,\"build\":5}";
                case "/api/v1/out-messages":
                    return "{\"totalCount\":0,\"page\":0,\"pageSize\":10,\"messages\":[]}";
                case "/api/v1/out-messages/M1/xml":
                    response.AddHeader("Content-Disposition", "attachment; filename=\"M1 reply.xml\"");
                    response.ContentType = "application/xml";
                    return "<reply/>";
                case "/api/v1/in-messages/stream":
                    response.StatusCode = 304;
                    return null;
            }
            // Other paths take their status from the last segment: "/api/v1/in-messages/404" gives
            // 404, so that segment must be numeric.
            var code = int.Parse(path.Substring(path.LastIndexOf('/') + 1));
            response.StatusCode = code;
            // 500 gets the error contract, 304 an empty body, and every other code the text "not
            // json".
            return code == 500
                ? "{\"code\":\"E42\",\"message\":\"Boom\",\"method\":\"GET\",\"resource\":\"in-messages\",\"requestId\":\"R9\"}"
                : code == 304 ? null : "not json";
        }
    }
}
