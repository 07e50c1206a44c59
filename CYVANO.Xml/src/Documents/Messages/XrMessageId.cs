/*
 * A message identifier element whose Id is the element's own text, with implicit conversions to
 * and from string.
 */
using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
  public class XrMessageId : XrElement
  {
    public XrMessageId(string id, XName name = null, string schemaAttributeValue = "")
      : base(name ?? XmlToolkit.fpml + "partyTradeIdentifier", id)
    {
      // A null or empty scheme is stored as "". When name is null, the element is named fpml
      // partyTradeIdentifier.
      Attribute = string.IsNullOrEmpty(schemaAttributeValue) ? "" : schemaAttributeValue;
      Id = id;
    }    

    public XrMessageId(XrElement xrElement) : base(xrElement)
    {
      // The scheme comes from the messageIdScheme attribute of the wrapped element.
      Attribute = xrElement.GetAttributeValue("messageIdScheme");
    }
    
    public string Id
    {
      get { return AsString; }
      set { AsString = value; }
    }
    public string Attribute { get; }

    [DebuggerStepThrough]
    public static implicit operator string(XrMessageId messageId) => messageId.Id;
    [DebuggerStepThrough]
    public static implicit operator XrMessageId(string messageId) => new XrMessageId(messageId);

    public override string ToString() => Id;
  }
}
