/*
 * Renders one spreadsheet trade row as an XML document through a single template for every owner
 * code, because the switch holds only a default branch.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
	internal static class CFD
	{
		public static XDocument Transform(string sender, string templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade, Worksheet excelMaSheet = null)
		{
			switch (templateOwner)
			{
					default:
					return DefaultExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
            }
		}

		private static XDocument DefaultExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId,
			Row excelTradeRow)
		{
			var template = new Templates.GARLANO.CFD();
			template.Session = new Dictionary<string, Object>();
			template.Session.Add("sentBy", sender);
			template.Session.Add("isAmendment", isAmendment);
			template.Session.Add("isCorrection", isCorrection);
			template.Session.Add("excelRowId", excelRowId);
			// The row goes under the key "excelTradeRow", whereas the accrual swap and equity FX
			// converters use "excelTrade".
			template.Session.Add("excelTradeRow", excelTradeRow);

			template.Initialize();
			// Every carriage return and line feed is removed, including any inside element text,
			// before parsing; malformed output makes XDocument.Parse throw.
			var xmlNew =
				template
					.TransformText()
					.Replace("\r", "")
					.Replace("\n", "");


			return XDocument.Parse(xmlNew);
		}
	}

}
