// Startup.cs
namespace CYVANO.Forms
{
    using System.Web.Http;

    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using Microsoft.Owin.FileSystems;
    using Microsoft.Owin.StaticFiles;
    using Owin;

    using CYVANO.Forms.Common;

    //------------------------------------------------------------------------------
    public class Startup
    {
        /// <summary>
        /// Logger named after the namespace; its file output exists only once Configuration has run
        /// ConfigureLogger.
        /// </summary>
        internal static readonly ILogger Log = LogManager.GetLogger(typeof(Startup).Namespace);

        public void Configuration(Owin.IAppBuilder appBuilder)
        {
            // Stored in a static field, so each call to Configuration replaces the one kept from
            // an earlier call.
            _httpConfig = new HttpConfiguration();

            ConfigureLogger();

            // Конфигурация юнити
            UnityConfig.RegisterComponents(_httpConfig);

            // Конфигурация ASPNET Web Api 
            _httpConfig.Routes.MapHttpRoute(
                name: "default",
                routeTemplate: "{controller}/{id}",
                defaults: new { id = RouteParameter.Optional });

            // Конфигурация статического сервера - отдачи файловой статики
            var options = new FileServerOptions()
            {
                EnableDefaultFiles = true,
                FileSystem = new EmbeddedResourceFileSystem(typeof(Startup).Assembly, "CYVANO.Forms.wwwroot")
            };

            // A request for a folder, including the site root, is answered with its index.html
            // from the embedded wwwroot resources.
            options.DefaultFilesOptions.DefaultFileNames = new[] { "index.html" };
            // Registered before Web API, so a path matching a static file is served by the file
            // server; other requests fall through to the controllers.
            appBuilder.UseFileServer(options);

            // Конфигурация ASPNET Web Api 
            appBuilder.UseWebApi(_httpConfig);
        }

        //------------------------------------------------------------------------------
        static void ConfigureLogger()
        {
            var logConfig = new LoggingConfiguration();
            var fileTarget = new FileTarget();

            // One file per day under the application's logs folder, named by the short date.
            fileTarget.FileName = @"${basedir}/logs/${shortdate}.log";
            fileTarget.Layout = @"${date:format=HH\:mm\:ss.fff} [${logger}] ${message}";

            logConfig.AddTarget("file", fileTarget);

            // Every logger at Trace level and above writes to the file.
            var rule = new LoggingRule("*", LogLevel.Trace, fileTarget);
            logConfig.LoggingRules.Add(rule);

            // Replaces any earlier NLog configuration for the whole process.
            LogManager.Configuration = logConfig;
        }

        private static HttpConfiguration _httpConfig;
    }
}
