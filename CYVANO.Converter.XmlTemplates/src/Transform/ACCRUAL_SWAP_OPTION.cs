/*
 * Turns one spreadsheet trade row into an XML document by picking a template by owner code,
 * filling its session with the row and flags, rendering it and parsing the text. Only the
 * "ELRAVEX" owner has a template here; any other code yields null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
	internal static class ACCRUAL_SWAP_OPTION
	{
		public static XDocument Transform(string sender, string templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade, Worksheet excelMaSheet = null)
		{
			// Owner codes are matched exactly and case-sensitively, so "elravex" falls to the
			// default branch and returns null.
			switch (templateOwner)
			{
				case "ELRAVEX":
					return ELRAVEXExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
				default:
					return null;
			}
		}

		private static XDocument ELRAVEXExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId,
			Row excelTrade)
		{
			var template = new Templates.ELRAVEX.AccrualSwapOption();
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
