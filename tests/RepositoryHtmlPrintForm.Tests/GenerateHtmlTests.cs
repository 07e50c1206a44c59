/*
 * Tests for GenerateHtml, which turns a repository message into an HTML print form using a
 * stylesheet chosen by the message's type. Print resets the static GenerateHtml.XsltFolderPath to
 * a dotted prefix before every call, because the folder test points the same static at a disk
 * directory. The Trade builder yields a signed envelope. Tests vary it by product or by renaming
 * the message element, then look for fixed fragments of the generated markup.
 */
using System;
using System.IO;
using RepositoryHtmlPrintForm;
using Xunit;

namespace RepositoryHtmlPrintForm.Tests
{
    public class GenerateHtmlTests
    {
        // A trade as the repository receives it: signed envelope, message, trade header, product.
        static string Trade(string product = "swap") =>
            "<rtsrep:signedDocument xmlns:rtsrep='http://www.fpml.ru/repository' xmlns='http://www.fpml.org/FpML-5/recordkeeping'>" +
            "<rtsrep:document><nonpublicExecutionReport>" +
            "<header><messageId messageIdScheme='UserMessageId'>MSG-1</messageId></header>" +
            "<isCorrection>false</isCorrection>" +
            "<trade><tradeHeader><partyTradeIdentifier><tradeId tradeIdScheme='TradeRefNbr'>T-42</tradeId></partyTradeIdentifier></tradeHeader>" +
            $"<{product}><notional>1000000</notional></{product}></trade>" +
            "</nonpublicExecutionReport></rtsrep:document></rtsrep:signedDocument>";

        static string Print(string xml)
        {
            // Reset on every call, because the test order is not fixed and
            // StylesheetFolderIsPassedAsPath leaves this static set to a temp folder.
            GenerateHtml.XsltFolderPath = "RepositoryHtmlPrintForm.xslt.";
            return GenerateHtml.Html(xml);
        }

        // fxSwap is the converter's own product.
        [Theory]
        [InlineData("swap")]
        [InlineData("fxSwap")]
        public void TradeIsPrintedWithItsHeaderAndEveryValue(string product)
        {
            string html = Print(Trade(product));

            // The page header joins the message element's name with its messageId text.
            Assert.Contains("<div class=\"pageheader\">nonpublicExecutionReport MSG-1</div>", html);
            // An attribute appears in brackets after its element's name, followed by the element's
            // text in an input span.
            Assert.Contains("tradeId [tradeIdScheme: TradeRefNbr]</span><span class=\"input\">T-42</span>", html);
            Assert.Contains("<span class=\"input\">1000000</span>", html);
        }

        [Fact]
        public void AcknowledgementPrintsItselfAndTheWrappedTradeThroughTheTradeForm()
        {
            string ack =
                "<rtsrep:signedDocument xmlns:rtsrep='http://www.fpml.ru/repository' xmlns='http://www.fpml.org/FpML-5/recordkeeping'>" +
                "<rtsrep:document><nonpublicExecutionReportAcknowledgement>" +
                "<header><messageId messageIdScheme='RepositoryMessageId'>ACK-7</messageId><sentBy>RTSREP</sentBy></header>" +
                "<originalMessage>" + Trade() + "</originalMessage>" +
                "</nonpublicExecutionReportAcknowledgement></rtsrep:document></rtsrep:signedDocument>";

            string html = Print(ack);

            // These are the acknowledgement's own header values, its id and its sender, distinct
            // from those of the wrapped trade.
            Assert.Contains("<div class=\"pageheader\">nonpublicExecutionReportAcknowledgement ACK-7</div>", html);
            Assert.Contains("sentBy</span><span class=\"input\">RTSREP</span>", html);
            // Rows with attributes come only from the trade's form merged into the reply's one.
            Assert.Contains("tradeId [tradeIdScheme: TradeRefNbr]</span><span class=\"input\">T-42</span>", html);
        }

        // Stylesheets read from a folder: they get the folder as $path; a type without one gets the error page.
        [Fact]
        public void StylesheetFolderIsPassedAsPath_AndAnUnknownTypeGetsTheErrorPage()
        {
            // A uniquely named temp folder, so the test sees only the stylesheet it writes itself.
            string dir = Path.Combine(Path.GetTempPath(), "xslt-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The only stylesheet, named after the default swap product, prints nothing but its
            // path parameter. The page then shows exactly the folder that was passed in.
            File.WriteAllText(Path.Combine(dir, "swap_trade.xsl"),
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:param name='path'/>" +
                "<xsl:template match='/'><p><xsl:value-of select='$path'/></p></xsl:template></xsl:stylesheet>");
            GenerateHtml.XsltFolderPath = dir;

            Assert.Contains("<p>" + dir + "</p>", GenerateHtml.Html(Trade()));
            // Renaming the message element leaves no matching stylesheet. Html then returns the
            // error page instead of throwing.
            Assert.Contains("<h3>Message type is not defined!", GenerateHtml.Html(Trade().Replace("nonpublicExecutionReport", "tradeNotice")));
        }
    }
}
