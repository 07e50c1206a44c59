/*
 * Base class for messages carried in a signed document envelope. On construction it reads header
 * values, parties and the signature from the parsed XML. Header fields are kept as element objects
 * and get a new fpml element when the source lacks them. Output is built lazily: BuildXDoc wraps
 * the payload from a subclass's GetPayload, plus the signature, into signedDocument/document and
 * caches the result in XDoc until Rebuild clears it. ToXml and ToByteArray build, strip two scheme
 * attributes, then serialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.XmlSchema;

namespace CYVANO.Xml.Documents.Messages
{
  public class XrMessage : XrDocument
  {
    protected DateTime CreationTimestamp { get; set; }

    private XrElement _sentByElement;
    private XrElement _sendToElement;
    private XrElement _correlationIdElement;
    private XrElement _parentCorrelationIdElement;

    public XrMessage(string xml = "") : base(xml)
    {
      Initialize();
    }

    public XrMessage(DateTime creationDateTime) : base("")
    {
      // CreationTimestamp is assigned after Initialize because Initialize overwrites it with the
      // header value, or with the default when the header has none.
      Initialize();
      CreationTimestamp = creationDateTime;
    }

    public XrMessage(byte[] data) : base(data)
    {
      Initialize();
    }

    private void Initialize()
    {
      // Parties must exist before the party loading below adds to it.
      Parties = new XrList<XrParty>();

      var id = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:messageId"];
      // A missing messageId gives an XrMessageId with an empty id, so MessageId is never null
      // after construction.
      MessageId = id != null ? new XrMessageId(id) : new XrMessageId("");

      // The fallback elements let the SentBy, SendTo and correlation properties read and write
      // without null checks when the source lacks these fields.
      _sentByElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:sentBy"] ?? XrElement.fpml("sentBy");
      _sendToElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:header/fpml:sendTo"] ?? XrElement.fpml("sendTo");
      _correlationIdElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:correlationId"] ?? XrElement.fpml("correlationId");
      _parentCorrelationIdElement = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:parentCorrelationId"] ?? XrElement.fpml("parentCorrelationId");

      Action<IList<XrElement>> loadParties = pties =>
      {
        if (pties != null && pties.Count > 0)
        {
          foreach (var party in pties)
          {
            Parties.Add(new XrParty(party));
          }
        }
      };
      // First the fpml parties anywhere in the document, then the rtsrep parties, except those
      // directly under a signatory, which belong to the signature. Parties.Add is used rather than
      // AddParty, so ids are not deduplicated here.
      loadParties(SelectElements("//fpml:party"));
      loadParties(SelectElements("//rtsrep:party[name(parent::node())!='rtsrep:signatory']"));

      var signature = this["/rtsrep:signedDocument/rtsrep:signature"];
      if (signature != null)
      {
        Signature = new XrSignature(signature);
      }

      // With no creationTimestamp, the value is default(DateTime), which is DateTime.MinValue.
      CreationTimestamp = this["//fpml:header/fpml:creationTimestamp"]?.AsDateTime ?? default(DateTime);
    }

    public XDocument Doc
    {
      get
      {
        // Doc builds without registered information if nothing is cached yet.
        if (XDoc == null)
          BuildXDoc();
        return XDoc;
      }
    }

    public virtual XrMessageType MessageType => XrMessageType.Undefined;

    public string SentBy
    {
      get => _sentByElement.AsString;
      set => _sentByElement.AsString = value;
    }

    public string SendTo
    {
      get => _sendToElement.AsString;
      set => _sendToElement.AsString = value;
    }

    public XrMessageId MessageId { get; set; }

    public string CorrelationId
    {
      get => _correlationIdElement.AsString;
      set => _correlationIdElement.AsString = value;
    }

    public string ParentCorrelationId
    {
      get => _parentCorrelationIdElement.AsString;
      set => _parentCorrelationIdElement.AsString = value;
    }

    public XrList<XrParty> Parties { get; set; }

    /// <summary>
    /// Returns the party whose Id equals SentBy, or null if none matches.
    /// </summary>
    public XrParty Sender => Parties.FirstOrDefault(i => i.Id == SentBy);

    public XrSignature Signature { get; set; }

    protected void BuildXDoc(bool registeredInformation = false)
    {
      // If XDoc is already set, nothing is rebuilt. Property changes made after the first build
      // show up only after Rebuild.
      if (XDoc == null)
        XDoc = new XDocument(new XElement(XmlToolkit.rtsrep + "signedDocument", XmlToolkit.StandardNamespaceAliases(),
          new XElement(XmlToolkit.rtsrep + "document", GetPayload(registeredInformation)), Signature?.XElement));
    }

    protected virtual XElement GetPayload(bool registeredInformation)
    {
      // Subclasses must override this method; reaching the base version throws.
      throw new NotSupportedException("GetPayload method shouldn't be called from XrMessage instance directly, from inheritors only");
    }

    protected virtual XElement WriteHeader(XNamespace ns = null)
    {
      throw new NotSupportedException("WriteHeader method shouldn't be called from XrMessage instance directly, from inheritors only");
    }

    protected virtual XElement[] WriteParties() => Parties.Select(i => i.XElement).ToArray();

    protected XElement WriteIsCorrection(bool isCorrection = false)
    {
      return new XElement(XmlToolkit.fpml + "isCorrection", isCorrection);
    }

    protected XElement[] WriteCorrelations()
    {
      List<XElement> xElements = new List<XElement>();    
      // parentCorrelationId is written only when non-empty and comes before correlationId.
      // correlationId is always written, even when empty. Both carry an empty correlationIdScheme
      // attribute.
      if (!string.IsNullOrEmpty(ParentCorrelationId))
      {
        xElements.Add(new XElement(XmlToolkit.fpml + "parentCorrelationId",
          new XAttribute("correlationIdScheme", ""), ParentCorrelationId));
      }

      xElements.Add(new XElement(XmlToolkit.fpml + "correlationId",
        new XAttribute("correlationIdScheme", ""), CorrelationId));

      return xElements.ToArray();
    }

    public XAttribute WriteFpmlVersionAttribute()
    {
      return new XAttribute("fpmlVersion", XmlSchemaConfiguration.Current.FpmlVersion);
    }

    public void Rebuild()
    {
      XDoc = null;
    }

    public override void Validate()
    {
      // Building first ensures XDoc exists when base validation runs.
      BuildXDoc();
      base.Validate();
    }

    public XrParty GetParty(string id)
    {
      if (Parties == null || Parties.Count == 0) return null;
      return Parties.FirstOrDefault(i => i.Id == id);
    }

    public void AddParty(XrParty party)
    {
      // A party whose id is already present is ignored, so the first party with that id wins.
      if (GetParty(party.Id) != null) return;
      Parties.Add(party);
    }

    public virtual void Accept(IXrMessageProcessor visitor)
    {
      visitor.Handle(this);
    }

    public override string ToXml()
    {
      BuildXDoc();
      // CleanAttributes changes the cached XDoc in place, so the removed attributes stay gone in
      // later output from the same build.
      CleanAttributes();

      return base.ToXml();
    }

    /// <summary>
    /// Always rebuilds, because XDoc may hold an earlier build made without registered information;
    /// the merged build is dropped afterwards, so later output and validation build the plain one.
    /// </summary>
    public string ToMergedXml()
    {
      Rebuild();
      BuildXDoc(true);
      CleanAttributes();

      var xml = base.ToXml();
      Rebuild();
      return xml;
    }

    private void CleanAttributes()
    {
      // Only these exact name and value pairs are removed; the same attribute names with other
      // scheme values stay. The matches are collected into an array first so that removing them
      // does not disturb the query still walking the tree.
      var custodiansAttributes =
        XDoc.Descendants()
          .Where(i => i.HasAttributes)
          .Attributes()
          .Where(
            i =>
              (i.Name.LocalName == "partyIdScheme" &&
               i.Value == "http://www.fpml.org/coding-scheme/external/iso9362") ||
              (i.Name.LocalName == "partyRoleScheme" &&
               i.Value == "http://www.fpml.org/coding-scheme/party-role")
          )
          .ToArray();

      if (custodiansAttributes.Any())
      {
        foreach (var i in custodiansAttributes) //обработка атрибутов, которые должны быть удалены
        {
          i.Remove();
        }
      }
    }

    public override byte[] ToByteArray()
    {
      BuildXDoc();
      CleanAttributes();

      return base.ToByteArray();
    }

    public byte[] ToMergedByteArray()
    {
      // Same sequence as ToMergedXml, producing bytes instead of a string.
      Rebuild();
      BuildXDoc(true);
      CleanAttributes();

      var bytes = base.ToByteArray();
      Rebuild();
      return bytes;
    }
  }
}
