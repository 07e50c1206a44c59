/*
 * Reads and writes a trade amendment message. InitializeImpl finds the agreement and effective
 * dates inside the amendment element only. The Trade override also looks under the amendment
 * rather than directly under the payload. GetLifeCycleEventElement builds the output: an amendment
 * element that holds the trade (header ids and information, product, collateral, optional
 * documentation), followed by the two dates.
 */
using static CYVANO.Xml.Documents.XrElement;
using System;
using System.Globalization;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages.Trade
{
  public sealed class XrInTradeAmendment : XrInTrade
  {
    private XrElement _agreementDateElement;
    private XrElement _effectiveDateElement;

    public XrInTradeAmendment(string xml) : base(xml)
    {
    }

    public XrInTradeAmendment(byte[] data) : base(data)
    {
    }

    public XrInTradeAmendment(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId) : base(
      messageId, sentBy, sendTo, creationDateTime, correlationId)
    {
    }
    
    protected override void InitializeImpl()
    {
      // Searched only in the amendment itself, so a date of the same name in the trade is not picked up.
      _agreementDateElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:amendment/fpml:agreementDate"];
      _effectiveDateElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:amendment/fpml:effectiveDate"];
    }

    public override XrMessageType MessageType => XrMessageType.TradeAmendment;

    public DateTime AgreementDate
    {
      // A missing agreementDate reads as DateTime.MinValue rather than null, so an absent date
      // cannot be told apart from a real minimum date.
      get => _agreementDateElement?.AsDate ?? DateTime.MinValue;
      set
      {
        // With no agreementDate in the source, a new fpml element is created with the date written
        // as year-month-day in the invariant culture. It is held only in the field and reaches
        // output through GetLifeCycleEventElement.
        if(_agreementDateElement == null)
          _agreementDateElement = new XrElement(XmlToolkit.fpml + "agreementDate", value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        else
          _agreementDateElement.AsDate = value;          
      }
    }

    public DateTime EffectiveDate
    {
      // A missing effectiveDate reads as DateTime.MinValue, the same as AgreementDate.
      get => _effectiveDateElement?.AsDate ?? DateTime.MinValue;
      set
      {
        if(_effectiveDateElement == null)
          _effectiveDateElement = new XrElement(XmlToolkit.fpml + "effectiveDate", value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        else
          _effectiveDateElement.AsDate = value;          
      }
    }

    /// <summary>
    /// The null-conditional indexer returns null instead of throwing when the message has no
    /// amendment element.
    /// </summary>
    protected override XrElement Trade => this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:amendment"]?["fpml:trade"];

    /// <summary>
    /// Here this has the static type XrInTradeAmendment, so the call binds to the most specific
    /// Handle overload that the visitor declares for it.
    /// </summary>
    public override void Accept(IXrMessageProcessor visitor)
    {
      visitor.Handle(this);
    }

    protected override XElement GetLifeCycleEventElement()
    {
      // Null children are skipped by LINQ to XML, so absent parts simply vanish. The documentation
      // element appears only when MasterAgreementId or Attachement is non-empty, and inside it
      // each part is omitted if its string is empty.
      return fpml("amendment",
        fpml("trade",
          fpml("tradeHeader",
            _repositoryTradeId?.XElement,
            _party1TradeId?.XElement, _party2TradeId?.XElement,
            _repositoryTradeInformation?.XElement,
            _party1TradeInformation?.XElement, _party2TradeInformation?.XElement),
          Product?.XElement,
          Collateral?.XElement,
          !string.IsNullOrEmpty(MasterAgreementId) || !string.IsNullOrEmpty(Attachement)
            ? fpml("documentation",
              string.IsNullOrEmpty(MasterAgreementId)
                ? null
                : fpml("masterAgreement", _masterAgreementIdElement?.XElement),
              string.IsNullOrEmpty(Attachement) ? null : _attachementElement?.XElement)
            : null),
        _agreementDateElement?.XElement,
        _effectiveDateElement?.XElement
      );
    }
  }
}
