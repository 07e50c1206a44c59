/*
 * Provides the fixture data: a test schema configuration, a processing context that denies every
 * agent relationship, and string builders for each message kind. Every builder goes through
 * Message, which wraps a body in signedDocument/document/payload with a standard fpml header, so
 * the samples differ only in payload name and body. Trade builders take the parameters the tests
 * vary. Tests also edit the returned strings with Replace, so fragments such as ">B1<",
 * "<fpml:note>n<" or "<fpml:version>1<" must stay exactly as written.
 */
using System;
using System.IO;
using CYVANO.Xml.Matching;
using CYVANO.Xml.XmlSchema;

namespace CYVANO.Xml.Tests
{
    /// <summary>Small hand-made messages and the schema settings the tests share.</summary>
    internal static class Samples
    {
        /// <summary>
        /// The namespace URIs tests pass to XName.Get to find elements. Their values also appear as
        /// xmlns declarations in Message.
        /// </summary>
        public const string Fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        public const string Rts = "http://www.fpml.ru/repository";

        /// <summary>
        /// Loads schemas from the xsd folder under the test output directory. ActiveVersion 1
        /// matches the version element in every header, and FpmlVersion matches the payload's
        /// fpmlVersion attribute.
        /// </summary>
        private sealed class Config : IXmlSchemaConfiguration
        {
            public string RootFolder => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xsd");
            public int ActiveVersion => 1;
            public string FpmlVersion => "5-7";
        }

        /// <summary>
        /// Always answers false, so no letter of attorney or reporting agent exists for any party.
        /// </summary>
        private sealed class Context : IXrProcessingContext
        {
            public bool HasLetterOfAttorney(string grantor, string agent) => false;
            public bool IsReportingAgent(string agent, string party, string product, string masterAgreementId) => false;
        }

        /// <summary>
        /// One shared instance is enough because Context holds no state.
        /// </summary>
        public static readonly IXrProcessingContext NoAgents = new Context();

        /// <summary>Points the library at the test XSDs (xsd/1); every test class calls it first.</summary>
        public static void UseTestSchemas()
        {
            // Keeps an installed test configuration and replaces anything else, including the
            // default that appears after a test clears Current.
            if (!(XmlSchemaConfiguration.Current is Config)) XmlSchemaConfiguration.Current = new Config();
        }

        /// <summary>signedDocument/document/payload with an fpml header; body follows the header.</summary>
        public static string Message(string payload, string body, string sentBy = "BANK1", string sendTo = "SPB01", string id = "M1")
        {
            // Payload names beginning with nonpublic get the fpml prefix and others get rtsrep.
            // For example, nonpublicExecutionReport becomes fpml:nonpublicExecutionReport and
            // masterAgreementRegistration becomes rtsrep:masterAgreementRegistration.
            var prefix = payload.StartsWith("nonpublic") ? "fpml" : "rtsrep";
            // By default the message is sent from BANK1 to SPB01 with id M1. The header always
            // declares version 1 and uses the UserMessageId scheme.
            return $"<rtsrep:signedDocument xmlns:rtsrep='{Rts}' xmlns:fpml='{Fpml}'><rtsrep:document>"
                + $"<{prefix}:{payload} fpmlVersion='5-7'><fpml:header><fpml:messageId messageIdScheme='UserMessageId'>{id}</fpml:messageId>"
                + $"<fpml:sentBy>{sentBy}</fpml:sentBy><fpml:sendTo>{sendTo}</fpml:sendTo><fpml:creationTimestamp>2024-03-01T10:00:00</fpml:creationTimestamp>"
                + "<fpml:implementationSpecification><fpml:version>1</fpml:version></fpml:implementationSpecification></fpml:header>"
                + $"{body}</{prefix}:{payload}></rtsrep:document></rtsrep:signedDocument>";
        }

        /// <summary>
        /// A correction flag set to false and correlation id C1, placed before the body of most
        /// kinds.
        /// </summary>
        public const string Flags = "<fpml:isCorrection>false</fpml:isCorrection><fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId>";

        /// <summary>
        /// Three parties: PTY01 is BANK1, PTY02 is BANK2, and SPB01 has the same id as the default
        /// receiver.
        /// </summary>
        public const string Parties = "<fpml:party id='PTY01'><fpml:partyId>BANK1</fpml:partyId><fpml:partyName>Bank one</fpml:partyName></fpml:party>"
            + "<fpml:party id='PTY02'><fpml:partyId>BANK2</fpml:partyId><fpml:partyName>Bank two</fpml:partyName></fpml:party>"
            + "<fpml:party id='SPB01'><fpml:partyId>SPB01</fpml:partyId></fpml:party>";

