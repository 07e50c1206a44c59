/*
 * Serves the /xml endpoint for reading and saving draft XML messages. POST returns a stored
 * draft's XML re-serialized as readable text, while PUT either overwrites an existing draft or
 * inserts a new one parsed from the posted XML. Both PUT branches write to the messages database
 * inside a transaction and only afterwards update the shared DraftMessagesModel, so the in-memory
 * model is changed only for data that was committed. The header's messageId element is found by
 * local name regardless of namespace and stored as UserId, and GetMessageType derives the stored
 * Type from the root element's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using LinqToDB;
using NLog;
using CYVANO.Gateway.Data;
using CYVANO.Gateway.Data.Interfaces;
using CYVANO.Gateway.Data.MessagesDb;
using CYVANO.Gateway.Models;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYVANO.Forms.Controllers
{
    public class ValidationResults
    {
        /// <summary>
        /// True exactly when validationResults is empty; the list must be assigned first, because
        /// the getter reads its Count.
        /// </summary>
        public bool isSuccess
        {
            get
            {
                return validationResults.Count == 0;
            }
        }

        public List<ValidationResult> validationResults { get; set; }
    }

    /// <summary>
    /// Validation result from Validator
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Severity of the issue being reported
        /// </summary>
        public string severity { get; set; }

        /// <summary>
        /// Description of the issue being reported
        /// </summary>
        public string message { get; set; }
    }
   
    /// <summary>
    /// Объект,описывающий сообщение
    /// </summary>
    public class MessageContract
    {
        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        public long id { get; set; }
        /// <summary>
        /// Тип сообщения (draft,new)
        /// </summary>
        public string type { get; set; }       
    }

    /// <summary>
    /// Объект,описывающий сообщение
    /// </summary>
    public class MessageContractExt:MessageContract
    {        
        /// <summary>
        /// Идентификатор пользователя
        /// </summary>
        public string userId { get; set; }
        /// <summary>
        /// Xml-строка
        /// </summary>
        public string xmlString { get; set; }
    }

    /// <summary>
    /// Класс для работы с  xml-файлами
    /// </summary>
    public class XmlController : ApiController
    {
        /// <summary>
        /// Connection factory: each action creates its own connection and disposes it at the end of
        /// a using block.
        /// </summary>
        private IDatabaseTools<MessagesDb> _dbTools;

        /// <summary>
        /// In-memory draft model that is kept in step with the DraftMessages table after each
        /// committed write.
        /// </summary>
        private DraftMessagesModel _draftMessagesModel;

        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="dbTools">Работа с БД</param>
        /// <param name="draftMessagesModel">Модель черновиков</param>
        public XmlController(IDatabaseTools<MessagesDb> dbTools, DraftMessagesModel draftMessagesModel)
        {
            _dbTools = dbTools;
            _draftMessagesModel = draftMessagesModel;
        }

        /// <summary>
        /// Загружает xml-файл по идентификатору сообщения.
        /// </summary>
        /// <param name="message">Идентификатор сообщения</param>
        /// <returns>Загруженная xml</returns>
        [HttpPost]
        [Route("~/xml")]
        public MessageContractExt Post([FromBody]MessageContract message)
        {

            // Only "draft" is handled here; any other type, including null, falls through to the
            // default branch.
            switch (message.type)
            {

                case "draft":
                    string xml;
                    string userId;

                    using (var db = _dbTools.Create())
                    {
                        // An unknown id is not an error: xml and userId become empty strings and
                        // the reply carries an empty xmlString.
                        var draft = db.DraftMessages.FirstOrDefault(_ => _.Id == message.id);
                        if (draft != null)
                        {
                            xml = draft.XmlContent;
                            userId = draft.UserId;
                        }
                        else
                        {
                            xml = "";
                            userId = "";
                        }
                    }

                    //Преобразуем в читабельный формат
                    var xDoc = xml == "" ? null : XDocument.Parse(xml);
                    // Parsing and re-serializing with SaveOptions.None gives indented output;
                    // stored content that is not well-formed XML makes XDocument.Parse throw.
                    return new MessageContractExt { id = message.id, type = "draft", userId = userId, xmlString = xDoc?.ToString(SaveOptions.None) ?? "" };

                default:
                    // The unsupported-type reply reuses the contract, so id stays 0, type and
                    // userId stay null, and the text travels in xmlString.
                    return new MessageContractExt { xmlString = $"Receives type '{message.type}' does not support." };
            }
        }

        /// <summary>
        /// Сохраняет отредактированное сообщение
        /// </summary>
        /// <param name="message">Сообщение</param>
        /// <returns>Сообщение для пользователя</returns>
        [HttpPut]
        [Route("~/xml")]
        public async Task<HttpResponseMessage> Put([FromBody]MessageContractExt message)
        {

            // PUT with type "draft" overwrites an existing row, "new" inserts one, and anything
            // else gets 501 Not Implemented.
            switch (message.type)
            {
                case "draft":

                    // The connection and the transaction are both disposed at the end of the
                    // block, so an exception before Commit leaves no change committed.
                    using (var db = _dbTools.Create())
                    using (var tran = db.BeginTransaction())
                    {
                        var draft = db.DraftMessages.FirstOrDefault(_ => _.Id == message.id);

                        // A missing id is rolled back explicitly and answered with 404 before
                        // anything is written.
                        if (draft == null)
                        {
                            string messageErr = $"Message: #{message.id} does not exist!";
                            tran.Rollback();
                            return Request.CreateResponse(HttpStatusCode.NotFound, messageErr);
                        }

                        draft.XmlContent = message.xmlString;

                        var xDoc = XDocument.Parse(message.xmlString);
                        // Matching on local-name() accepts the header under any namespace; the
                        // element must exist, because its Value is read directly.
                        var messageId = xDoc.XPathSelectElement("//*[local-name()='header']/*[local-name()='messageId']").Value;
                        // The row is changed by a direct UPDATE that sets both the XML and UserId,
                        // so a header messageId of "M-7" makes the row's UserId "M-7".
                        db.DraftMessages.Where(_ => _.Id == message.id)
                            .Set(_ => _.XmlContent, message.xmlString)
                            .Set(_ => _.UserId, messageId)
                            .Update();

                        // The commit comes before logging and the model update, so the model never
                        // reflects a rolled-back change.
                        tran.Commit();
                        Startup.Log.Info($"Message: #{message.id} / #{messageId} has been updated.");
                        //Обновляем черновик в модели
                        _draftMessagesModel.UpdateXmlModelMessage(draft.Id, message.xmlString, messageId);
                    }

                    return Request.CreateResponse(HttpStatusCode.OK, "Saving of xml was successfully.");


                case "new":

                    // Both values are declared outside the using block because newMessId is still
                    // needed for the reply URL after the connection is disposed.
                    var userId = "";
                    var newMessId = 0L;

                    using (var db = _dbTools.Create())
                    using (var tran = db.BeginTransaction())
                    {
                        var xmlDoc = XDocument.Parse(message.xmlString);
                        // For a new message, the header messageId becomes its UserId and serves as
                        // the key for the duplicate check.
                        userId = xmlDoc.XPathSelectElement("//*[local-name()='header']/*[local-name()='messageId']").Value;


                        // If any draft already has this UserId, the insert is rolled back and
                        // refused with 409 Conflict, so a repeated "new" PUT with the same header
                        // messageId is rejected.
                        var exists = db.DraftMessages.FirstOrDefault(_ => _.UserId == userId);
                        if (exists != null)
                        {
                            string messageErr = $"Message: #{message.id} exists!";
                            tran.Rollback();
                            return Request.CreateResponse(HttpStatusCode.Conflict, messageErr);
                        }

                        // The insert returns the database-generated Int64 identity; FileName is
                        // messageId plus ".xml" ("M-7" gives "M-7.xml"), DateTime is parsed from
                        // creationTimestamp, and Type comes from the root element via
                        // GetMessageType.
                        newMessId = db.DraftMessages.InsertWithInt64Identity(() => new CYVANO.Gateway.Data.MessagesDb.DraftMessage

                        {
                            FileName = xmlDoc.XPathSelectElement("//*[local-name()='header']/*[local-name()='messageId']").Value + ".xml",
                            DateTime = DateTime.Parse(xmlDoc.XPathSelectElement("//*[local-name()='header']/*[local-name()='creationTimestamp']").Value),
                            PacketName = "", //PacketName на данном этапе неопределен. Это атрибут пакета. Отдельного сообщения.
                            Type = GetMessageType(xmlDoc.Root.Name.LocalName),
                            UserId = userId,
                            ValidationErrors = "",
                            XmlContent = message.xmlString,
                            IsSent = YesNoEnum.No,
                        });

                        // The new row is read back so the model receives the values exactly as
                        // they were stored.
                        var draft = db.DraftMessages.FirstOrDefault(_ => _.Id == newMessId);

                        tran.Commit();
                        Startup.Log.Info($"Message: #{draft.UserId}/{draft.Id} has been added.");

                        // The model copy is added only after commit, built from the read-back row
                        // with the new identity as its Id.
                        await _draftMessagesModel.AddAsync(new CYVANO.Gateway.Models.DraftMessage
                        {
                            Id = newMessId,
                            FileName = draft.FileName,
                            DateTime = draft.DateTime,
                            PacketName = draft.PacketName,
                            Type = draft.Type,
                            UserId = draft.UserId,
                            ValidationErrors = draft.ValidationErrors,
                            XmlContent = draft.XmlContent,
                            IsSent = YesNoEnum.No
                        });
                    }

                    // The reply body is a link to the new draft, so newMessId 42 gives HostUrl
                    // followed by "/draft/42".
                    var widgetUrl = $"{SelfHostRunner.HostUrl}/draft/{newMessId}";

                    return Request.CreateResponse(HttpStatusCode.OK, widgetUrl);

                default:
                    return Request.CreateResponse(HttpStatusCode.NotImplemented, $"Receives type '{message.type}' does not support.");
            }
        }

        /// <summary>
        /// Определяет тип сообщения по его корневому узлу
        /// </summary>
        /// <param name="rootName">Корневой узел</param>
        /// <returns>Тип сообщения</returns>
        private string GetMessageType(string rootName)
        {
            //определяем тип сообщения
            switch (rootName)
            {
                // Matching is exact and case-sensitive on the root's local name; a report and its
                // registration form map to the same type, so "fairValueReportRegistration" gives
                // "FairValue".
                case "nonpublicExecutionReport":
                    return "Trade";

                case "nonpublicExecutionReportRetracted":
                    return "Retracted";

                case "letterOfAttorneyRegistration":
                    return "LetterOfAttorney";

                case "masterAgreementRegistration":
                    return "MasterAgreement";

                case "executionStatusReport":
                case "executionStatusReportRegistration":
                    return "ExecutionStatus";

                case "fairValueReport":
                case "fairValueReportRegistration":
                    return "FairValue";

                default:
                    // Any root not listed here is stored as "Undefined" rather than rejected.
                    return "Undefined";

            }
        }

    }
}
