/*
 * Renders one spreadsheet row as a single FV XML document. Transform picks the VALTATOR template
 * for that exact owner code and the SPB01 template for any other. Both paths fill a new Session
 * dictionary, call Initialize before TransformText, drop carriage returns and line feeds, and
 * parse the text. ES.Transform also calls Transform here to build the second VALTATOR document.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Converter.XmlTemplates.Templates.SPB01;
using ExcelLibrary.SpreadSheet;
namespace CYVANO.Converter.XmlTemplates.Transform
{
    /// <summary>
    /// Chooses the template by owner: VALTATOR gets its own FV template, every other owner gets the
    /// SPB01 one.
    /// </summary>
    class FV
    {
        public static XDocument Transform(string sender, string templateOwner, bool isCorrection, int excelRowId, Row excelRow)
        {
            if (templateOwner == "VALTATOR")
            {
               return VALTATORExcelToXml(sender, isCorrection, excelRowId, excelRow);    
            }
            // Any owner other than the exact string VALTATOR, null included, gets the SPB01
            // template.
            return DefaultExcelToXml(sender, isCorrection, excelRowId, excelRow);
        }
        #region Templates
        private static XDocument DefaultExcelToXml(string sender, bool isCorrection, int excelRowId, Row excelRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.SPB01.FV();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelRow", excelRow);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);

        }
        /// <summary>
        /// No sentBy is passed to the VALTATOR template, unlike the default.
        /// </summary>
        private static XDocument VALTATORExcelToXml(string sender, bool isCorrection, int excelRowId, Row excelRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.VALTATOR.FV();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelRow", excelRow);
            template.Initialize();
            // Template output that is not well-formed XML makes XDocument.Parse throw an
            // XmlException, which reaches the caller unhandled.
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);

        }
        #endregion
    }
}
