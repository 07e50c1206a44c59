/*
 * Converts an Excel workbook into a list of XML documents by choosing a transform for each
 * worksheet from the sheet's name and the workbook's owner code. SelectTemplateAndTransform
 * resolves the owner from the workbook name and asks GetTemplateType for each sheet's type. It
 * then passes each data row, or each pair of rows for two-leg deals, to the matching transform
 * class and appends what comes back to one shared list. The index-based loops stop at the first
 * missing row index, while bulk sheets are read in pairs and merged into combined messages before
 * they are added. The only shared state is a static logger that records unrecognised sheet names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ExcelLibrary.SpreadSheet;
using NLog;
using CYVANO.Converter.XmlTemplates.Transform;

namespace CYVANO.Converter.XmlTemplates
{
    /// <summary>
    /// Static, with no state apart from the logger; each call builds and returns its own result
    /// list.
    /// </summary>
    public static class TemplatesFactory
    {
        
        /// <summary>
        /// Written to only by GetTemplateType, for sheet names that contain a '#' but match no
        /// template type.
        /// </summary>
        private static ILogger _logger = LogManager.GetLogger("TemplatesFactory");
        #region Utilites

        /// <summary>
        /// Фабрика выбора преобразоователя в соответсвии с типом документа
        /// </summary>
        /// <param name="wb">Книга с данными соглашения</param>
        /// <param name="sender">Отправитель</param>
        /// <param name="wbName">Вид документа</param>
        public static List<XDocument> SelectTemplateAndTransform(string sender, string wbName, Workbook wb)
        {
            // One list collects the output of every sheet, so a workbook with no handled sheets or
            // no data rows returns an empty list, not null.
            var result = new List<XDocument>();

            // The part before the first '#' of the workbook name is the owner code; a name with no
            // '#' is used whole.
            var wbNameParts = wbName.Split('#');
            // Split always returns at least one element, so index 0 exists for any non-null name;
            // for example "ABC#2#x" gives "ABC".
            var templateOwner = wbNameParts[0];
            // The owner is resolved before sheet types are looked up, because both type selection
            // and the owner-specific transforms compare against the real code.
            templateOwner = Helpers.GetRealNameTemplateOwner(templateOwner);

            // Sheets are handled in workbook order and all documents go into one list, so output
            // order follows sheet order and then row order.
            for (var i = 0; i < wb.Worksheets.Count; ++i)
            {
                var ws = wb.Worksheets[i];
                // The type depends on the owner as well as the sheet name, because GetTemplateType
                // sends FX option sheets to a different type for one owner code.
                var templateType = GetTemplateType(ws.Name, templateOwner);

                #region Определяем XML и перекладываем данные из Excel

                // There is no default branch: UNDEF, and any type without a case here, adds
                // nothing, and the loop moves on to the next sheet.
                switch (templateType)
                {
                    #region ES
                        case TemplateType.ES_REGI:
                        // ES, FV and MA sheets are read with foreach over the row keys that exist,
                        // so a gap in row numbers is passed over instead of ending the sheet as it
                        // does in the index loops below.
                        foreach (var row in ws.Cells.Rows)
                        {
                            // Row 0 is the header row and is never converted.
                            if (row.Key == 0)
                                continue;

                            // ES can return several documents for one row, so AddRange is used.
                            // The third argument is false here and true in the ES_CORR case, and
                            // that is the only difference between the two cases.
                            result.AddRange(Transform.ES.Transform(sender, templateOwner, false, row.Key, row.Value));
                        }
                        break;
                    #endregion

                    #region COLLATERAL
                        case TemplateType.ES_CORR:
                        foreach (var row in ws.Cells.Rows)
                        {
                            if (row.Key == 0)
                                continue;

                            // Same call as ES_REGI, with the flag set to true.
                            result.AddRange(Transform.ES.Transform(sender, templateOwner, true, row.Key, row.Value));
                        }
                        break;
                    #endregion

                    #region FORWARD_VALUATION
                        case TemplateType.FV_REGI:
                        foreach (var row in ws.Cells.Rows)
                        {
                            if (row.Key == 0)
                                continue;

                            // FV returns one document per row, so Add is used; the flag is false
                            // here and true for FV_CORR.
                            result.Add(Transform.FV.Transform(sender, templateOwner, false, row.Key, row.Value));
                        }
                        break;
                    #endregion

                    #region FORWARD_VALUATION CORR
                        case TemplateType.FV_CORR:
                        foreach (var row in ws.Cells.Rows)
                        {
                            if (row.Key == 0)
                                continue;

                            result.Add(Transform.FV.Transform(sender, templateOwner, true, row.Key, row.Value));
                        }
                        break;
                    #endregion
                    
                    #region MARKET_ACCOUNTS
                        case TemplateType.MA_REGI:
                        foreach (var row in ws.Cells.Rows)
                        {
                            // Account sheets have two header rows, so rows 0 and 1 are skipped.
                            if (row.Key <= 1)
                                continue;

                            // MA is the only transform here that is not given the owner code. Its
                            // two flags are (false, false) for REGI, (false, true) for CORR and
                            // (true, false) for AMEND.
                            result.Add(Transform.MA.Transform(sender,false, false,  row.Key, row.Value));
                        }
                        break;
                    #endregion

                    #region MARKET_ACCOUNTS CORR
                        case TemplateType.MA_CORR:
                        foreach (var row in ws.Cells.Rows)
                        {
                            if (row.Key <= 1)
                                continue;

                            result.Add(Transform.MA.Transform(sender, false, true, row.Key, row.Value));
                        }
                        break;
                    #endregion

                    #region MARKET_ACCOUNTS AMEND
                        case TemplateType.MA_AMEND:
                        foreach (var row in ws.Cells.Rows)
                        {
                            if (row.Key <= 1)
                                continue;

                            result.Add(Transform.MA.Transform(sender, true, false, row.Key, row.Value));
                        }
                        break;
                        #endregion

                    #region PRODUCT FX SINGLE LEG
                        case TemplateType.NDF_REGI:
                        case TemplateType.FXSINGLELEG_REGI:
                        // When the owner has a custom template, the overload that also takes the
                        // MA sheet is used. NDF registration sheets share this whole path with FX
                        // single leg registrations.
                        var isCustomFXSINGLELEG = Transform.FxSingleLeg.IsExistCustomTemplate(templateOwner);
                        if (!isCustomFXSINGLELEG)
                        {
                            // Rows are read by index from 1 and stop at the first missing index,
                            // so data after a gap in the sheet is ignored.
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                // Example: with row keys 0, 1, 2 and 4, Count is 4, so j takes 1
                                // and 2 and then stops at the missing 3, and row 4 is never read.
                                if(!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                // For FxSingleLeg the first flag marks an amendment (it is true in
                                // FXSINGLELEG_AMEND). The products below mark amendments with the
                                // second flag instead.
                                result.Add(Transform.FxSingleLeg.Transform(sender, templateOwner, false, false, j, row));
                            }
                        }
                        else
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];

                                // The custom template also reads the sheet named exactly "MA"; the
                                // result is null when the workbook has no such sheet.
                                var marketWs = wb.Worksheets.FirstOrDefault(e => e.Name == "MA");
                                result.Add(Transform.FxSingleLeg.Transform(sender, templateOwner, false, false, j, row, marketWs));
                            }
                        }
                        break;
                    #endregion

                    #region PRODUCT FX SINGLE LEG AMEND
                        case TemplateType.FXSINGLELEG_AMEND:
                        // A custom FxSingleLeg template has no amendment form (it does not take
                        // isAmendment), so nothing is produced for this sheet for such an owner.
                        var isCustomRepoAmend = Transform.FxSingleLeg.IsExistCustomTemplate(templateOwner);
                        if (!isCustomRepoAmend)
                        {
                            for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                // Here the first flag is true, which selects the amendment form of
                                // the standard template.
                                result.Add(Transform.FxSingleLeg.Transform(sender, templateOwner, true, false, j, row));
                            }
                        }
                        break;
                    #endregion

                    #region PRODUCT ACCRUALSWAPOPTION
                        // The option and CFD products below have no custom-template check. They
                        // all read rows the same way, from index 1 up to the first missing index.
                        case TemplateType.ACCRUALSWAPOPTION_REGI:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            // Both flags false means registration; the matching AMEND case passes
                            // (false, true).
                            result.Add(Transform.ACCRUAL_SWAP_OPTION.Transform(sender, templateOwner, false, false, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT ACCRUALSWAPOPTION_CORR
                        case TemplateType.ACCRUALSWAPOPTION_AMEND:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.ACCRUAL_SWAP_OPTION.Transform(sender, templateOwner, false, true, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT EQUITYFXOPTION
                        // Sheets named as FX options also arrive here when GetTemplateType remaps
                        // them for its one special owner code.
                        case TemplateType.EQUITYFXOPTION_REGI:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.EQFXOPTION.Transform(sender, templateOwner, false, false, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT EQUITYFXOPTION_CORR
                        case TemplateType.EQUITYFXOPTION_AMEND:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.EQFXOPTION.Transform(sender, templateOwner, false, true, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT EQUITYOPTION
                        case TemplateType.EQUITYOPTION_REGI:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.EQOPTION.Transform(sender, templateOwner, false, false, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT EQUITYOPTION_CORR
                        case TemplateType.EQUITYOPTION_AMEND:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.EQOPTION.Transform(sender, templateOwner, false, true, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT FXOPTION
                        // For the owner code that GetTemplateType remaps, this case is never
                        // reached, because its FX option sheets become EQUITYFXOPTION types.
                        case TemplateType.FXOPTION_REGI:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.FXOPTION.Transform(sender, templateOwner, false, false, j, row));
                        }
                        break;
                    #endregion

                    #region PRODUCT FXOPTION_CORR
                        case TemplateType.FXOPTION_AMEND:
                        for (int j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.FXOPTION.Transform(sender, templateOwner, false, true, j, row));
                        }
                        break;
                    #endregion
                        
                    #region PRODUCT REPO
                        case TemplateType.REPO_REGI:
                        // Without a custom template each row is one repo deal; with one, each deal
                        // spans two consecutive rows.
                        var isCustom = Transform.REPO.IsExistCustomTemplate(templateOwner);
                        if (!isCustom)
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if(!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                result.Add(Transform.REPO.Transform(sender, templateOwner, false, false, j, row));
                            }
                        }
                        else
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                // Custom repo deals take two rows each, and an empty first cell
                                // also ends the sheet.
                                if (!ws.Cells.Rows.ContainsKey(j) || ws.Cells.Rows[j].GetCell(0).StringValue == "")
                                    break;

                                var row = ws.Cells.Rows[j];

                                // The second leg is the next row, and j is advanced past it so the
                                // outer loop starts at the next pair; j passed to Transform is
                                // then the index of the second leg.
                                var row2 = ws.Cells.Rows[++j];
                                // Example: rows 1 and 2 form the first deal and Transform receives
                                // j = 2; the loop's ++j then makes j 3, so rows 3 and 4 form the
                                // next deal. If CheckLegs rejects the pair, setting row2 to null
                                // is what triggers the exception below, and no document is added
                                // for that pair.
                                if (Transform.REPO.CheckLegs(templateOwner, row, row2))
                                    result.Add(Transform.REPO.Transform(sender, templateOwner, false, false, j, row, row2));
                                else
                                    row2 = null;

                                // A pair that fails the leg check stops the whole conversion, and
                                // documents from earlier sheets are lost.
                                if (row2 == null)
                                    throw new Exception($@"Невозможно определить вторую часть сделки репо. Наименование листа {ws.Name}.");
                            }
                        }
                        break;
                    #endregion

                    #region PRODUCT REPO_AMEND
                        case TemplateType.REPO_AMEND:
                        // Same split as REPO_REGI, with the second flag true to mark amendment in
                        // both the single-row and the paired form.
                        var isCustomRepo = Transform.REPO.IsExistCustomTemplate(templateOwner);
                        if (!isCustomRepo)
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if(!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                result.Add(Transform.REPO.Transform(sender, templateOwner, false, true, j, row));
                            }
                        }
                        else
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j) || ws.Cells.Rows[j].GetCell(0).StringValue == "")
                                    break;

                                var row = ws.Cells.Rows[j];

                                // Same pairing as registration: rows j and j+1 form one deal, and
                                // j ends on the second leg.
                                var row2 = ws.Cells.Rows[++j];
                                if (Transform.REPO.CheckLegs(templateOwner, row, row2))
                                    result.Add(Transform.REPO.Transform(sender, templateOwner, false, true, j, row, row2));
                                else
                                    row2 = null;

                                if (row2 == null)
                                    throw new Exception($@"Невозможно определить вторую часть сделки репо. Наименование листа {ws.Name}.");
                            }
                        }
                        break;
                    #endregion

                    #region PRODUCT CFD
                        case TemplateType.CFD_REGI:
                        for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.CFD.Transform(sender, templateOwner, false, false, j, row));
                        }
                        break;
                    #endregion

                    #region CFD AMEND
                        case TemplateType.CFD_AMEND:
                        for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                        {
                            if (!ws.Cells.Rows.ContainsKey(j))
                                break;

                            var row = ws.Cells.Rows[j];
                            result.Add(Transform.CFD.Transform(sender, templateOwner, false, true, j, row));
                        }
                        break;
                    #endregion

                    #region FXSWAP

                       case TemplateType.FXSWAP_REGI:
                        // FX swap follows the repo scheme: one row per deal with the standard
                        // template, and two rows per deal for an owner with a custom template.
                        var isCustomFXSWAP = Transform.FXSWAP.IsExistCustomTemplate(templateOwner);
                        if (!isCustomFXSWAP)
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                result.Add(Transform.FXSWAP.Transform(sender, templateOwner, false, false, j, row));
                            }
                        }
                        else
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                // Unlike custom repo sheets, an empty first cell does not end the
                                // sheet here; only a missing row index does.
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                // The indexer is used without a ContainsKey check, so an odd final
                                // row with no partner throws from the row collection instead of
                                // producing the message below.
                                var row2 = ws.Cells.Rows[++j];

                                // Legs that do not match end the run with an exception that names
                                // the sheet.
                                if (Transform.FXSWAP.CheckLegs(templateOwner, row, row2))
                                    result.Add(Transform.FXSWAP.Transform(sender, templateOwner, false, false, j, row, row2));
                                else
                                    row2 = null;

                                // The exception leaves the loop and the whole call, so no pair
                                // after a failing one is examined.
                                if (row2 == null)
                                    throw new Exception(
	                                    $@"Невозможно определить вторую часть сделки валютный своп. Наименование листа {ws.Name}.");
                            }
                        }
                        break;
                    #endregion

                    #region FXSWAP_AMEND

                       case TemplateType.FXSWAP_AMEND:
                        // Amendment variant of FXSWAP_REGI: the second flag is true, and the
                        // pairing and error handling are the same.
                        var isCustomFXSWAPAmend = Transform.FXSWAP.IsExistCustomTemplate(templateOwner);
                        if (!isCustomFXSWAPAmend)
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                result.Add(Transform.FXSWAP.Transform(sender, templateOwner, false, true, j, row));
                            }
                        }
                        else
                        {
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                if (!ws.Cells.Rows.ContainsKey(j))
                                    break;

                                var row = ws.Cells.Rows[j];
                                var row2 = ws.Cells.Rows[++j];

                                if (Transform.FXSWAP.CheckLegs(templateOwner, row, row2))
                                    result.Add(Transform.FXSWAP.Transform(sender, templateOwner, false, true, j, row, row2));
                                else
                                    row2 = null;

                                if (row2 == null)
                                    throw new Exception(
	                                    $@"Невозможно определить вторую часть сделки валютный своп. Наименование листа {ws.Name}.");
                            }
                        }
                        break;
                    #endregion


                    #region PRODUCT BULK REPO
                        case TemplateType.BULK_REPO_REGI:
                        {
                            // The braces give this case its own scope, so each bulk case keeps a
                            // separate list, and that list reaches the result only after merging.
                            var resultBulkRepo = new List<XDocument>();
	                        // Bulk sheets have no gap or empty-cell stop, so every row up to Count
	                        // is read in pairs.
	                        for (var j = 1; j < ws.Cells.Rows.Count; ++j)
	                        {
	                            var row = ws.Cells.Rows[j];
	                            // The second leg is read by index without checking that it exists;
	                            // j moves past it.
	                            var row2 = ws.Cells.Rows[++j];

	                            // Bulk repo always pairs rows, whatever IsExistCustomTemplate
	                            // would report for the owner. It uses the same REPO CheckLegs and
	                            // two-row Transform as the custom repo path.
	                            if (Transform.REPO.CheckLegs(templateOwner, row, row2))
                                    resultBulkRepo.Add(Transform.REPO.Transform(sender, templateOwner, false, false, j, row, row2));
	                            else 
                                    row2 = null;

                                if (row2 == null)
                                    throw new Exception(
	                                    $@"Невозможно определить вторую часть сделки репо. Наименование листа {ws.Name}.");
	                        }
                            // All pairs from the sheet are collected first and then merged into
                            // bulk messages for the sender.
                            result.AddRange(MergeToBulkProduct.MergeBulkProduct(resultBulkRepo, sender));
                        }
                        break;
                    #endregion

                    #region PRODUCT BULK REPO_AMEND
                    // Same as BULK_REPO_REGI, except that Transform receives the second flag as
                    // true.
                    case TemplateType.BULK_REPO_AMEND:
                        {
                            var resultBulkRepoAmend = new List<XDocument>();
                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                // Bulk amendment sheets are also read in pairs without a
                                // ContainsKey check, exactly like bulk registration.
                                var row = ws.Cells.Rows[j];
                                var row2 = ws.Cells.Rows[++j];

                                if (Transform.REPO.CheckLegs(templateOwner, row, row2))
                                    resultBulkRepoAmend.Add(Transform.REPO.Transform(sender, templateOwner, false, true, j, row, row2));
                                else
                                    row2 = null;

                                if (row2 == null)
                                    throw new Exception(
                                        $@"Невозможно определить вторую часть сделки репо. Наименование листа {ws.Name}.");
                            }
                            // Amend documents are merged the same way as registrations.
                            result.AddRange(MergeToBulkProduct.MergeBulkProduct(resultBulkRepoAmend, sender));
                        }
                        break;
                    #endregion

                    #region PRODUCT BULK FXSWAP
                        case TemplateType.BULK_FXSWAP_REGI:
                        {
                            var resultBulkFXSWAP = new List<XDocument>();

                            for (var j = 1; j < ws.Cells.Rows.Count; ++j)
                            {
                                var row = ws.Cells.Rows[j];
                                // Pairing works as in bulk repo: rows j and j+1, with j advanced
                                // by one extra step.
                                var row2 = ws.Cells.Rows[++j];

                                // Uses the FXSWAP leg check and two-row Transform, without any
                                // custom-template test.
                                if (Transform.FXSWAP.CheckLegs(templateOwner, row, row2))
                                    resultBulkFXSWAP.Add(Transform.FXSWAP.Transform(sender, templateOwner, false, false, j, row, row2));
                                else
                                    row2 = null;

                                if (row2 == null)
                                    throw new Exception(
										$@"Невозможно определить вторую часть сделки валютный своп. Наименование листа {ws.Name}.");
                            }
                            // FX swap pairs from the sheet are merged with the same
                            // MergeBulkProduct call used for repo, again passing the sender.
                            result.AddRange(MergeToBulkProduct.MergeBulkProduct(resultBulkFXSWAP, sender));
                        }
                        break;
                    #endregion

                    #region PRODUCT MR
                        case TemplateType.MR:
                            // MR sheets are recognised but produce no output.
                            break;
                        #endregion
                }

                #endregion
            }

            // The caller receives single-deal documents and merged bulk documents mixed together,
            // in the order their sheets were processed.
            return result;
        }

        /// <summary>
        /// A sheet name is split on '#'; "TYPE#ACTION" maps to enum member TYPE_ACTION in upper
        /// case, for example "repo#regi" maps to REPO_REGI.
        /// </summary>
        private static TemplateType GetTemplateType(string wsName, string templateOwner)
        {
            // Parts after the ones used are ignored, so "REPO#REGI#extra" still maps to REPO_REGI,
            // and "BULK#REPO#REGI#x" maps to BULK_REPO_REGI.
            var name = wsName.Split('#');
            // A name with no '#' is UNDEF and the sheet is skipped without a warning.
            if (name.Length < 2) return TemplateType.UNDEF;

            // Both parse attempts share x; it is returned only after a successful parse.
            TemplateType x;
            // Each part is upper-cased with the current culture before parsing, because
            // Enum.TryParse without an ignoreCase argument matches member names case-sensitively.
            if (name[0].ToUpper() == "BULK")
            {
	            // A "BULK" name needs three parts, for example "BULK#REPO#REGI"; "BULK#x" with
	            // only two parts throws an index error here.
	            if (Enum.TryParse($@"{name[0].ToUpper()}_{name[1].ToUpper()}_{name[2].ToUpper()}", out x))
	            {
					return x;
				}
            }

            // If a three-part bulk name is not an enum member, control falls through to this
            // two-part parse, which then tries "BULK_" plus the second part.
            if (Enum.TryParse($@"{name[0].ToUpper()}_{name[1].ToUpper()}", out x))
            {
                // For this owner, FX option sheets are sent to the equity FX option transform.
                switch (templateOwner)
                {
                    case "JALVAVEL":
                        // Example: for this owner, a sheet named "fxoption#regi" parses to
                        // FXOPTION_REGI and is returned as EQUITYFXOPTION_REGI; every other parsed
                        // type is returned unchanged.
                        if (x == TemplateType.FXOPTION_REGI)
                            return TemplateType.EQUITYFXOPTION_REGI;
                        else if (x == TemplateType.FXOPTION_AMEND)
                            return TemplateType.EQUITYFXOPTION_AMEND;
                        else
                            return x;
                }

                // Every other owner code gets the parsed member unchanged.
                return x;
            }

            // A name that matches no enum member is logged and skipped.
            _logger.Warn($@"Template type was not defined. Sheet name is {wsName}.");

            // The caller's switch ignores UNDEF, so an unrecognised sheet produces nothing after
            // the warning.
            return TemplateType.UNDEF;
        }
        #endregion
    }
}
