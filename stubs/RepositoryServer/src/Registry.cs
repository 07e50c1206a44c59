/*
 * Register dispatches on the type of the message. An amendment or correction must find the item it
 * changes, while a new trade, master agreement or report gets a fresh id from the store. A new
 * trade or master agreement that already carries a registered id is refused. Save adds a new item
 * or changes the existing one, making it visible to the named parties and to the sender.
 * RegistryForm takes the merged XML and then rebuilds the message, so the acknowledgement carries
 * the ids given here. Code turns an href into the party's REP code and falls back to the href
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using CYVANO.Xml;
using CYVANO.Xml.Documents.Messages;
using CYVANO.Xml.Documents.Messages.Trade;

namespace RepositoryServer
{
    /// <summary>
    /// Registers what a message reports: a trade, a master agreement, a fair value report or a
    /// margin amounts report becomes an item of its collection, or a new version of one (kept as
    /// its history), with the registry form of the message as its XML.
    /// </summary>
    internal sealed class Registry
    {
        private const string Open = "O";

        private readonly Store _store;

        public Registry(Store store)
        {
            _store = store;
        }

        /// <summary>
        /// Null when registered, else the error the message is rejected with. A new trade comes back
        /// with the repository's trade id in it, for the acknowledgement.
        /// </summary>
        public XrErrorInfo Register(ref XrMessage message, InMessageInfo draft, Attachment attachment)
        {
            switch (message)
            {
                case XrInTrade trade:
                    var error = RegisterTrade(ref trade, draft, attachment);
                    message = trade;
                    return error;
                case XrInMasterAgreement agreement:
                    return RegisterMasterAgreement(agreement, draft, attachment);
                case XrInMasterAgreementTermination termination:
                    return TerminateMasterAgreement(termination, draft, attachment);
                case XrInFairValueReport report:
                    return RegisterFairValueReport(report, draft, attachment);
                case XrInMarginAmountReport report:
                    return RegisterMarginAmountReport(report, draft, attachment);
                default:
                    // letters of attorney, execution status reports and retractions are kept as
                    // in-messages only
                    return null;
            }
        }

        private XrErrorInfo RegisterTrade(ref XrInTrade trade, InMessageInfo draft, Attachment attachment)
        {
            var trades = _store.RegisteredTrades;
            var identifiers = "//fpml:tradeHeader/fpml:partyTradeIdentifier[fpml:partyReference/@href='" + XmlToolkit.SystemOwnCode + "']";
            var repositoryId = Processor.NullIfEmpty(trade[identifiers + "/fpml:tradeId[not(@tradeIdScheme)]"]?.AsString);
            draft.PartyA = Code(trade, trade.Party1TradeInformation?.Href);
            draft.PartyB = Code(trade, trade.Party2TradeInformation?.Href);

            var amendment = trade is XrInTradeAmendment;
            Item item = null;
            if (amendment || trade.IsCorrection)
            {
                item = _store.Find(trades, repositoryId);
                if (item == null)
                    return XrErrorInfo.E_TRADE_DOESNT_EXIST($"Trade \"{repositoryId}\" is not registered");
                if (amendment && ((TradeInfo)item.Info).Status != Open)
                    return XrErrorInfo.E_TRADE_IS_NOT_OPEN($"Trade {repositoryId} is not open");
            }
            else if (repositoryId != null)
            {
                return XrErrorInfo.E_TRADE_REPOSYTORY_ID_IS_SET($"A new trade carries the repository trade id {repositoryId}");
            }

            var masterAgreementId = Processor.NullIfEmpty(trade.MasterAgreementId);
            if (masterAgreementId != null && masterAgreementId != "NONREF" && _store.Find(_store.MasterAgreements, masterAgreementId) == null)
                return XrErrorInfo.E_MASTER_AGREEMENT_DOESNT_EXIST($"Master agreement {masterAgreementId} is not registered");

            var id = item?.Id ?? _store.NewId(trades);
            var info = new TradeInfo
            {
                Id = id,
                Product = trade.Product?.XElement.Name.LocalName,
                TradeDate = Date(trade["//fpml:tradeHeader/fpml:tradeDate"]?.AsString),
                MasterAgreementId = masterAgreementId,
                UTI = Processor.NullIfEmpty(trade[identifiers + "/fpml:tradeId[@tradeIdScheme='UTI']"]?.AsString),
                PartyA = draft.PartyA,
                PartyB = draft.PartyB,
                StatusDate = DateTime.Now,
                Status = Open,
                LocalTradeIds = new[] { trade.Party1TradeId?.TradeId, trade.Party2TradeId?.TradeId }.Where(t => !string.IsNullOrEmpty(t)).ToArray(),
            };
            if (item == null)
                trade = WithRepositoryTradeId(trade, id);
            Save(trades, item, info, RegistryForm(trade), attachment, draft, info.PartyA, info.PartyB);
            return null;
        }

        /// <summary>A new trade takes the repository's trade id in its trade header.</summary>
        private static XrInTrade WithRepositoryTradeId(XrInTrade trade, string id)
        {
            var document = XDocument.Parse(trade.ToXml());
            var tradeHeader = document.Descendants(XmlToolkit.fpml + "tradeHeader").First();
            tradeHeader.AddFirst(new XElement(XmlToolkit.fpml + "partyTradeIdentifier",
                new XElement(XmlToolkit.fpml + "partyReference", new XAttribute("href", XmlToolkit.SystemOwnCode)),
                new XElement(XmlToolkit.fpml + "tradeId", id)));
            return new XrInTrade(document.ToString());
        }

        private XrErrorInfo RegisterMasterAgreement(XrInMasterAgreement agreement, InMessageInfo draft, Attachment attachment)
        {
            var agreements = _store.MasterAgreements;
            var id = Processor.NullIfEmpty(agreement.MasterAgreementId);
            var item = _store.Find(agreements, id);
            var amendment = agreement is XrInMasterAgreementAmendment;
            draft.PartyA = Code(agreement, agreement.MasterAgreementParty1?.Href);
            draft.PartyB = Code(agreement, agreement.MasterAgreementParty2?.Href);

            if (amendment || agreement.IsCorrection)
            {
                if (item == null)
                    return XrErrorInfo.E_MASTER_AGREEMENT_DOESNT_EXIST($"Master agreement \"{id}\" is not registered");
                if (((MasterAgreementInfo)item.Info).Status.StartsWith("TERMINATED"))
                    return XrErrorInfo.E_MASTER_AGREEMENT_IS_TERMINATED($"Master agreement {id} is terminated");
            }
            else if (item != null)
            {
                return XrErrorInfo.E_MASTER_AGREEMENT_ALREADY_EXISTS($"Master agreement {id} is registered already");
            }
            else
            {
                id = _store.NewId(agreements);
                agreement.MasterAgreementId = id;
            }

            var previous = (MasterAgreementInfo)item?.Info;
            var info = new MasterAgreementInfo
            {
                Id = id,
                PartyA = draft.PartyA ?? previous?.PartyA,
                PartyB = draft.PartyB ?? previous?.PartyB,
                RegisteredDate = previous?.RegisteredDate ?? DateTime.Now,
                MasterAgreementDate = agreement.MasterAgreementDate != DateTime.MinValue
                    ? agreement.MasterAgreementDate
                    : previous?.MasterAgreementDate ?? DateTime.MinValue,
                MasterAgreementType = agreement.MasterAgreementType ?? previous?.MasterAgreementType,
                MasterAgreementVersion = agreement.MasterAgreementVersion ?? previous?.MasterAgreementVersion,
                StatusDate = DateTime.Now,
                Status = amendment
                    ? (agreement.IsCorrection ? "AMENDED_CORRECTED" : "AMENDED")
                    : (agreement.IsCorrection ? "OPEN_CORRECTED" : "OPEN"),
                ReportingAgents = ReportingAgents(agreement),
            };
            Save(agreements, item, info, RegistryForm(agreement), attachment, draft, info.PartyA, info.PartyB);
            return null;
        }

        private static ReportingAgent[] ReportingAgents(XrInMasterAgreement agreement)
        {
            var agents = new List<ReportingAgent>();
            foreach (var party in new[] { agreement.MasterAgreementParty1, agreement.MasterAgreementParty2 }.Where(p => p != null))
            {
                foreach (var reporting in party.ReportingParties)
                {
                    var products = reporting.ProductTypes.Count > 0 ? reporting.ProductTypes.ToList() : new List<string> { "All" };
                    agents.AddRange(products.Select(product => new ReportingAgent
                    {
                        Party = Code(agreement, party.Href),
                        Agent = Code(agreement, reporting.Href),
                        Product = product,
                    }));
                }
            }
            return agents.ToArray();
        }

        private XrErrorInfo TerminateMasterAgreement(XrInMasterAgreementTermination termination, InMessageInfo draft, Attachment attachment)
        {
            var id = termination.MasterAgreementId;
            var item = _store.Find(_store.MasterAgreements, id);
            if (item == null)
                return XrErrorInfo.E_MASTER_AGREEMENT_DOESNT_EXIST($"Master agreement \"{id}\" is not registered");
            var info = (MasterAgreementInfo)item.Info.Copy();
            if (info.Status.StartsWith("TERMINATED"))
                return XrErrorInfo.E_MASTER_AGREEMENT_IS_TERMINATED($"Master agreement {id} is terminated");
            lock (_store.Sync)
                if (_store.RegisteredTrades.Items.Values.Any(t => t.Info is TradeInfo trade && trade.MasterAgreementId == id && trade.Status == Open))
                    return XrErrorInfo.E_OPEN_TRADE_EXISTS($"Master agreement {id} has open trades");

            draft.PartyA = info.PartyA;
            draft.PartyB = info.PartyB;
            info.Status = "TERMINATED_CLOSED";
            info.StatusDate = DateTime.Now;
            info.TerminationDate = termination.TerminationDate != DateTime.MinValue ? termination.TerminationDate : DateTime.Now;
            Save(_store.MasterAgreements, item, info, RegistryForm(termination), attachment, draft);
            return null;
        }

        private XrErrorInfo RegisterFairValueReport(XrInFairValueReport report, InMessageInfo draft, Attachment attachment)
        {
            var reports = _store.FairValueReports;
            if (_store.Find(_store.RegisteredTrades, report.TradeId) == null)
                return XrErrorInfo.E_TRADE_DOESNT_EXIST($"Trade \"{report.TradeId}\" is not registered");

            Item item = null;
            if (report.IsCorrection)
            {
                item = _store.Find(reports, report.FairValueReportId);
                if (item == null)
                    return XrErrorInfo.E_FAIR_VALUE_REPORT_DOESNT_EXIST($"Fair value report \"{report.FairValueReportId}\" is not registered");
            }
            else
            {
                report.FairValueReportId = _store.NewId(reports);
            }

            var info = new FairValueReportInfo
            {
                Id = report.FairValueReportId,
                TradeId = report.TradeId,
                Party = Code(report, report.OnBehalfOf) ?? draft.SenderId,
                StatusDate = DateTime.Now,
                Status = report.IsCorrection ? "CORRECTED" : "REGISTERED",
            };
            Save(reports, item, info, RegistryForm(report), attachment, draft, info.Party);
            return null;
        }

        private XrErrorInfo RegisterMarginAmountReport(XrInMarginAmountReport report, InMessageInfo draft, Attachment attachment)
        {
            var reports = _store.MarginAmountsReports;
            Item item = null;
            if (report.IsCorrection)
            {
                item = _store.Find(reports, report.MarginAmountReportId);
                if (item == null)
                    return XrErrorInfo.E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST($"Margin amounts report \"{report.MarginAmountReportId}\" is not registered");
            }
            else
            {
                report.MarginAmountReportId = _store.NewId(reports);
            }

            var info = new MarginAmountsReportInfo
            {
                Id = report.MarginAmountReportId,
                Portfolio = report.CollateralPortfolio,
                RegisteredDate = ((MarginAmountsReportInfo)item?.Info)?.RegisteredDate ?? DateTime.Now,
                Party = Code(report, report.PortfolioOwner) ?? draft.SenderId,
                StatusDate = DateTime.Now,
                Status = report.IsCorrection ? "CORRECTED" : "REGISTERED",
            };
            Save(reports, item, info, RegistryForm(report), attachment, draft, info.Party);
            return null;
        }

        private void Save(Collection collection, Item item, ItemInfo info, string xml, Attachment attachment, InMessageInfo draft, params string[] parties)
        {
            info.HasAttachment = attachment != null;
            var bytes = Encoding.UTF8.GetBytes(xml);
            var visibleTo = parties.Concat(new[] { draft.SenderId });
            if (item == null)
                _store.Add(collection, info, bytes, attachment, visibleTo);
            else
                _store.Change(item, info, bytes, attachment, visibleTo);
        }

        /// <summary>
        /// The registry form of a message; the message itself goes back to its message form (with
        /// the ids the repository gave), which the acknowledgement carries.
        /// </summary>
        private static string RegistryForm(XrMessage message)
        {
            var xml = message.ToMergedXml();
            message.Rebuild();
            return xml;
        }

        /// <summary>The REP code of the party a message refers to by href.</summary>
        private static string Code(XrMessage message, string href)
        {
            if (string.IsNullOrEmpty(href))
                return null;
            return Processor.NullIfEmpty(message.GetParty(href)?.PartyId) ?? href;
        }

        private static DateTime Date(string text)
        {
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : default(DateTime);
        }
    }
}
