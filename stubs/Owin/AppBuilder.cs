// Stands in for the Owin package (Owin.IAppBuilder) and Microsoft.Owin.Hosting (WebApp.Start<T>(url)),
// which are not served here. WebApp.Start<T> runs T.Configuration(IAppBuilder) and serves the
// middleware it added (static files, then Web API) on an HttpListener until it is disposed.
namespace Owin
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>Builds the request pipeline; each middleware is a Func&lt;HttpListenerContext, Task&lt;bool&gt;&gt;
    /// that answers true when it has handled the request.</summary>
    public interface IAppBuilder
    {
        IAppBuilder Use(object middleware, params object[] args);
    }

    internal sealed class ListenerAppBuilder : IAppBuilder, IDisposable
    {
        private readonly List<Func<HttpListenerContext, Task<bool>>> _middleware = new List<Func<HttpListenerContext, Task<bool>>>();
        private HttpListener _listener;

        public IAppBuilder Use(object middleware, params object[] args)
        {
            _middleware.Add((Func<HttpListenerContext, Task<bool>>)middleware);
            return this;
        }

        public void Listen(string url)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(url.TrimEnd('/') + "/");
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        private async Task AcceptLoop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    continue;   // the loop ends when Dispose has closed the listener
                }
                var _ = Task.Run(() => Handle(context));
            }
        }

        private async Task Handle(HttpListenerContext context)
        {
            try
            {
                foreach (var middleware in _middleware)
                {
                    if (await middleware(context))
                        return;
                }
                context.Response.StatusCode = 404;
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                var body = Encoding.UTF8.GetBytes(e.ToString());
                context.Response.OutputStream.Write(body, 0, body.Length);
            }
            finally
            {
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener?.Close();
        }
    }
}

namespace Microsoft.Owin.Hosting
{
    using System;
    using global::Owin;

    public static class WebApp
    {
        /// <summary>Creates TStartup, calls its Configuration(IAppBuilder) and listens on url.</summary>
        public static IDisposable Start<TStartup>(string url)
        {
            var app = new ListenerAppBuilder();
            var startup = Activator.CreateInstance<TStartup>();
            var configuration = typeof(TStartup).GetMethod("Configuration", new[] { typeof(IAppBuilder) });
            try
            {
                configuration.Invoke(startup, new object[] { app });
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            app.Listen(url);
            return app;
        }
    }
}
