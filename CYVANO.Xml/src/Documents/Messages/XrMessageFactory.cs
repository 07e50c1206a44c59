/*
 * Parses a message once as a generic XrMessage, then chooses a concrete message type and
 * constructs it from xMessage.ToString(). The choice rests on the payload element name, that is
 * the first child of document, and on which sections the payload contains. Direction comes from
 * comparing SendTo with XmlToolkit.SystemOwnCode: messages addressed to it are matched against the
 * registration types, while any other message can only become an exception or an acknowledgement.
 * Null is returned when there is no payload or no rule matches.
 */
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
  public static class XrMessageFactory
  {
    public static XrMessage GetXrMessage(byte[] xml)
    {
      var xMessage = new XrMessage(xml);
      return InitializeXrMessage(xMessage);
    }

    public static XrMessage GetXrMessage(string xml)
    {
      var xMessage = new XrMessage(xml);
      return InitializeXrMessage(xMessage);
    }
    private static XrMessage InitializeXrMessage(XrMessage xMessage)
    {

      var payload = xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]"];
      // With no payload element, null is returned before any type checks.
      if (null == payload)
        return null;

      var trade = xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:trade"];
      var amendment = xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:amendment"];

      if (XmlToolkit.SystemOwnCode == xMessage.SendTo)
      {
        if (payload.XElement.Name.LocalName == "nonpublicExecutionReport")
        {
          // For example, a nonpublicExecutionReport with a trade but no amendment gives XrInTrade.
          // When both are present, or both absent, control falls through to return null.
          if (trade != null && amendment == null)
            return new Trade.XrInTrade(xMessage.ToString());
          
          if (trade == null && amendment != null)
            return new Trade.XrInTradeAmendment(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "masterAgreementRegistration")
        {
          var registrationMasterAgreement =
            xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:registrationMasterAgreement"];
          var amendmentMasterAgreement =
            xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:amendmentMasterAgreement"];
          var terminationMasterAgreement =
            xMessage["/rtsrep:signedDocument/rtsrep:document/*[1]/rtsrep:terminationMasterAgreement"];

          // If more than one master agreement section is present, registration wins, then
          // amendment, then termination.
          if (registrationMasterAgreement != null)
            return new XrInMasterAgreement(xMessage.ToString());
          
          if (amendmentMasterAgreement != null)
            return new XrInMasterAgreementAmendment(xMessage.ToString());
          
          if (terminationMasterAgreement != null)
            return new XrInMasterAgreementTermination(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "letterOfAttorneyRegistration")
        {
          // These two sections are searched anywhere in the document (//), unlike the
          // payload-relative paths above.
          if (xMessage["//rtsrep:registrationLetterOfAttorney"] != null)
            return new XrInLetterOfAttorney(xMessage.ToString());
          
          if (xMessage["//rtsrep:terminationLetterOfAttorney"] != null)
            return new XrInLetterOfAttorneyTermination(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "executionStatusReportRegistration")
        {
          return new XrInExecutionStatus(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "fairValueReportRegistration")
        {
          return new XrInFairValueReport(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "marginAmountReportRegistration")
        {
          return new XrInMarginAmountReport(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "nonpublicExecutionReportRetracted")
        {
          return new XrInRetract(xMessage.ToString());
        }
      }
      else
      {
        // For messages not addressed to SystemOwnCode, only these two payload names are
        // recognized.
        if (payload.XElement.Name.LocalName == "nonpublicExecutionReportException") // Исключение
        {
          return new XrOutException(xMessage.ToString());
        }
        else if (payload.XElement.Name.LocalName == "nonpublicExecutionReportAcknowledgement") // подтверждение получения 
        {
          return new XrOutAcknowledgement(xMessage.ToString());
        }
      }

      return null;
    }
  }
}
