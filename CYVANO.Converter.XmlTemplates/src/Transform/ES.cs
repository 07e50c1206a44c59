/*
 * Turns one spreadsheet row into XML documents through a text template chosen by owner code.
 * Transform sends the VALTATOR owner to its own ES template and every other owner to the SPB01
 * one. Each path fills a fresh Session dictionary, calls Initialize, renders with TransformText,
 * strips carriage returns and line feeds, and parses the result. The VALTATOR path also appends
 * the document FV.Transform builds from the same row, so callers get two documents for that owner
 * and one otherwise.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Converter.XmlTemplates.Templates.SPB01;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    /// <summary>
    /// Returns a list because the VALTATOR template yields two documents per row.
    /// </summary>
    internal static class ES
    {
        public static List<XDocument> Transform(string sender, string templateOwner, bool isCorrection, int excelRowId, Row excelRow)
        {
            // The owner match is exact and case-sensitive; any other string, null included, takes
            // the SPB01 path.
            if (templateOwner == "VALTATOR")
            {
                return VALTATORExcelToXml(sender, templateOwner, isCorrection, excelRowId, excelRow);
            }

            return DefaultExcelToXml(sender, isCorrection, excelRowId, excelRow);
        }

        #region Templates
        private static List<XDocument> DefaultExcelToXml(string sender, bool isCorrection, int excelRowId, Row excelRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.SPB01.ES();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelRow", excelRow);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            List<XDocument> docs = new List<XDocument>();
            docs.Add(XDocument.Parse(xml));
            return docs;
            
        }
        private static List<XDocument> VALTATORExcelToXml(string sender, string templateOwner, bool isCorrection, int excelRowId, Row excelRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.VALTATOR.ES();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelRow", excelRow);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            List<XDocument> docs = new List<XDocument>();
            docs.Add(XDocument.Parse(xml));
            // The ES document stays first and the FV document second; FV.Transform is given the
            // sender even though this template's Session holds no sentBy entry.
            docs.Add(FV.Transform(sender,templateOwner,isCorrection,excelRowId,excelRow));
            return docs;

        }
        #endregion
    }
}
