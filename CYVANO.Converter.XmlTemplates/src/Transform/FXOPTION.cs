/*
 * Converts one spreadsheet FX option trade row into an XML document, choosing between two
 * templates by owner code: "BRIBERO" gets its own template, and every other code, null included,
 * gets the default one. Both paths fill the session the same way with the row under
 * "excelTradeRow", initialize, render, strip line breaks and parse. Unlike the converters that
 * return null for unknown owners, this one always attempts a document.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates.Transform
{
	internal static class FXOPTION
	{
		public static XDocument Transform(string sender, string templateOwner, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade, Worksheet excelMaSheet = null)
		{
			switch (templateOwner)
			{
				// Matching is exact and case-sensitive, so any other spelling takes the default
				// template.
				case "BRIBERO":
					return BRIBEROExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
				default:
					return DefaultExcelToXml(sender, isCorrection, isAmendment, excelRowId, excelTrade);
            }
		}

		private static XDocument DefaultExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId,
			Row excelTradeRow)
		{
			var template = new Templates.GARLANO.FxOption();
			template.Session = new Dictionary<string, Object>();
			template.Session.Add("sentBy", sender);
			template.Session.Add("isAmendment", isAmendment);
			template.Session.Add("isCorrection", isCorrection);
			template.Session.Add("excelRowId", excelRowId);
			template.Session.Add("excelTradeRow", excelTradeRow);

			template.Initialize();
			var xmlNew =
				template
					.TransformText()
					.Replace("\r", "")
					.Replace("\n", "");


			return XDocument.Parse(xmlNew);
		}

		private static XDocument BRIBEROExcelToXml(string sender, bool isCorrection, bool isAmendment, int excelRowId, Row excelTrade)
		{
			var template = new Templates.BRIBERO.FxOption();
			template.Session = new Dictionary<string, Object>();
			template.Session.Add("sentBy", sender);
			template.Session.Add("isCorrection", isCorrection);
			template.Session.Add("isAmendment", isAmendment);
			template.Session.Add("excelRowId", excelRowId);
			template.Session.Add("excelTradeRow", excelTrade);

			template.Initialize();

			// Removing "\r" and "\n" also removes line breaks inside text values; a template that
			// produces malformed XML makes XDocument.Parse throw an XmlException.
			var xmlNew =
				template
					.TransformText()
					.Replace("\r", "")
					.Replace("\n", "");

			return XDocument.Parse(xmlNew);
		}
	}
}
