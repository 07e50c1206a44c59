// Stands in for Microsoft.AspNet.WebApi.Owin (UseWebApi), which is not served here: every request
// that reaches it is turned into an HttpRequestMessage and handed to System.Web.Http's HttpServer;
// the HttpResponseMessage it gives back is written to the listener's response.
namespace Owin
{
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Http;

    public static class WebApiAppBuilderExtensions
    {
        public static IAppBuilder UseWebApi(this IAppBuilder app, HttpConfiguration configuration)
        {
            var invoker = new HttpMessageInvoker(new HttpServer(configuration));

            Func<HttpListenerContext, Task<bool>> middleware = async context =>
            {
                var request = context.Request;
                using (var message = new HttpRequestMessage(new HttpMethod(request.HttpMethod), request.Url))
                {
                    if (request.HasEntityBody)
                        message.Content = new StreamContent(request.InputStream);

                    foreach (string name in request.Headers)
                    {
                        var values = request.Headers.GetValues(name);
                        if (!message.Headers.TryAddWithoutValidation(name, values))
                            message.Content?.Headers.TryAddWithoutValidation(name, values);
                    }

                    using (var response = await invoker.SendAsync(message, CancellationToken.None))
                    {
                        context.Response.StatusCode = (int)response.StatusCode;
                        foreach (var header in response.Headers)
                        {
                            if (!WebHeaderCollection.IsRestricted(header.Key, true))
                                context.Response.Headers.Add(header.Key, string.Join(",", header.Value));
                        }
                        if (response.Content != null)
                        {
                            var body = await response.Content.ReadAsByteArrayAsync();
                            if (response.Content.Headers.ContentType != null)
                                context.Response.ContentType = response.Content.Headers.ContentType.ToString();
                            context.Response.ContentLength64 = body.Length;
                            await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                        }
                    }
                }
                // This stub always ends the pipeline, even on a 404 with no matching route, where
                // Web API's OWIN adapter passes the request on to the next middleware.
                return true;
            };
            return app.Use(middleware);
        }
    }
}