        /// <summary>
        /// Party trade ids T-1 and T-2 belong to PTY01 and PTY02. The settlement type and method
        /// categories sit on SPB01's partyTradeInformation and are left out when settlement is
        /// false. The swap carries notional, comment and a note.
        /// </summary>
        public static string TradeElement(string notional = "100", string comment = "c", bool settlement = true) =>
            "<fpml:trade><fpml:tradeHeader>"
            + "<fpml:partyTradeIdentifier><fpml:partyReference href='PTY01'/><fpml:tradeId>T-1</fpml:tradeId></fpml:partyTradeIdentifier>"
            + "<fpml:partyTradeIdentifier><fpml:partyReference href='PTY02'/><fpml:tradeId>T-2</fpml:tradeId></fpml:partyTradeIdentifier>"
            + "<fpml:partyTradeInformation><fpml:partyReference href='SPB01'/>"
            + (settlement ? $"<fpml:category categoryScheme='{Rts}/trade-settlement-type'>Cash</fpml:category><fpml:category categoryScheme='{Rts}/trade-settlement-method'>Net</fpml:category>" : "")
            + "<fpml:executionDateTime>2024-03-01T09:00:00</fpml:executionDateTime>"
            + "<fpml:reportingRegime><fpml:name>RU</fpml:name><fpml:mandatorilyClearable>false</fpml:mandatorilyClearable></fpml:reportingRegime></fpml:partyTradeInformation>"
            + "<fpml:partyTradeInformation><fpml:partyReference href='PTY01'/><fpml:collateralizationType>Full</fpml:collateralizationType></fpml:partyTradeInformation>"
            + "<fpml:partyTradeInformation><fpml:partyReference href='PTY02'/><fpml:collateralizationType>Full</fpml:collateralizationType></fpml:partyTradeInformation>"
            + $"</fpml:tradeHeader><fpml:swap><fpml:productType>IRS</fpml:productType><fpml:productId>P-1</fpml:productId><fpml:notional>{notional}</fpml:notional><fpml:comment>{comment}</fpml:comment><fpml:note>n</fpml:note></fpml:swap>"
            + "<fpml:documentation><fpml:masterAgreement><fpml:masterAgreementId>MA-1</fpml:masterAgreementId></fpml:masterAgreement></fpml:documentation></fpml:trade>";

        /// <summary>
        /// The asOfDate comes between the flags and the trade. The sender is the only header value
        /// a caller can change.
        /// </summary>
        public static string Trade(string sentBy = "BANK1", string notional = "100", string comment = "c", bool settlement = true) =>
            Message("nonpublicExecutionReport", Flags + "<fpml:asOfDate>2024-03-01</fpml:asOfDate>" + TradeElement(notional, comment, settlement) + Parties, sentBy);

        /// <summary>
        /// The same trade wrapped in an amendment with an agreementDate after it, using the default
        /// trade values.
        /// </summary>
        public static string TradeAmendment() =>
            Message("nonpublicExecutionReport", Flags + "<fpml:amendment>" + TradeElement() + "<fpml:agreementDate>2024-03-05</fpml:agreementDate></fpml:amendment>" + Parties);

        /// <summary>
        /// PTY01's entry has id A1 and a reporting party for swap products. PTY02's entry has id B1
        /// and no reporting party.
        /// </summary>
        private const string MasterAgreementBody =
            "<rtsrep:masterAgreement><rtsrep:masterAgreementId>MA-1</rtsrep:masterAgreementId><rtsrep:masterAgreementType>RISDA</rtsrep:masterAgreementType>"
            + "<rtsrep:masterAgreementVersion>2011</rtsrep:masterAgreementVersion><rtsrep:masterAgreementDate>2024-01-10</rtsrep:masterAgreementDate></rtsrep:masterAgreement>"
            + "<rtsrep:masterAgreementParty><rtsrep:masterAgreementPartyReference href='PTY01'/><rtsrep:masterAgreementId>A1</rtsrep:masterAgreementId>"
            + "<rtsrep:reportingParty><rtsrep:reportingPartyReference href='PTY01'/><rtsrep:productType>swap</rtsrep:productType></rtsrep:reportingParty></rtsrep:masterAgreementParty>"
            + "<rtsrep:masterAgreementParty><rtsrep:masterAgreementPartyReference href='PTY02'/><rtsrep:masterAgreementId>B1</rtsrep:masterAgreementId></rtsrep:masterAgreementParty>"
            + "<rtsrep:partyRelatedType>None</rtsrep:partyRelatedType>";

        /// <summary>
        /// Registration wraps the shared body in registrationMasterAgreement.
        /// </summary>
        public static string MasterAgreement() => Message("masterAgreementRegistration",
            Flags + "<rtsrep:registrationMasterAgreement>" + MasterAgreementBody + "</rtsrep:registrationMasterAgreement>" + Parties);

        /// <summary>
        /// The amendment uses the same body plus an fpml agreementDate inside
        /// amendmentMasterAgreement.
        /// </summary>
        public static string MasterAgreementAmendment() => Message("masterAgreementRegistration",
            Flags + "<rtsrep:amendmentMasterAgreement>" + MasterAgreementBody + "<fpml:agreementDate>2024-02-01</fpml:agreementDate></rtsrep:amendmentMasterAgreement>" + Parties);

