/*
 * Builds raw message strings for the server tests, all wrapped by Message in one envelope. The
 * envelope holds a header with a fresh GUID message id, the correction flag, a correlation id, the
 * caller's body, and finally the two party definitions. The public builders produce only a body
 * and a root name. Passing an existing repository id turns a registration into a correction or,
 * where offered, an amendment. Since every call draws a new message id, one builder can be posted
 * many times and each post carries a different id.
 */
using System;

namespace RepositoryServer.Tests
{
    /// <summary>Small bare messages of the party GW001 to the repository, each with a new message id.</summary>
    internal static class Messages
    {
        /// <summary>
        /// Party definitions appended to every message. These ids are what the href references in
        /// trades, agreements and reports point at.
        /// </summary>
        private const string Parties =
            "<fpml:party id='GW001'><fpml:partyId>GW001</fpml:partyId><fpml:partyName>Gateway Test Firm</fpml:partyName></fpml:party>"
            + "<fpml:party id='CP002'><fpml:partyId>CP002</fpml:partyId><fpml:partyName>Counterparty Bank</fpml:partyName></fpml:party>";

        public static string Message(string payload, string body, bool correction = false, string sentBy = "GW001")
        {
            // Roots whose name starts with nonpublic, such as nonpublicExecutionReport, take the
            // fpml prefix. All other roots take rtsrep. Both namespaces are declared on the root
            // either way.
            var prefix = payload.StartsWith("nonpublic") ? "fpml" : "rtsrep";
            // Guid format N gives 32 hex digits without hyphens, so each message id is new. The
            // sendTo, timestamp and correlation id stay fixed for every message.
            return $"<{prefix}:{payload} xmlns:fpml='http://www.fpml.org/FpML-5/recordkeeping' xmlns:rtsrep='http://www.fpml.ru/repository' fpmlVersion='5-7'>"
                + $"<fpml:header><fpml:messageId messageIdScheme='UserMessageId'>{Guid.NewGuid():N}</fpml:messageId><fpml:sentBy>{sentBy}</fpml:sentBy>"
                + "<fpml:sendTo>SPB01</fpml:sendTo><fpml:creationTimestamp>2024-03-01T10:00:00</fpml:creationTimestamp></fpml:header>"
                + $"<fpml:isCorrection>{(correction ? "true" : "false")}</fpml:isCorrection><fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId>"
                + body + Parties + $"</{prefix}:{payload}>";
        }

        /// <summary>A new trade (no repository id), or with one a correction or an amendment of it.</summary>
        public static string Trade(string repositoryId = null, bool amendment = false, string masterAgreementId = null)
        {
            // With a repository id, a first partyTradeIdentifier without a scheme carries it. It
            // comes ahead of the UTI and the two local ids, L-1 and L-2, which the registered
            // trade is later checked against.
            var trade = "<fpml:trade><fpml:tradeHeader>"
                + (repositoryId == null ? "" : $"<fpml:partyTradeIdentifier><fpml:partyReference href='SPB01'/><fpml:tradeId>{repositoryId}</fpml:tradeId></fpml:partyTradeIdentifier>")
                + "<fpml:partyTradeIdentifier><fpml:partyReference href='SPB01'/><fpml:tradeId tradeIdScheme='UTI'>UTI-1</fpml:tradeId></fpml:partyTradeIdentifier>"
                + "<fpml:partyTradeIdentifier><fpml:partyReference href='GW001'/><fpml:tradeId>L-1</fpml:tradeId></fpml:partyTradeIdentifier>"
                + "<fpml:partyTradeIdentifier><fpml:partyReference href='CP002'/><fpml:tradeId>L-2</fpml:tradeId></fpml:partyTradeIdentifier>"
                + "<fpml:partyTradeInformation><fpml:partyReference href='SPB01'/></fpml:partyTradeInformation>"
                + "<fpml:partyTradeInformation><fpml:partyReference href='GW001'/></fpml:partyTradeInformation>"
                + "<fpml:partyTradeInformation><fpml:partyReference href='CP002'/></fpml:partyTradeInformation>"
                + "<fpml:tradeDate>2024-03-01</fpml:tradeDate></fpml:tradeHeader>"
                + "<fpml:swap><fpml:productType>IRS</fpml:productType><fpml:notional>100</fpml:notional></fpml:swap>"
                + (masterAgreementId == null ? "" : $"<fpml:documentation><fpml:masterAgreement><fpml:masterAgreementId>{masterAgreementId}</fpml:masterAgreementId></fpml:masterAgreement></fpml:documentation>")
                + "</fpml:trade>";
            // An amendment wraps the trade in an amendment element with an agreement date.
            // Otherwise the trade follows an asOfDate. isCorrection is true only for a repository
            // id without amendment: Trade(id) is a correction, while Trade(id, amendment: true)
            // sends false.
            return Message("nonpublicExecutionReport",
                amendment ? $"<fpml:amendment>{trade}<fpml:agreementDate>2024-03-05</fpml:agreementDate></fpml:amendment>" : "<fpml:asOfDate>2024-03-01</fpml:asOfDate>" + trade,
                repositoryId != null && !amendment);
        }

