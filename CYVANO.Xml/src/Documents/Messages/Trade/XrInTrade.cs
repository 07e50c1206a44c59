/*
 * Reads an incoming trade report whose payload is the first element under signedDocument/document.
 * It locates the trade, the party trade headers, the product and the collateral, and the product
 * and collateral become the roots for reconciliation. GetPayload rebuilds the XML from the cached
 * wrappers, either as a nonpublicExecutionReport or as a registeredTrade. CompareTo reconciles two
 * messages of the same type. On a match it builds a merged message that takes each party's trade
 * id and trade information from the message tied to that party by sender or reporting agent. The
 * validation methods check that the three partyTradeInformation blocks exist and that key fields
 * are set.
 */
namespace CYVANO.Xml.Documents.Messages.Trade
{
  using static CYVANO.Xml.Documents.XrElement;
  using CYVANO.Xml.Documents.BasicElements;
  using CYVANO.Xml.Documents.Products;
  using CYVANO.Xml.Matching;
  using CYVANO.Xml.Validation;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Linq;

  public class XrInTrade
    : XrIncomingMessage
  {
    /// <summary>
    /// Holds only the product and collateral that exist. ReconcilingRoots exposes this list to the
    /// base matching code.
    /// </summary>
    List<XrElement> _reconcilingRoots;

    #region Constructors
    public XrInTrade(string xml)
      : base(xml)
    {
      Initialize();
    }

    public XrInTrade(byte[] data)
      : base(data)
    {
      Initialize();
    }

    public XrInTrade(
      string messageId
      , string sentBy
      , string sendTo
      , DateTime creationDateTime
      , string correlationId
      )
      : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
    {
      Initialize();
    }
    private void Initialize()
    {
      _reconcilingRoots = new List<XrElement>();
      // The report is the first child element of rtsrep:document. trReport stays null-safe below
      // because asOfDate is read with ?[.
      var trReport = this["/rtsrep:signedDocument/rtsrep:document/*[1]"];
      _isCorrectionElement = fpml(trReport, "isCorrection");

      var trade = Trade ?? new XrElement(XmlToolkit.fpml + "trade");
      // These reads fill the cached header fields as a side effect. GetLifeCycleEventElement uses
      // those fields directly, so without these reads the rebuilt trade header would lose them.
      // Party1TradeId resolves Party1, which in turn loads Party1TradeInformation.
      var th = RepositoryTradeId;

      var tradeIndentifier1 = Party1TradeId;
      var tradeIndentifier2 = Party2TradeId;

      var trInf_rep = RepositoryTradeInformation;
      var trInf_p1 = Party1TradeInformation;
      var trInf_p2 = Party2TradeInformation;

      // The product is taken to be the second child element of trade, and XrProductFactory picks
      // its wrapper type.
      XrElement product = trade["*[2]"];
      Product = product != null ? XrProductFactory.CreateProduct(product) : null;
      XrElement xrCollateral = trade["fpml:collateral"];
      Collateral = xrCollateral != null ? new XrElement(xrCollateral) : null;
      _asOfDateElement = trReport?["fpml:asOfDate"];

      // When masterAgreementId or the attachment name is missing, a detached new element is used.
      // This lets MasterAgreementId and Attachement always read a value, and
      // GetLifeCycleEventElement leaves out documentation when both are empty.
      _masterAgreementIdElement = trade["fpml:documentation/fpml:masterAgreement/fpml:masterAgreementId"]
        ?? fpml("masterAgreementId");

      _attachementElement = trade["fpml:documentation/fpml:attachment/fpml:name"]
        ?? fpml("name");

      if (Product != null) _reconcilingRoots.Add(Product);
      if (Collateral != null) _reconcilingRoots.Add(Collateral);

      InitializeImpl();
    }
    /// <summary>
    /// Hook for subclasses. It runs after every field above is set.
    /// </summary>
    protected virtual void InitializeImpl() { }
    #endregion Constructors

    #region Matching
    protected sealed override List<XrElement> ReconcilingRoots => _reconcilingRoots;

    #endregion Matching

    #region Properties
    public override XrMessageType MessageType => XrMessageType.Trade;
    protected virtual XrElement Trade
    {
      get
      {
        const string path = @"/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:trade";
        return this[path];
      }
    }

    protected XrPartyTradeIdentifier _repositoryTradeId;
    protected XrPartyTradeIdentifier _party1TradeId;
    protected XrPartyTradeIdentifier _party2TradeId;

    protected XrPartyTradeInformation _repositoryTradeInformation;
    protected XrPartyTradeInformation _party1TradeInformation;
    protected XrPartyTradeInformation _party2TradeInformation;

    XrElement _isCorrectionElement;
    protected XrElement _asOfDateElement;
    protected XrElement _masterAgreementIdElement;
    protected XrElement _attachementElement;

    public XrPartyTradeIdentifier RepositoryTradeId
    {
      get
      {
        // The repository identifier is the one whose partyReference href is 'SPB01'. Setting it
        // stores the value and calls Rebuild.
        const string xpath = "//fpml:partyTradeIdentifier[fpml:partyReference/@href='SPB01']";
        return GetXrPartyTradeIdentifier(ref _repositoryTradeId, xpath);
      }
      set
      {
        _repositoryTradeId = value;
        Rebuild();
      }
    }
    public XrPartyTradeIdentifier Party1TradeId
    {
      get
      {
        // When Party1 is null, the xpath looks for href=''.
        var xpath = $"//fpml:partyTradeIdentifier[fpml:partyReference/@href='{Party1?.Id}']";
        return GetXrPartyTradeIdentifier(ref _party1TradeId, xpath);
      }
      set
      {
        _party1TradeId = value;
      }
    }
    public XrPartyTradeIdentifier Party2TradeId
    {
      get
      {
        var xpath = $"//fpml:partyTradeIdentifier[fpml:partyReference/@href='{Party2?.Id}']";
        return GetXrPartyTradeIdentifier(ref _party2TradeId, xpath);
      }
      set
      {
        _party2TradeId = value;
      }
    }

    public XrPartyTradeInformation RepositoryTradeInformation
    {
      get
      {
        const string xpath = "//fpml:partyTradeInformation[fpml:partyReference/@href='SPB01']";
        return GetXrPartyTradeInformation(ref _repositoryTradeInformation, xpath);
      }
      set { _repositoryTradeInformation = value; }
    }
    public XrPartyTradeInformation Party1TradeInformation
    {
      get
      {
        // Parties 1 and 2 are the first and second partyTradeInformation blocks, in document
        // order, whose href is not 'SPB01'. Party1 and Party2 are resolved from these hrefs.
        const string xpath = "(//fpml:partyTradeInformation[fpml:partyReference/@href!='SPB01'])[1]";
        return GetXrPartyTradeInformation(ref _party1TradeInformation, xpath);
      }
      set { _party1TradeInformation = value; }
    }
    public XrPartyTradeInformation Party2TradeInformation
    {
      get
      {
        const string xpath = "(//fpml:partyTradeInformation[fpml:partyReference/@href!='SPB01'])[2]";
        return GetXrPartyTradeInformation(ref _party2TradeInformation, xpath);
      }
      set { _party2TradeInformation = value; }
    }

    public bool IsCorrection
    {
      get => _isCorrectionElement.AsBool;
      set => _isCorrectionElement.AsBool = value;
    }
    public string AsOfDate
    {
      get => _asOfDateElement.AsString;
      set => _asOfDateElement.AsString = value;
    }

    public string MasterAgreementId
    {
      get => _masterAgreementIdElement.AsString;
      set => _masterAgreementIdElement.AsString = value;
    }
    public string Attachement
    {
      get => _attachementElement.AsString;
      set => _attachementElement.AsString = value;
    }

    public XrProduct Product { get; set; }
    public XrElement Collateral { get; set; }

    public XrParty Party1 => GetParty(Party1TradeInformation?.Href);
    public XrParty Party2 => GetParty(Party2TradeInformation?.Href);
    #endregion Properties

    public override void Accept(IXrMessageProcessor visitor) => visitor.Handle(this);

    protected override XElement GetPayload(bool registeredInformation)
    {
      // true produces the registry form (registeredTrade) and false the message form
      // (nonpublicExecutionReport). Both share the trade element and the parties.
      return registeredInformation
        ? GetPayloadForRegistry()
        : GetPayloadForMessage();
    }
    XElement GetPayloadForMessage()
    {
      return new XElement(XmlToolkit.fpml + "nonpublicExecutionReport"
        , WriteFpmlVersionAttribute()
        , WriteHeader()
        , WriteIsCorrection(IsCorrection)
        , WriteCorrelations()

        , _asOfDateElement != null
          ? new XElement(XmlToolkit.fpml + "asOfDate", _asOfDateElement.AsString)
          : null

        , GetLifeCycleEventElement()
        , WriteParties()
        );
    }
    XElement GetPayloadForRegistry()
    {
      return new XElement(XmlToolkit.rtsrep + "registeredTrade"
        , WriteHeaderForRegistry()
        , GetLifeCycleEventElement()
        , WriteParties()
        );
    }
    protected virtual XElement GetLifeCycleEventElement()
    {
      // Built from the cached fields rather than the current XML. Null children are skipped by
      // XElement, so absent headers, product or collateral simply drop out. documentation appears
      // only when a master agreement id or an attachment name is set.
      return fpml("trade"
        , fpml("tradeHeader"
          , _repositoryTradeId?.XElement
          , _party1TradeId?.XElement
          , _party2TradeId?.XElement
          , _repositoryTradeInformation?.XElement
          , _party1TradeInformation?.XElement
          , _party2TradeInformation?.XElement
          )
        , Product?.XElement ?? Product?.XElement
        , Collateral?.XElement ?? Collateral?.XElement
          
          , string.IsNullOrEmpty(MasterAgreementId) && string.IsNullOrEmpty(Attachement)
          ? null
          : fpml("documentation"
          , string.IsNullOrEmpty(MasterAgreementId) ? null : fpml("masterAgreement", _masterAgreementIdElement?.XElement)
          , string.IsNullOrEmpty(Attachement) ? null : fpml("attachment", _attachementElement.XElement)
          )
        );
    }

    public override XrMessageMatchingResult CompareTo(XrIncomingMessage otherMessage, IXrProcessingContext context)
    {
      if (GetType() != otherMessage.GetType()) throw new ArgumentException($"Unable to compare message of type {GetType()} with message of type {otherMessage.GetType()}");
      if (context == null) throw new ArgumentNullException(nameof(context), $"Unable to compare messages without an {nameof(IXrProcessingContext)}");
      var other = (XrInTrade)otherMessage;

      // The product is always compared, and collateral only when both messages have it. Collateral
      // on one side only counts as a mandatory difference, with "" for the missing side. The
      // repository trade id is compared only when both messages have it. A differing master
      // agreement id is a mandatory difference.
      var matchingResult = base.CompareTo(other, context);

      var prodComp = new XrElementComparer(Product, other.Product);
      var prodResult = prodComp.Compare();
      matchingResult.AddXpathComparisonResults(prodResult);

      if (Collateral != null && other.Collateral != null)
      {
        var collateralComp = new XrElementComparer(Collateral, other.Collateral);
        matchingResult.AddXpathComparisonResults(collateralComp.Compare());
      }
      else if ((Collateral != null) || (other.Collateral != null))
        matchingResult.AddMandatoryElementsDifference
        (
          new XrXpathComparisonResult("/rtsrep:signedDocument/rtsrep:document/fpml:nonpublicExecutionReport/fpml:trade/fpml:collateral", ReconciliationType.Mandatory, Collateral?.ToXml() ?? "", other?.Collateral?.ToXml() ?? "")
        );

      if (RepositoryTradeId != null && other.RepositoryTradeId != null)
      {
        var th1RepTradeIdComp = new XrElementComparer(RepositoryTradeId, other.RepositoryTradeId);
        matchingResult.AddXpathComparisonResults(th1RepTradeIdComp.Compare());
      }

      var repTradeInfComp = new XrElementComparer(RepositoryTradeInformation, other.RepositoryTradeInformation);
      matchingResult.AddXpathComparisonResults(repTradeInfComp.Compare());

      if (MasterAgreementId != other.MasterAgreementId)
        matchingResult.AddMandatoryElementsDifference(new XrXpathComparisonResult(@"//fpml:documentation/fpml:masterAgreement/fpml:masterAgreementId", ReconciliationType.Mandatory)
        {
          FirstMessageValues = new List<string> { MasterAgreementId },
          SecondMessageValues = new List<string> { other.MasterAgreementId },
        });

      // Merging happens only for a matched result.
      if (!matchingResult.Matched) return matchingResult;

      // The merge starts from a copy of this message, with every optionally reconciled differing
      // xpath removed.
      var mergedMessage = CreateAppropriateClassInstance(ToXml());
      if (matchingResult.OptionallyReconciliationElementsDifferences.Count > 0)
      {
        var xpaths = matchingResult.OptionallyReconciliationElementsDifferences.Select(i => i.XPath);
        foreach (var xpath in xpaths)
        {
          mergedMessage[xpath]?.XElement.Remove();
        }
      }

      // Party-specific headers, the attachment and the signature are stripped. The XML is then
      // reparsed so the cached fields reflect the stripped document before the other message's
      // parties are added.
      mergedMessage.Party1TradeId?.XElement.Remove();
      mergedMessage.Party2TradeId?.XElement.Remove();
      mergedMessage.Party1TradeInformation?.XElement.Remove();
      mergedMessage.Party2TradeInformation?.XElement.Remove();
      mergedMessage["//fpml:documentation/fpml:attachment"]?.XElement.Remove();
      mergedMessage["/rtsrep:signedDocument/rtsrep:signature"]?.XElement.Remove();

      mergedMessage = CreateAppropriateClassInstance(mergedMessage.XDoc.ToString());
      foreach (var party in other.Parties)
        mergedMessage.AddParty(party);

      // A party belongs to the message it sent, otherwise to the message whose sender is its
      // reporting agent. This message is tried before other at each step, and the result is null
      // when nothing applies.
      Func<string, XrInTrade> selectMessage = id =>
      {
        var party = GetParty(id);

        if (party.PartyId == SentBy) return this;
        if (party.PartyId == other.SentBy) return other;
        if (context.IsReportingAgent(SentBy, party.PartyId, Product.LocalName, MasterAgreementId))
          return this;
        if (context.IsReportingAgent(other.SentBy, party.PartyId, Product.LocalName, MasterAgreementId))
          return other;
        return null;
      };
      var message1 = selectMessage(Party1.Id);
      var message2 = selectMessage(Party2.Id);

      // Each party must resolve to a different message. Unresolved or shared ownership stops the
      // merge with an unbound difference.
      if ((message1 == null) || (message2 == null) || (message1 == message2))
      {
        matchingResult.AddNotXpathBindedDifference("Unable to determine connections between messag and parties");
        return matchingResult;
      }
      // From the owning message, takes whichever of its two identifiers or trade-information
      // blocks references that party's id, or null.
      var tradeId1 = message1.Party1TradeId?.Href == Party1.Id ? message1.Party1TradeId : message1.Party2TradeId?.Href == Party1.Id ? message1.Party2TradeId : default(XrPartyTradeIdentifier);
      var tradeId2 = message2.Party1TradeId?.Href == Party2.Id ? message2.Party1TradeId : message2.Party2TradeId?.Href == Party2.Id ? message2.Party2TradeId : default(XrPartyTradeIdentifier);
      var tradeInformation1 = message1.Party1TradeInformation?.Href == Party1.Id ? message1.Party1TradeInformation : message1.Party2TradeInformation?.Href == Party1.Id ? message1.Party2TradeInformation : default(XrPartyTradeInformation);
      var tradeInformation2 = message2.Party1TradeInformation?.Href == Party2.Id ? message2.Party1TradeInformation : message2.Party2TradeInformation?.Href == Party2.Id ? message2.Party2TradeInformation : default(XrPartyTradeInformation);

      // These setters only store the field, so Rebuild is called once after all four are set.
      mergedMessage.Party1TradeId = tradeId1;
      mergedMessage.Party2TradeId = tradeId2;
      mergedMessage.Party1TradeInformation = tradeInformation1;
      mergedMessage.Party2TradeInformation = tradeInformation2;
      mergedMessage.Rebuild();

      matchingResult.MergedXml = CreateAppropriateClassInstance(mergedMessage.ToXml());
      return matchingResult;
    }

    /// <summary>
    /// Only XrInTrade and XrInTradeAmendment are recreated with their exact type. Any other runtime
    /// type gets null.
    /// </summary>
    private XrInTrade CreateAppropriateClassInstance(string xml)
    {
      if (GetType() == typeof(XrInTrade))
        return new XrInTrade(xml);
      if (GetType() == typeof(XrInTradeAmendment))
        return new XrInTradeAmendment(xml);
      return null;
    }

    /// <summary>
    /// Looks the element up lazily and caches it through the ref field. A miss is not cached, so
    /// the xpath runs again on the next access.
    /// </summary>
    XrPartyTradeIdentifier GetXrPartyTradeIdentifier(ref XrPartyTradeIdentifier privateProperty, string xpath)
    {
      if (privateProperty == null)
      {
        var xEl = this[xpath];
        if (xEl != null)
          privateProperty = new XrPartyTradeIdentifier(xEl);
      }

      return privateProperty;
    }
    XrPartyTradeInformation GetXrPartyTradeInformation(ref XrPartyTradeInformation privateProperty, string xpath)
    {

      if (privateProperty == null)
      {
        var xEl = this[xpath];
        if (xEl != null)
          privateProperty = new XrPartyTradeInformation(xEl);
      }

      return privateProperty;
    }

    #region Validation
    /// <summary>
    /// Each unset field adds one error. When the repository information is null, all five errors
    /// are reported.
    /// </summary>
    IEnumerable<XrValidationError> ValidateRepositoryTradeInformation()
    {
      var result = new List<XrValidationError>();

      if (String.IsNullOrEmpty(RepositoryTradeInformation?.SettlementMethod)) result.Add(XrValidationError.CreateXml("Settlement method is not set"));
      if (String.IsNullOrEmpty(RepositoryTradeInformation?.SettlementType)) result.Add(XrValidationError.CreateXml("Settlement type is not set"));
      if (String.IsNullOrEmpty(RepositoryTradeInformation?.ExecutionDateTime)) result.Add(XrValidationError.CreateXml("Execution date and time is not set"));

      if (RepositoryTradeInformation?.ReportingRegime?.Name == null) result.Add(XrValidationError.CreateXml("Reporting regime's name is not set"));
      if (RepositoryTradeInformation?.ReportingRegime?.MandatorilyClearable == null) result.Add(XrValidationError.CreateXml("Reporting regime's mandatorily clearable field is not set"));

      return result;
    }
    IEnumerable<XrValidationError> ValidatePartyTradeInformation(XrPartyTradeInformation pTInf)
    {
      var errors = new List<XrValidationError>();

      if (string.IsNullOrEmpty(pTInf.CollateralizationType)) errors.Add(XrValidationError.CreateXml("Collateralization type is not set"));

      return errors;
    }

    /// <summary>
    /// Each missing block adds an error and sets IsXmlValid to false before the base validation
    /// runs.
    /// </summary>
    public override void Validate()
    {
      if (RepositoryTradeInformation == null)
      {
        ValidationErrors.Add(XrValidationError.CreateXml("partyTradeInformation for repository party is missing"));
        IsXmlValid = false;
      }
      if (Party1TradeInformation == null)
      {
        ValidationErrors.Add(XrValidationError.CreateXml("partyTradeInformation for party 1 is missing"));
        IsXmlValid = false;
      }
      if (Party2TradeInformation == null)
      {
        ValidationErrors.Add(XrValidationError.CreateXml("partyTradeInformation for party 2 is missing"));
        IsXmlValid = false;
      }

      base.Validate();
    }

    /// <summary>
    /// Errors are returned rather than added to ValidationErrors. When the reported party cannot be
    /// found, that single error is returned.
    /// </summary>
    public IReadOnlyList<XrValidationError> ValidateNonProductTradeParameters(IXrProcessingContext context)
    {
      var errors = new List<XrValidationError>();

      var reportedParty = ReportedParty(context);

      if (reportedParty == null)
      {
        errors.Add(XrValidationError.CreateLogic("Unableto determine reported party"));
        return errors;
      }

      var tradeId = Party1TradeId?.Href == reportedParty.Id ? Party1TradeId : Party2TradeId?.Href == reportedParty.Id ? Party2TradeId : null;
      // Uses party 1's information when its href matches the reported party, and party 2's in
      // every other case.
      var partyTradeInfo = Party1TradeInformation?.Href == reportedParty.Id ? Party1TradeInformation : Party2TradeInformation;

      if (partyTradeInfo == null)
      {
        errors.Add(XrValidationError.CreateLogic("partyTradeInformation is missing for reported party"));
        return errors;
      }

      errors.AddRange(ValidateRepositoryTradeInformation());
      errors.AddRange(ValidatePartyTradeInformation(partyTradeInfo));

      return errors;
    }

    /// <summary>
    /// Party 1 is checked first. A party counts as reported when it sent the message or when the
    /// sender is its reporting agent for this product and master agreement.
    /// </summary>
    private XrParty ReportedParty(IXrProcessingContext context)
    {
      if (SentBy == Party1.PartyId || context.IsReportingAgent(SentBy, Party1.PartyId, Product.LocalName, MasterAgreementId))
        return Party1;
      if (SentBy == Party2.PartyId || context.IsReportingAgent(SentBy, Party2.PartyId, Product.LocalName, MasterAgreementId))
        return Party2;
      return null;
    }

    /// <summary>
    /// Works on a copy made from the serialized bytes. For party 1 or 2 it removes that party's
    /// relatedParty and the party element that relatedParty points to. Any other number returns the
    /// copy unchanged.
    /// </summary>
    public XrInTrade GenerateSpecificXml(int party)
    {
      var messageSpecificXml = new XrInTrade(ToByteArray());
      XrRelatedParty relatedParty = null;
      switch (party)
      {
        case 1:
          relatedParty = messageSpecificXml.Party1TradeInformation?.RelatedParty;
          break;
        case 2:
          relatedParty = messageSpecificXml.Party2TradeInformation?.RelatedParty;
          break;
      }
      if (relatedParty != null)
      {
        relatedParty.XElement?.Remove();
        messageSpecificXml.GetParty(relatedParty.Href)?.XElement?.Remove();
      }

      return messageSpecificXml;
    }
    #endregion Validation
  }
}
