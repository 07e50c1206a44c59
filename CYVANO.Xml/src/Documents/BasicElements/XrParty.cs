/*
 * Wraps FpML party and trade-identifier elements so callers can read and edit them as properties
 * while the underlying XML stays in step. XrParty keeps its id as an attribute on its own element
 * and caches a wrapper list for its partyId children when it is built. Add, set, remove and clear
 * update that list and the XML together. The partyId with no scheme is cached on its own and backs
 * PartyId. XrPartyId exposes one partyId and its partyIdScheme attribute. XrPartyTradeIdentifier
 * pairs a partyReference href with a tradeId and creates either child on its first write.
 */
namespace CYVANO.Xml.Documents.BasicElements
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;
  using System.Xml.Linq;

  [DebuggerDisplay("{" + nameof(AsString) + "}")]
  public class XrParty
    : XrElement
  {
    public XrParty(XrElement element) : base(element)
    {
      Initialize();
    }

    /// <summary>
    /// Initialize runs before the setters so the partyId list exists, empty, when PartyId adds to
    /// it. An empty partyId is skipped so no blank schemeless partyId is created.
    /// </summary>
    public XrParty(string id, string partyId, string partyName, string localElementName = "", XNamespace ns = null) 
      : base(XrElement.BuildName(localElementName, ns), "")
    {
      Initialize();
      Id = id;
      if (!String.IsNullOrEmpty(partyId)) PartyId = partyId;
      PartyName = partyName;
    }


    private void Initialize()
    {
      _idElement = XElement;

      // The wrapper list is built once here. Later edits must go through AddPartyId, SetPartyId,
      // RemovePartyId or ClearPartyIds, or the list and the XML drift apart. A null selection
      // falls back to an empty list.
      _partyIdElements = SelectElements("fpml:partyId")?.Select(i => new XrPartyId (i))?.ToList() ?? new List<XrPartyId>();
    }

    XrElement _idElement;
    public string Id
    {
      get => _idElement.GetAttributeValue("id");
      set => _idElement.SetAttributeValue("id", value);
    }

    /// <summary>
    /// Caches the schemeless partyId. RemovePartyId and ClearPartyIds reset it to null, which
    /// forces a fresh search on the next access.
    /// </summary>
    XrPartyId _repositoryPartyIdElement;
    IList<XrPartyId> _partyIdElements;

    public string PartyId
    {
      get
      {
        // Picks the first partyId whose scheme is null or empty. It returns "" when there is none.
        if (_repositoryPartyIdElement == null) _repositoryPartyIdElement = _partyIdElements.FirstOrDefault(i => string.IsNullOrEmpty(i.Scheme));
        return _repositoryPartyIdElement?.AsString ?? "";
      }
      set
      {
        if (_repositoryPartyIdElement == null)
        {
          _repositoryPartyIdElement = _partyIdElements.FirstOrDefault(i => string.IsNullOrEmpty(i.Scheme));
          // With no schemeless partyId, AddPartyId is called with scheme "". XrPartyId drops the
          // attribute for an empty scheme, so the next get finds the new element.
          if (_repositoryPartyIdElement == null)
          { AddPartyId("", value);return; }
        }
        _repositoryPartyIdElement.AsString = value;
      }
    }
    public IEnumerable<XrPartyId> PartyIds
    {
      get
      {
        return _partyIdElements;
      }
    }

    XrElement _partyNameElement;
    public string PartyName
    {
      get => GetPartyNameElement()?.AsString;
      set => GetPartyNameElement(true).AsString = value;
    }
    /// <summary>
    /// Finds partyName lazily. It appends a new element only when create is true, so the getter
    /// returns null when the element is absent but the setter always has one.
    /// </summary>
    private XrElement GetPartyNameElement(bool create = false)
    {
      if (_partyNameElement == null)
      {
        _partyNameElement = this["fpml:partyName"];
        if (_partyNameElement == null & create)
        {
          _partyNameElement = fpml("partyName");
          AddChildLast(_partyNameElement);
        }
      }

      return _partyNameElement;
    }

    public void AddPartyId(string scheme, string value)
    {
      // Duplicates are detected on the raw partyIdScheme attribute value, and a repeat scheme
      // throws. The new element goes in as the party's first child but is appended to the end of
      // the list, so the list order and the document order differ.
      if (_partyIdElements.Any(i => i.GetAttributeValue("partyIdScheme") == scheme))
        throw new ArgumentException($"Attribute partyIdScheme={scheme} already exists");

      var newEl = new XrPartyId ( scheme, value);
      AddChildFirst(newEl);
      _partyIdElements.Add(newEl);
    }
    /// <summary>
    /// Works as an upsert: it overwrites the value for an existing scheme, or otherwise inserts the
    /// element the same way AddPartyId does.
    /// </summary>
    public void SetPartyId(string scheme, string value)
    {
      var oldEl = _partyIdElements.FirstOrDefault(i => i.GetAttributeValue("partyIdScheme") == scheme);
      if (oldEl != null)
      {
       oldEl.AsString = value;
      }
      else
      {
        var newEl = new XrPartyId(scheme, value);
        AddChildFirst(newEl);
        _partyIdElements.Add(newEl);
      }
    }
    public void RemovePartyId(string scheme)
    {
      var oldEl = _partyIdElements.FirstOrDefault(i => i.Scheme == scheme);
      if (oldEl != null)
      {
        oldEl.XElement.Remove();
        _partyIdElements.Remove(oldEl);

        // The removed element may have been the cached schemeless one, so the cache is cleared.
        _repositoryPartyIdElement = null;
      }
    }
    public void ClearPartyIds()
    {
      // Removes index 0 from both the XML and the list until the list is empty.
      while (_partyIdElements.Count > 0)
      {
        _partyIdElements[0].XElement.Remove();
        _partyIdElements.Remove(_partyIdElements[0]);
      }
      _repositoryPartyIdElement = null;
    }
  }

  [DebuggerDisplay("{" + nameof(Scheme) + "} {" + nameof(AsString) + "}")]
  public class XrPartyId
    : XrElement
  {
    public XrPartyId(XElement element)
      : base(element)
    {
      Initialize();
    }
    public XrPartyId(XElement element, XrDocument owner)
      : base(element, owner)
    {
      Initialize();
    }
    public XrPartyId(XName name, string value)
      : base(name, value)
    {
      Initialize();
    }
    public XrPartyId(string scheme, string value)
     : base(XrElement.BuildName("partyId", XmlToolkit.fpml), value)
    {
      Scheme = scheme;

    }
    protected XrPartyId(XrElement element)
      : base(element)
    {
      Initialize();
    }

    private void Initialize()
    {

    }

    public string Scheme
    {
      get => GetAttributeValue("partyIdScheme");
      set
      {
        // A null or empty scheme removes the attribute instead of writing an empty one.
        if (String.IsNullOrEmpty(value)) RemoveAttributeValue("partyIdScheme");
        else SetAttributeValue("partyIdScheme", value);
      }
    }
  }

  public class XrPartyTradeIdentifier
    : XrElement
  {
    /// <summary>
    /// With a null element, the wrapper starts from a new, empty fpml:partyTradeIdentifier.
    /// </summary>
    public XrPartyTradeIdentifier(XrElement element)
      : base(element ?? new XElement(XrElement.BuildName("partyTradeIdentifier", XmlToolkit.fpml)))
    {
    }
    public XrPartyTradeIdentifier(string href, string tradeId = "")
      : base(new XElement(XrElement.BuildName("partyTradeIdentifier", XmlToolkit.fpml)))
    {
      Href = href; TradeId = tradeId;
    }

    XrElement _hrefElement;
    public string Href
    {
      get => GetHrefElement()?.GetAttributeValue("href");
      set => GetHrefElement(true).SetAttributeValue("href", value);
    }
    private XrElement GetHrefElement(bool create = false)
    {
      if (_hrefElement == null)
      {
        _hrefElement = this["fpml:partyReference"];
        if (_hrefElement == null & create)
        {
          _hrefElement = fpml("partyReference");
          // partyReference goes in first and tradeId goes in after it, so the order stays
          // partyReference then tradeId. This holds whichever property is written first.
          AddChildFirst(_hrefElement);
        }
      }

      return _hrefElement;
    }

    XrElement _tradeIdElement;

    public string TradeId
    {
      get => GetTradeIdElement()?.AsString;
      set => GetTradeIdElement(true).AsString = value;
    }
    private XrElement GetTradeIdElement(bool create = false)
    {
      if (_tradeIdElement == null)
      {
        _tradeIdElement = this["fpml:tradeId"];
        if (_tradeIdElement == null & create)
        {
          _tradeIdElement = fpml("tradeId");
          AddChildAfter(_tradeIdElement, "fpml:partyReference");
        }
      }

      return _tradeIdElement;
    }
  }
}
