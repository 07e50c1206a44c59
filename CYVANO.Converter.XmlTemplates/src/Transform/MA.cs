/*
 * Renders one MA spreadsheet row as a single XML document through the SPB01 MA template, with no
 * choice by owner. The row, sender code and the amendment and correction flags go into a new
 * Session dictionary before Initialize and TransformText. Carriage returns and line feeds are
 * removed from the rendered text before XDocument.Parse.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using CYVANO.Converter.XmlTemplates.Templates.SPB01;
using ExcelLibrary.SpreadSheet;
namespace CYVANO.Converter.XmlTemplates.Transform
{
    class MA
    {
        public static XDocument Transform(string sender, bool isAmendment, bool isCorrection ,int excelRowId, Row excelRow) 
        {   
             return DefaultExcelToXml(sender, isAmendment, isCorrection, excelRowId, excelRow);
        }
        #region Templates
        private static XDocument DefaultExcelToXml(string sender,bool isAmendment, bool isCorrection, int excelRowId, Row excelRow)
        {
            var template = new CYVANO.Converter.XmlTemplates.Templates.SPB01.MA();
            template.Session = new Dictionary<string, object>();
            template.Session.Add("sentBy", sender);
            template.Session.Add("isAmendment", isAmendment);
            template.Session.Add("isCorrection", isCorrection);
            template.Session.Add("excelRowId", excelRowId);
            template.Session.Add("excelRow", excelRow);
            template.Initialize();
            var xml = template.TransformText().Replace("\r", "").Replace("\n", "");
            return XDocument.Parse(xml);
         
        }
        #endregion
    
    }
}
