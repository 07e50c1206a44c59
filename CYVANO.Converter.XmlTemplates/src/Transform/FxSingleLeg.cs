/*
 * Renders one single-leg FX trade row as an XML document. Transform sends the VALTATOR owner to
 * its NDF template and any other owner to the SPB01 FxSingleLeg template, while
 * IsExistCustomTemplate reports which owner has such a custom path. Only the VALTATOR path reads
 * the optional MA worksheet: it finds the matching MA row and hands it to the template alongside
 * the trade row. Both paths render with TransformText, strip carriage returns and line feeds, and
 * parse the result.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Converter.XmlTemplates.Templates.SPB01;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    /// <summary>
    /// VALTATOR single-leg FX rows are rendered with its NDF template; all other owners use the
    /// SPB01 FxSingleLeg template.
    /// </summary>
    static class FxSingleLeg
    {
        public static XDocument Transform(string sender, string templateOwner, bool isAmendment, bool isCorrection ,int excelRowId, Row excelTradeRow, Worksheet excelMaSheet = null) 
        {
            if (templateOwner == "VALTATOR")
            {
                return VALTATORExcelToXml(sender,  isAmendment,  isCorrection , excelRowId, excelTradeRow, excelMaSheet);
            }
            return DefaultExcelToXml(sender, isAmendment, isCorrection, excelRowId, excelTradeRow);
        }

        /// <summary>
        /// Returns true for exactly the owner that Transform routes away from the SPB01 template,
        /// so the two checks must be changed together.
        /// </summary>
        public static bool IsExistCustomTemplate(string templateOwner)
        {
            if (templateOwner == "VALTATOR")
                return true;
            return false;
        }

        #region Templates
        private static XDocument DefaultExcelToXml(string sender,bool isAmendment, bool isCorrection, int excelRowId, Row excelTradeRow) 
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.SPB01.FxSingleLeg();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isAmendment", isAmendment);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelTradeRow", excelTradeRow);
            template.Initialize();
            var xml =  template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);
        }
        private static XDocument VALTATORExcelToXml(string sender, bool isAmendment, bool isCorrection ,int excelRowId, Row excelTradeRow, Worksheet excelMaSheet = null)
        {
            Row excelMARow = null;
            // Without an MA sheet the template still runs, with a null excelMARow in its Session.
            if (excelMaSheet != null)
            {
                // The lookup passes the text of the trade row's cell 3 as the value to find on the
                // MA sheet, with 1 as the helper's other argument.
                excelMARow = Helpers.FindRowOnSheet(excelMaSheet, excelTradeRow.GetCell(3).StringValue, 1);
            }
            
            var template = new CYVANO.Converter.XmlTemplates.Templates.VALTATOR.NDF();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            // isAmendment is not placed in this Session, unlike in the SPB01 path.
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelTradeRow", excelTradeRow);
            template.Session.Add("excelMARow", excelMARow);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);
        }
        #endregion
    }
}
