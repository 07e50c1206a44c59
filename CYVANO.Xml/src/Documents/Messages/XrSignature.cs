/*
 * Signature element whose fields are read once into cached values on construction. Setters update
 * only the cache and set a modified flag. XElement returns the wrapped element unchanged until a
 * setter runs, and after that every read builds a new signature element from the cached values.
 * The Party setter does not set the flag, so changing only Party leaves the output unchanged.
 */
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.Messages
{
  public class XrSignature : XrElement
  {
    private bool _modified;

    private string _time;
    private string _login;
    private string _name;
    private string _middleName;
    private string _surname;
    private string _certificate;
    private string _signatureValue;

    public XrSignature(XrElement element) : base(element)
    {
      Initialize();
    }

    /// <summary>
    /// The new element is an empty signature; XElement rebuilds it with its content as soon as any
    /// setter marks the object modified.
    /// </summary>
    public XrSignature() : base(new XElement(BuildName("signature", XmlToolkit.rtsrep)))
    {
      Initialize();
    }

    private void Initialize()
    {
      _time = this["rtsrep:time"]?.AsString;
      _certificate = this["rtsrep:certificate"]?.AsString;
      _signatureValue = this["rtsrep:signatureValue"]?.AsString;
      var party = this["rtsrep:signatory/rtsrep:party"];
      // Party stays null when the signature has no signatory party.
      Party = party != null ? new BasicElements.XrParty(party) : null;
      _login = this["rtsrep:signatory/rtsrep:person/rtsrep:login"]?.AsString;
      _name = this["rtsrep:signatory/rtsrep:person/rtsrep:name"]?.AsString;
      _middleName = this["rtsrep:signatory/rtsrep:person/rtsrep:middleName"]?.AsString;
      _surname = this["rtsrep:signatory/rtsrep:person/rtsrep:surname"]?.AsString;
    }

    public string Time
    {
      get => _time;
      set
      {
        SetModified();
        _time = value;
      }
    }

    public BasicElements.XrParty Party { get; set; }

    public string Login
    {
      get => _login;
      set
      {
        SetModified();
        _login = value;
      }
    }

    public string Name
    {
      get => _name;
      set
      {
        SetModified();
        _name = value;
      }
    }

    public string MiddleName
    {
      get => _middleName;
      set
      {
        SetModified();
        _middleName = value;
      }
    }

    public string Surname
    {
      get => _surname;
      set
      {
        SetModified();
        _surname = value;
      }
    }

    public string Certificate
    {
      get => _certificate;
      set
      {
        SetModified();
        _certificate = value;
      }
    }

    public string SignatureValue
    {
      get => _signatureValue;
      set
      {
        SetModified();
        _signatureValue = value;
      }
    }

    public override XElement XElement
    {
      get
      {
        // Children are written in this order: time, signatory, certificate, signatureValue. Time,
        // certificate and signatureValue are written even when their values are null. The
        // signatory appears only when Party has an element, and person only when at least one
        // person field is non-empty.
        if(_modified)
          xElement = rtsrep("signature", rtsrep("time", Time),
            Party?.XElement != null
              ? rtsrep("signatory", Party.XElement,
                IsPersonFilled()
                  ? rtsrep("person", rtsrep("login", Login), rtsrep("name", Name), rtsrep("middleName", MiddleName),
                    rtsrep("surname", Surname))
                  : null)
              : null, rtsrep("certificate", Certificate), rtsrep("signatureValue", SignatureValue));
        return xElement;
      }
    }

    public void AppendIntoDocument(XDocument document)
    {
      // Appends the current XElement, rebuilt if the signature was modified, as the last child of
      // signedDocument.
      document.SelectElement("/rtsrep:signedDocument").Add(XElement);
    }

    private bool IsPersonFilled()
    {
      // A single non-empty person field is enough to write the whole person block, with the other
      // fields written empty.
      return !string.IsNullOrEmpty(Login) || !string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(MiddleName) ||
             !string.IsNullOrEmpty(Surname);
    }

    private void SetModified(bool value = true)
    {
      // Every setter passes true and nothing clears the flag, so once modified, each XElement read
      // rebuilds the element.
      _modified = value;
    }
  }
}
