/*
 * Turns spreadsheet rows that describe an FX swap into an XML document. Each builder fills a
 * template's Session dictionary, calls Initialize, renders with TransformText and parses the
 * result. Transform picks the template from templateOwner: "OPENM" and "CITFS" use their own
 * templates fed with both leg rows. Any other owner, null included, falls back to the SPB01
 * template fed with the first leg row only. CheckLegs lets a caller confirm, for those two owners,
 * that two rows are the near and far legs of one swap before they go to Transform.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

using RR_SPB01 = CYVANO.Converter.XmlTemplates.Templates.SPB01;
using RR_OPENM = CYVANO.Converter.XmlTemplates.Templates.OPENM;
using RR_CITFS = CYVANO.Converter.XmlTemplates.Templates.CITFS;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    static class FXSWAP
    {
        /// <summary>
        /// Owners are matched with case-sensitive string equality, so "openm" takes the default
        /// path. For the default path only excelTradePart1Row reaches the template.
        /// </summary>
        public static XDocument Transform(string sender, String templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row, Worksheet excelMaSheet = null)
        {
            if (templateOwner == "OPENM")
            {
                return OPENMExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTradePart1Row, excelTradePart2Row);
            }
            else if (templateOwner == "CITFS")
            {
                return CITFSExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTradePart1Row, excelTradePart2Row);
            }
         
            return DefaultExcelToXml(sender, isAmendment, isCorrection, excelRowId, excelTradePart1Row);            
        }

        /// <summary>
        /// Returns true for exactly the owners that Transform and CheckLegs route to custom code,
        /// so the three owner checks must be kept in step.
        /// </summary>
        public static bool IsExistCustomTemplate(String templateOwner)
        {
            if (templateOwner == "OPENM")
                return true;
            else if (templateOwner == "CITFS")
                return true;
          
            return false;
        }

        private static XDocument DefaultExcelToXml(string sender, bool isAmendment, bool isCorrection, int excelRowId, Row excelTradeRow)
        {
            var newTrade = new RR_SPB01.FxSwap();
            newTrade.Session = new Dictionary<string, object>();
            newTrade.Session.Add("sentBy", sender);
            newTrade.Session.Add("isAmendment", isAmendment);
            newTrade.Session.Add("isCorrection", isCorrection);
            newTrade.Session.Add("excelRowId", excelRowId);
            // The default session stores one row under "excelTradeRow", while the OPENM and CITFS
            // builders store two rows under "excelTradePart1Row" and "excelTradePart2Row".
            newTrade.Session.Add("excelTradeRow", excelTradeRow);
            // Session is filled completely before Initialize is called, and all three builders
            // keep this order.
            newTrade.Initialize();

            // Carriage returns and line feeds are stripped from the rendered text before parsing,
            // so the document carries no newline characters from the template layout.
            String xmlCurrent = newTrade.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xmlCurrent);
        }

        private static XDocument OPENMExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row)
        {
            var newTrade = new RR_OPENM.FxSwap();
            newTrade.Session = new Dictionary<string, object>();
            newTrade.Session.Add("sentBy", sender);
            newTrade.Session.Add("isCorrection", isCorrection);
            newTrade.Session.Add("isAmendment", isAmendment);
            newTrade.Session.Add("excelRowId", excelRowId);
            newTrade.Session.Add("excelTradePart1Row", excelTradePart1Row);
            newTrade.Session.Add("excelTradePart2Row", excelTradePart2Row);
            newTrade.Initialize();

            String xmlCurrent = newTrade.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xmlCurrent);
        }

        private static XDocument CITFSExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row)
        {
            var newTrade = new RR_CITFS.FxSwap();
   
            newTrade.Session = new Dictionary<string, object>();
            newTrade.Session.Add("sentBy", sender);
            newTrade.Session.Add("isCorrection", isCorrection);
            newTrade.Session.Add("isAmendment", isAmendment);
            newTrade.Session.Add("excelRowId", excelRowId);
            newTrade.Session.Add("excelTradePart1Row", excelTradePart1Row);
            newTrade.Session.Add("excelTradePart2Row", excelTradePart2Row);
            newTrade.Initialize();

            String xmlCurrent = newTrade.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xmlCurrent);
        }

        public static bool CheckLegs(String templateOwner, Row nearLeg, Row farLeg)
        {
            if (templateOwner == "OPENM")
            {
                return CheckLegs_OPENM(nearLeg, farLeg);
            }
            else if (templateOwner == "CITFS")
            {
                return CheckLegs_CITFS(nearLeg, farLeg);
            }

            // Owners without a custom template always get false, so no pair of rows is accepted as
            // legs for them.
            return false;
        }

        private static bool CheckLegs_OPENM(Row nearLeg, Row farLeg)
        {
            // True only when both rows share the value in cell 0, the near leg has "1 часть" in
            // cell 28 and the far leg has "2 часть" there. For example, two rows with "A" in cell
            // 0 and the markers in that order pass, but the same rows passed in swapped order
            // fail.
            if (((farLeg.GetCell(0).StringValue == nearLeg.GetCell(0).StringValue) &&
                (nearLeg.GetCell(28).StringValue == "1 часть") && (farLeg.GetCell(28).StringValue == "2 часть")))
            {
                return true;
            }
            return false;
        }

        private static bool CheckLegs_CITFS(Row nearLeg, Row farLeg)
        {
            // Same rule as the OPENM check, but the shared value is read from cell 1 and the part
            // markers from cell 56.
            if (((farLeg.GetCell(1).StringValue == nearLeg.GetCell(1).StringValue) &&
                (nearLeg.GetCell(56).StringValue == "1 часть") && (farLeg.GetCell(56).StringValue == "2 часть")))
            {
                return true;
            }

            return false;
        }


    }
}
