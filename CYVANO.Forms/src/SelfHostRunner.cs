/*
 * Hosts the forms web application in-process. The constructor must run first: it fills the static
 * state that controllers read (the compiled XSD schema set, the template map parsed from the forms
 * config and the connection string) and registers the draft model with UnityConfig. Start then
 * runs the OWIN host on a background task that blocks until Stop signals the event, after which
 * the host is disposed. Because that state is static, a second instance replaces it for all
 * controllers.
 */
namespace CYVANO.Forms
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Schema;

    using NLog;
    using NLog.Config;
    using NLog.Targets;
    using Newtonsoft.Json.Linq;

    using CYVANO.Gateway.Data;
    using CYVANO.Gateway.Models;

    using CYVANO.Forms.Common;
    using CYVANO.Forms.Controllers;

    using Microsoft.Owin.Hosting;

    //------------------------------------------------------------------------------
    public class SelfHostRunner
    {
        private ILogger _logger;

        public static XmlSchemaSet      XsdSchemas              { get; private set; }

        public static Assembly          ExecAssembly            { get; private set; }

        public static string            MessageDbConnection     { get; private set; }

        public static string            HostUrl                 { get { return _url; }}

        public static Dictionary<string, EditTemplateFormData>
                                        CodeToTemplateData      { get; set; } = new Dictionary<string, EditTemplateFormData>();

        private static string           _url = "";
        /// <summary>
        /// Starts unsignalled; Set in Stop lets the hosting task leave its using block and shut the
        /// server down.
        /// </summary>
        private ManualResetEvent        _startStop = null;    

        //------------------------------------------------------------------------------
        public SelfHostRunner(int port, string messageDbConnection, DraftMessagesModel draftMessagesModel)
        {           
            ExecAssembly        = Assembly.GetExecutingAssembly();    
            MessageDbConnection = messageDbConnection;
          
            _startStop          = new ManualResetEvent(false);
            // Binds to localhost on the given port only.
            _url                = $"http://localhost:{port}";

            _logger             = LogManager.GetLogger("SelfHostRunner");

            // Читаем файлы схем
            XsdSchemas = new XmlSchemaSet();

			// Schema read problems reported through the handler are written to the console by
			// ValidationCallback instead of stopping construction.
			XsdSchemas.Add(XmlSchema.Read(XmlReader.Create(ExecAssembly.GetManifestResourceStream("CYVANO.Forms.xsd.fpml-ext-merged-schema.xsd")), new ValidationEventHandler(ValidationCallback)));
			XsdSchemas.Add(XmlSchema.Read(XmlReader.Create(ExecAssembly.GetManifestResourceStream("CYVANO.Forms.xsd.fpml-recordkeeping-merged-schema.xsd")), new ValidationEventHandler(ValidationCallback)));
			XsdSchemas.Add(XmlSchema.Read(XmlReader.Create(ExecAssembly.GetManifestResourceStream("CYVANO.Forms.xsd.rts-repository-ext-merged-schema.xsd")), new ValidationEventHandler(ValidationCallback)));
			XsdSchemas.Add(XmlSchema.Read(XmlReader.Create(ExecAssembly.GetManifestResourceStream("CYVANO.Forms.xsd.xmldsig-core-schema.xsd")), new ValidationEventHandler(ValidationCallback)));

			// Compiled once so ValidateController can use the set on every request without
			// rebuilding it.
			XsdSchemas.Compile();

            // Читаем конфигурационный файл
            string configStr = GetResource.GetResourceString("CYVANO.Forms.wwwroot.src.editforms.config.json");

            // Each top-level JSON property becomes a key mapped to its deserialized
            // EditTemplateFormData, and the result replaces the initial empty dictionary.
            CodeToTemplateData = JObject.Parse(configStr).ToObject<Dictionary<string, EditTemplateFormData>>();

            // Кладём объект для доступа к БД
            UnityConfig.AddComponent(typeof(DraftMessagesModel), draftMessagesModel);
        }

        //------------------------------------------------------------------------------
        public void Start()
        {            
			Task.Run(() =>
			{
				try
				{                    
					// Disposing the host at the end of the using block stops the server, so the
					// task waits here until Stop sets the event.
					using (WebApp.Start<Startup>(_url))
					{
                        _startStop.WaitOne();
					}
				}
				catch(Exception e)
				{
					_logger.Error($"WebApp.Start<Startup>({_url})");
					_logger.Error(e.Message);
					_logger.Error(e.StackTrace);
					_logger.Error(e.InnerException);
				}
			});

			// Logged as soon as the task is queued, before the host has started. A startup failure
			// is only logged by the catch above and never reaches the caller.
			_logger.Info("\"View messages\" runs on the {0}", _url);
		}

        //------------------------------------------------------------------------------
        public void Stop()
        {
            _startStop.Set();
        }

        //------------------------------------------------------------------------------
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {            
            Console.WriteLine($"{args.Severity}. {args.Message}");
        }
    }
}
