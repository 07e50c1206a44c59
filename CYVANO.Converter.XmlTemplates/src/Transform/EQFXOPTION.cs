/*
 * Builds an XML document for equity FX options from one spreadsheet trade row, but only for the
 * "JALVAVEL" owner; every other owner code returns null, so callers must check the result. The
 * flags, row number and row are placed in the template session before Initialize, then the
 * rendered text is flattened to one line and parsed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
	internal static class EQFXOPTION
	{
		public static XDocument Transform(string sender, string templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade, Worksheet excelMaSheet = null)
		{
			switch (templateOwner)
			{
				case "JALVAVEL":
					return JALVAVELExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
				default:
					return null;
			}
		}

		private static XDocument JALVAVELExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade)
		{
			var template = new Templates.JALVAVEL.EquityFxOption();
			template.Session = new Dictionary<string, Object>();
			template.Session.Add("sentBy", sender);
			template.Session.Add("isCorrection", isCorrection);
			template.Session.Add("isAmendment", isAmendment);
			template.Session.Add("excelRowId", excelRowId);
			template.Session.Add("excelTrade", excelTrade);

			template.Initialize();

			var xmlNew =
				template
					.TransformText()
					.Replace("\r", "")
					.Replace("\n", "");

			return XDocument.Parse(xmlNew);
		}
	}
}
