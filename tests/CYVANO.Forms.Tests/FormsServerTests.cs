/*
 * These tests call each route of the forms server as the editor page does, and check the answers
 * and the draft list the runner was given. Because IClassFixture shares one server and one
 * messages database across all tests, each test uses its own messageIds: NEW-1, EDIT-1 and EDIT-2,
 * PRINT-1, and KIND- plus the template code. PUT /xml "new" refuses a messageId it has already
 * stored. Some routes answer with a JSON string that holds JSON or HTML, and those answers are
 * decoded twice; /validate and POST /xml answer with JSON objects.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using CYVANO.Gateway.Data.MessagesDb;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CYVANO.Forms.Tests
{
    /// <summary>Each route of the forms server over HTTP on localhost, as the editor page calls it.</summary>
    public class FormsServerTests : IClassFixture<FormsServer>
    {
        private readonly FormsServer _server;

        public FormsServerTests(FormsServer server)
        {
            _server = server;
        }

        /// <summary>A template with its own messageId, as the editor page starts a new message.</summary>
        private string NewMessage(string code, string messageId) =>
            Regex.Replace(_server.Template(code), "(<(\\w+:)?messageId[^>]*>)[^<]*", "${1}" + messageId);

        private long CreateDraft(string code, string messageId)
        {
            var answer = _server.Send("PUT", "/xml", new { type = "new", xmlString = NewMessage(code, messageId) });
            Assert.Equal(200, answer.Status);
            var url = JsonConvert.DeserializeObject<string>(answer.Text);
            Assert.Matches(@"^http://localhost:\d+/draft/\d+$", url);
            return long.Parse(url.Substring(url.LastIndexOf('/') + 1));
        }

        [Fact]
        public void StaticFiles_ServeTheEditorPageAndItsFiles()
        {
            // "/" serves the editor page with no message selected. A missing file under /src gives
            // 404.
            Assert.Contains("var selectedMessageId = '';", _server.Get("/"));
            Assert.Contains("\"jsonName\": \"trade.json\"", _server.Get("/src/editforms/config.json"));
            Assert.Equal(404, _server.Status("/src/none.js"));
        }

        [Fact]
        public void NewAndDraftPages_HaveTheirValuesPutIn()
        {
            // /new/{code} writes the type and the template code into the page.
            var newPage = _server.Get("/new/Trade");
            Assert.Contains("var selectedMessageType = 'new';", newPage);
            Assert.Contains("var selectedMessageTemplateCode = 'Trade';", newPage);

            // /draft/{id} writes the id in even though no draft 12 is stored.
            var draftPage = _server.Get("/draft/12");
            Assert.Contains("var selectedMessageType = 'draft';", draftPage);
            Assert.Contains("var selectedMessageId = '12';", draftPage);
        }

        /// <summary>GET /formsconfig and POST /messageinfo give each template; it validates, and
        /// PUT /xml "new" stores it as a draft of the kind its code names.</summary>
        [Fact]
        public void EveryTemplate_Validates_AndBecomesADraftOfItsKind()
        {
            var codes = JObject.Parse(JsonConvert.DeserializeObject<string>(_server.Get("/formsconfig"))).Properties().Select(p => p.Name).ToList();
            // The codes come in the order that /formsconfig lists them.
            Assert.Equal(new[] { "Trade", "Retracted", "LetterOfAttorney", "MasterAgreement", "ExecutionStatus", "FairValue" }, codes);

            foreach (var code in codes)
            {
                // NewMessage replaces the text of every messageId element, with or without a
                // prefix, so each template gets a unique id.
                var xml = NewMessage(code, "KIND-" + code);
                var validation = JObject.Parse(_server.Send("POST", "/validate", new { xmlString = xml }).Text);
                Assert.True((bool)validation["isSuccess"], code + ": " + validation);

                var id = CreateDraft(code, "KIND-" + code);
                // Drafts.Messages is the same list the runner was given, so a stored draft shows
                // up there with the template code as its Type.
                Assert.Equal(code, _server.Drafts.Messages.Single(m => m.Id == id).Type);
            }
        }

        [Fact]
        public void Validate_ReportsWhatBreaksTheSchema()
        {
            // The amount value is given spaces and tradeDate is renamed to tradeDay, so the schema
            // is broken in two separate ways and both must be reported.
            var xml = _server.Template("Trade").Replace("<amount>1000000<", "<amount>1 000 000<").Replace("<tradeDate>", "<tradeDay>").Replace("</tradeDate>", "</tradeDay>");
            var validation = JObject.Parse(_server.Send("POST", "/validate", new { xmlString = xml }).Text);

            Assert.False((bool)validation["isSuccess"]);
            var messages = validation["validationResults"].Select(r => (string)r["message"]).ToList();
            Assert.Contains(messages, m => m.Contains("amount"));
            Assert.Contains(messages, m => m.Contains("tradeDay"));
        }

        [Fact]
        public void PutNew_StoresTheDraftAndTellsTheList_ThenRefusesTheSameMessageId()
        {
            var id = CreateDraft("Trade", "NEW-1");

            // The stored row is read straight from the database rather than through the server.
            using (var db = _server.MessagesDbTools.Create())
            {
                var stored = db.DraftMessages.Single(m => m.Id == id);
                // The file name is the messageId plus ".xml", and a new draft is not sent.
                Assert.Equal("NEW-1.xml", stored.FileName);
                Assert.Equal(YesNoEnum.No, stored.IsSent);
            }
            // The list's UserId is the messageId.
            Assert.Equal("NEW-1", _server.Drafts.Messages.Single(m => m.Id == id).UserId);

            var again = _server.Send("PUT", "/xml", new { type = "new", xmlString = NewMessage("Trade", "NEW-1") });
            // The same messageId is refused with 409 Conflict.
            Assert.Equal(409, again.Status);
        }

        [Fact]
        public void DraftXml_IsReadAndSaved_AndAnUnknownIdIsNotFound()
        {
            var id = CreateDraft("FairValue", "EDIT-1");

            // PUT with type "draft" and an id overwrites that draft, and its UserId follows the
            // new messageId.
            var saved = _server.Send("PUT", "/xml", new { id, type = "draft", xmlString = NewMessage("FairValue", "EDIT-2") });
            Assert.Equal(200, saved.Status);
            Assert.Equal("EDIT-2", _server.Drafts.Messages.Single(m => m.Id == id).UserId);

            // POST /xml reads the draft back as userId and xmlString. The template writes
            // messageId with the fpml prefix.
            var read = JObject.Parse(_server.Send("POST", "/xml", new { id, type = "draft" }).Text);
            Assert.Equal("EDIT-2", (string)read["userId"]);
            Assert.Contains(">EDIT-2</fpml:messageId>", (string)read["xmlString"]);

            // For an unknown id the two routes differ: PUT answers 404, while POST answers 200
            // with an empty xmlString.
            Assert.Equal(404, _server.Send("PUT", "/xml", new { id = 999999, type = "draft", xmlString = NewMessage("Trade", "X") }).Status);
            var unknown = _server.Send("POST", "/xml", new { id = 999999, type = "draft" });
            Assert.Equal(200, unknown.Status);
            Assert.Equal("", (string)JObject.Parse(unknown.Text)["xmlString"]);
        }

        [Fact]
        public void Html_PrintsATradeAndAReplyThatWrapsIt()
        {
            var trade = NewMessage("Trade", "PRINT-1");
            // /html answers with a JSON string that holds the printed page.
            var html = JsonConvert.DeserializeObject<string>(_server.Send("POST", "/html", new { xmlString = trade }).Text);
            Assert.Contains("pageheaderStatic", html);
            Assert.Contains("PRINT-1", html);
            Assert.Contains("fxSingleLeg", html);

            // The reply wraps the trade in signedDocument and originalMessage. The trade's XML
            // declaration is removed because a declaration may only open a document, not appear
            // inside another.
            var reply = "<rtsrep:signedDocument xmlns:rtsrep='http://www.fpml.ru/repository'><rtsrep:document>"
                + "<nonpublicExecutionReportAcknowledgement xmlns='http://www.fpml.org/FpML-5/recordkeeping'>"
                + "<header><messageId>ACK-1</messageId><sentBy>SPB01</sentBy><sendTo>AAA01</sendTo><creationTimestamp>2024-01-15T10:01:00</creationTimestamp></header>"
                + "<correlationId>TRADE-0001</correlationId><originalMessage><rtsrep:signedDocument><rtsrep:document>"
                + Regex.Replace(trade, @"^<\?xml[^>]*>", "")
                + "</rtsrep:document></rtsrep:signedDocument></originalMessage></nonpublicExecutionReportAcknowledgement></rtsrep:document></rtsrep:signedDocument>";
            html = JsonConvert.DeserializeObject<string>(_server.Send("POST", "/html", new { xmlString = reply }).Text);
            // The printed reply shows both its own messageId and the wrapped trade's.
            Assert.Contains("ACK-1", html);
            Assert.Contains("PRINT-1", html);
            Assert.Contains("groupStatic", html);
        }

        [Fact]
        public void Stop_ClosesTheServer()
        {
            // A second runner on Port + 1 shares the fixture's database and drafts, so stopping it
            // leaves the shared server running for the other tests.
            var runner = new SelfHostRunner(FormsServer.Port + 1, _server.MessagesDbConnectionString, _server.Drafts);
            runner.Start();
            FormsServer.WaitFor(FormsServer.Port + 1, true);

            runner.Stop();
            // WaitFor with up false returns only once requests to the stopped port fail.
            FormsServer.WaitFor(FormsServer.Port + 1, false);
        }
    }
}