        /// <summary>
        /// The termination names only the agreement id, a termination date and the reason text
        /// Close.
        /// </summary>
        public static string MasterAgreementTermination() => Message("masterAgreementRegistration",
            Flags + "<rtsrep:terminationMasterAgreement><rtsrep:masterAgreementId>MA-1</rtsrep:masterAgreementId>"
            + "<rtsrep:terminationDate>2024-04-01</rtsrep:terminationDate><rtsrep:reason>Close</rtsrep:reason></rtsrep:terminationMasterAgreement>" + Parties);

        /// <summary>
        /// The grantor is PTY01 and the principal reporting agent is PTY02, with isAll set to true.
        /// </summary>
        public static string LetterOfAttorney() => Message("letterOfAttorneyRegistration",
            Flags + "<rtsrep:registrationLetterOfAttorney><rtsrep:letterOfAttorneyId>LA-1</rtsrep:letterOfAttorneyId><rtsrep:registrationDate>2024-01-02</rtsrep:registrationDate>"
            + "<rtsrep:letterOfAttorney><rtsrep:startDate>2024-01-03</rtsrep:startDate><rtsrep:endDate>2025-01-03</rtsrep:endDate><rtsrep:isAll>true</rtsrep:isAll>"
            + "<rtsrep:grantorReference href='PTY01'/><rtsrep:principalReportingAgentReference href='PTY02'/></rtsrep:letterOfAttorney></rtsrep:registrationLetterOfAttorney>" + Parties);

        /// <summary>
        /// Unlike the other kinds, this one carries no party list.
        /// </summary>
        public static string LetterOfAttorneyTermination() => Message("letterOfAttorneyRegistration",
            Flags + "<rtsrep:terminationLetterOfAttorney><rtsrep:letterOfAttorneyId>LA-1</rtsrep:letterOfAttorneyId>"
            + "<rtsrep:terminationDate>2024-06-30</rtsrep:terminationDate></rtsrep:terminationLetterOfAttorney>");

        /// <summary>
        /// Reports trade T-1 as Executed, with report id ES-1.
        /// </summary>
        public static string ExecutionStatus() => Message("executionStatusReportRegistration",
            Flags + "<rtsrep:executionStatusReportId>ES-1</rtsrep:executionStatusReportId><rtsrep:tradeId>T-1</rtsrep:tradeId>"
            + "<rtsrep:statusDate>2024-03-02</rtsrep:statusDate><rtsrep:tradeObligationStatus>Executed</rtsrep:tradeObligationStatus>" + Parties);

        /// <summary>
        /// The report is made on behalf of PTY01 for trade T-1.
        /// </summary>
        public static string FairValue() => Message("fairValueReportRegistration",
            Flags + "<fpml:onBehalfOf><fpml:partyReference href='PTY01'/></fpml:onBehalfOf>"
            + "<rtsrep:fairValueReport><rtsrep:fairValueReportId>FV-1</rtsrep:fairValueReportId><rtsrep:tradeId>T-1</rtsrep:tradeId></rtsrep:fairValueReport>" + Parties);

        /// <summary>
        /// PTY01 owns collateral portfolio CP-1.
        /// </summary>
        public static string MarginAmount() => Message("marginAmountReportRegistration",
            Flags + "<rtsrep:marginAmountReport><rtsrep:marginAmountReportId>MR-1</rtsrep:marginAmountReportId>"
            + "<rtsrep:portfolioOwnerReference href='PTY01'/><rtsrep:collateralPortfolio>CP-1</rtsrep:collateralPortfolio></rtsrep:marginAmountReport>" + Parties);

        /// <summary>
        /// Carries only the correlation id and parties, with no correction flag.
        /// </summary>
        public static string Retract() => Message("nonpublicExecutionReportRetracted",
            "<fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId>" + Parties);

        /// <summary>
        /// Sent from SPB01 back to BANK1 with id R1, with a reason code and description.
        /// </summary>
        public static string Exception() => Message("nonpublicExecutionReportException",
            "<fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId><fpml:reason><fpml:reasonCode>302</fpml:reasonCode><fpml:description>bad</fpml:description></fpml:reason>",
            "SPB01", "BANK1", "R1");

        /// <summary>
        /// Embeds the whole execution status sample, signedDocument and all, inside
        /// originalMessage, sent from SPB01 to BANK1 with id R2.
        /// </summary>
        public static string Acknowledgement() => Message("nonpublicExecutionReportAcknowledgement",
            "<fpml:correlationId correlationIdScheme=''>C1</fpml:correlationId><fpml:originalMessage>" + ExecutionStatus() + "</fpml:originalMessage>",
            "SPB01", "BANK1", "R2");
    }
}