        public static string MasterAgreement(string id = null, bool amendment = false)
        {
            // The inner element decides between registering and amending, while the outer root
            // stays masterAgreementRegistration.
            var element = amendment ? "amendmentMasterAgreement" : "registrationMasterAgreement";
            // The id is omitted on registration. Amending also changes the version value and adds
            // an fpml agreementDate at the end.
            return Message("masterAgreementRegistration", $"<rtsrep:{element}><rtsrep:masterAgreement>"
                + (id == null ? "" : $"<rtsrep:masterAgreementId>{id}</rtsrep:masterAgreementId>")
                + $"<rtsrep:masterAgreementType>RISDA</rtsrep:masterAgreementType><rtsrep:masterAgreementVersion>{(amendment ? "2013" : "2011")}</rtsrep:masterAgreementVersion>"
                + "<rtsrep:masterAgreementDate>2024-01-10</rtsrep:masterAgreementDate></rtsrep:masterAgreement>"
                + "<rtsrep:masterAgreementParty><rtsrep:masterAgreementPartyReference href='GW001'/>"
                + "<rtsrep:reportingParty><rtsrep:reportingPartyReference href='GW001'/><rtsrep:productType>swap</rtsrep:productType></rtsrep:reportingParty></rtsrep:masterAgreementParty>"
                + "<rtsrep:masterAgreementParty><rtsrep:masterAgreementPartyReference href='CP002'/></rtsrep:masterAgreementParty>"
                + $"<rtsrep:partyRelatedType>None</rtsrep:partyRelatedType>{(amendment ? "<fpml:agreementDate>2024-02-01</fpml:agreementDate>" : "")}</rtsrep:{element}>");
        }

        /// <summary>
        /// Flagged as a correction exactly when an existing report id is given. onBehalfOf names
        /// GW001, which the registered report's Party is checked against.
        /// </summary>
        public static string FairValueReport(string tradeId, string reportId = null) => Message("fairValueReportRegistration",
            "<fpml:onBehalfOf><fpml:partyReference href='GW001'/></fpml:onBehalfOf><rtsrep:fairValueReport>"
            + (reportId == null ? "" : $"<rtsrep:fairValueReportId>{reportId}</rtsrep:fairValueReportId>")
            + $"<rtsrep:tradeId>{tradeId}</rtsrep:tradeId></rtsrep:fairValueReport>", reportId != null);

        /// <summary>
        /// Same correction rule as above. The portfolio CP-1 and owner GW001 are what the
        /// registered report is later checked for.
        /// </summary>
        public static string MarginAmountsReport(string reportId = null) => Message("marginAmountReportRegistration",
            "<rtsrep:marginAmountReport>" + (reportId == null ? "" : $"<rtsrep:marginAmountReportId>{reportId}</rtsrep:marginAmountReportId>")
            + "<rtsrep:portfolioOwnerReference href='GW001'/><rtsrep:collateralPortfolio>CP-1</rtsrep:collateralPortfolio></rtsrep:marginAmountReport>",
            reportId != null);
    }
}
