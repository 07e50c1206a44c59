/*
 * Builds an XML document for one repo trade from spreadsheet rows by running a text template
 * chosen by the owner string. The owners "OPENM" and "CITFS" get their own templates, which read
 * two rows, one for each leg. Any other owner uses the SPB01 template with only the first row.
 * Each builder fills a fresh Session dictionary, then calls Initialize, then TransformText, strips
 * line breaks and parses the result. CheckLegs decides whether two rows form the near and far legs
 * of one repo for the custom owners.
 */
using CYVANO.Converter.XmlTemplates.Templates.CITFS;
using CYVANO.Converter.XmlTemplates.Templates.OPENM;
using System;
using ExcelLibrary;
using System.Xml.Linq;
using System.Collections.Generic;
using NLog;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    static class REPO
    {
        /// <summary>
        /// Owner comparison is exact and case-sensitive, so "openm" falls through to the default
        /// template, which ignores excelTradePart2Row.
        /// </summary>
        public static XDocument Transform(string sender, string templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row, Worksheet excelMaSheet = null)
        {
            if (templateOwner == "OPENM")
            {
                return OPENMExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTradePart1Row, excelTradePart2Row);
            }

            if (templateOwner == "CITFS")
            {
                return CITFSExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTradePart1Row, excelTradePart2Row);
            }

            return DefaultExcelToXml(sender, isAmendment, isCorrection, excelRowId, excelTradePart1Row);
        }

        /// <summary>
        /// Must stay in step with the owner branches in Transform and CheckLegs; returns true
        /// exactly for the owners that have two-leg templates.
        /// </summary>
        public static bool IsExistCustomTemplate(string templateOwner)
        {
            if (templateOwner == "OPENM") return true;
            if (templateOwner == "CITFS") return true;            
            return false;
        }

        private static XDocument DefaultExcelToXml(string sender, bool isAmendment, bool isCorrection, int excelRowId, Row excelTradeRow)
        {
            var repo = new Templates.SPB01.Repo();
            // Keys must match what the SPB01 template reads; a new dictionary per call keeps Add
            // from throwing on duplicate keys.
            repo.Session = new Dictionary<string, object>();
            repo.Session.Add("sentBy", sender);
            repo.Session.Add("isAmendment", isAmendment);
            repo.Session.Add("isCorrection", isCorrection);
            repo.Session.Add("excelRowId", excelRowId);
            repo.Session.Add("excelTradeRow", excelTradeRow);

            repo.Initialize();
            // Removes every carriage return and line feed, including any inside text values,
            // before parsing; XDocument.Parse throws if the template output is not well-formed
            // XML.
            var text = repo.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(text);
        }

        private static XDocument OPENMExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row)
        {
            var repo = new Templates.OPENM.Repo();
            repo.Session = new Dictionary<string, object>();
            repo.Session.Add("sentBy", sender);
            repo.Session.Add("isCorrection", isCorrection);
            repo.Session.Add("isAmendment", isAmendment);
            repo.Session.Add("excelRowId", excelRowId);
            // The custom templates read the two legs under separate keys rather than the single
            // excelTradeRow key used by the default template.
            repo.Session.Add("excelTradePart1Row", excelTradePart1Row);
            repo.Session.Add("excelTradePart2Row", excelTradePart2Row);

            repo.Initialize();
            var text = repo.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(text);
        }

        private static XDocument CITFSExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTradePart1Row, Row excelTradePart2Row)
        {
            var repo = new Templates.CITFS.Repo();
            repo.Session = new Dictionary<string, object>();
            repo.Session.Add("sentBy", sender);
            repo.Session.Add("isCorrection", isCorrection);
            repo.Session.Add("isAmendment", isAmendment);
            repo.Session.Add("excelRowId", excelRowId);
            repo.Session.Add("excelTradePart1Row", excelTradePart1Row);
            repo.Session.Add("excelTradePart2Row", excelTradePart2Row);

            repo.Initialize();
            var text = repo.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(text);
        }
        /// <summary>
        /// Any owner without a custom template yields false, so rows are never paired for the
        /// default template.
        /// </summary>
        public static bool CheckLegs(string templateOwner, Row nearLeg, Row farLeg)
        {
            if (templateOwner == "OPENM")
            {
                return CheckLegs_OPENM(nearLeg, farLeg);
            }

            if (templateOwner == "CITFS")
            {
                return CheckLegs_CITFS(nearLeg, farLeg);
            }

            return false;
        }

        private static bool CheckLegs_OPENM(Row nearLeg, Row farLeg)
        {
            // Legs pair when their first cells match and column 41 contains the part 1 and part 2
            // markers; Contains also accepts extra text around the marker.
            if (farLeg.GetCell(0).StringValue == nearLeg.GetCell(0).StringValue
                && nearLeg.GetCell(41).StringValue.Contains("РЕПО 1 часть") && farLeg.GetCell(41).StringValue.Contains("РЕПО 2 часть"))
            {
                return true;
            }
            return false;
        }
        private static bool CheckLegs_CITFS(Row nearLeg, Row farLeg)
        {
            // The CITFS check reads column 28 and needs exact equality, so a cell holding the
            // marker plus other text fails here though it would pass the OPENM check.
            if (farLeg.GetCell(0).StringValue == nearLeg.GetCell(0).StringValue
                && nearLeg.GetCell(28).StringValue == "РЕПО 1 часть" && farLeg.GetCell(28).StringValue == "РЕПО 2 часть")
            {
                return true;
            }
            return false;
        }

    }
}
