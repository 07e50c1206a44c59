/*
 * Renders one equity option trade row as a single XML document. Transform compares the owner code
 * exactly with VALVABEX and JALVAVEL and sends any other value, null included, to the SPB01
 * template. Every branch builds a new Session dictionary for its template, initializes it, renders
 * the text, removes carriage returns and line feeds and parses what is left with XDocument.Parse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Converter.XmlTemplates.Templates.SPB01;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    /// <summary>
    /// VALVABEX and JALVAVEL have their own templates; every other owner gets SPB01.
    /// </summary>
    static class EQOPTION
    {
        public static XDocument Transform(string sender, string templateOwner, bool isCorrection , bool isAmendment , int excelRowId, Row excelTrade, Worksheet excelMaSheet = null)
        {
            if (templateOwner == "VALVABEX")
            {
                return VALVABEXExcelToXml(sender,  isCorrection,  isAmendment,  excelRowId,  excelTrade);
            }
            else if (templateOwner == "JALVAVEL")
            {
                return JALVAVELExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
            }
            // The default helper declares isAmendment before isCorrection, the reverse of
            // Transform's order, so the two flags are passed swapped here to line up with it.
            return DefaultExcelToXml(sender, isAmendment, isCorrection, excelRowId, excelTrade);
        }
        #region Templates
        private static XDocument DefaultExcelToXml(string sender, bool isAmendment, bool isCorrection, int excelRowId, Row excelTradeRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.SPB01.EquityOption();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isAmendment", isAmendment);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            // The SPB01 template gets the row under the key "excelTradeRow", while the VALVABEX
            // and JALVAVEL branches store it under "excelTrade"; Session.Add throws on a repeated
            // key, which the fresh dictionary rules out.
            template.Session.Add("excelTradeRow", excelTradeRow);
            template.Initialize();
            // Removing every carriage return and line feed also joins any multi-line text the
            // template emits inside element values; spaces and tabs are kept.
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);

        }

        private static XDocument VALVABEXExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade) 
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.VALVABEX.EquityOption();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("isAmendment", isAmendment);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelTrade", excelTrade);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);       
        }

        private static XDocument JALVAVELExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.JALVAVEL.EquityOption();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("isAmendment", isAmendment);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelTrade", excelTrade);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);
        }
        #endregion
    }
}
