/*
 * Wraps an fpml relatedParty element and exposes its partyReference href, role and type as string
 * properties. Each private getter looks up its child once through the indexer and caches it. With
 * create set, it adds a missing child in schema order: partyReference first, role after
 * partyReference, type after role. Getters return null when the child is absent, while setters
 * always create it.
 */
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.BasicElements
{
    public class XrRelatedParty : XrElement
    {
        private XrElement _hrefElement;
        private XrElement _roleElement;
        private XrElement _typeElement;

        /// <summary>
        /// A null element is replaced by a new empty relatedParty in the fpml namespace.
        /// </summary>
        public XrRelatedParty(XrElement element) : base(element ?? new XElement(BuildName("relatedParty", XmlToolkit.fpml))) { }

        /// <summary>
        /// Setting Href first creates partyReference, so the role that follows has an anchor to be
        /// placed after.
        /// </summary>
        public XrRelatedParty(string href, string role) : base(new XElement(BuildName("relatedParty", XmlToolkit.fpml)))
        {
            Href = href;
            Role = role;
        }

        public string Href
        {
            get { return GetHrefElement()?.GetAttributeValue("href"); }
            set { GetHrefElement(true).SetAttributeValue("href", value); }
        }

        /// <summary>
        /// Unlike the party trade information version, no empty href attribute is written on
        /// creation.
        /// </summary>
        private XrElement GetHrefElement(bool create = false)
        {
            if (_hrefElement == null)
            {
                // The cached child is reused on later calls, so the lookup runs only until a child
                // is found or created.
                _hrefElement = this["fpml:partyReference"];
                if (_hrefElement == null & create)
                {
                    _hrefElement = fpml("partyReference");
                    AddChildFirst(_hrefElement);
                }
            }
            return _hrefElement;
        }

        public string Role
        {
            get { return GetRoleElement()?.AsString; }
            set { GetRoleElement(true).AsString = value; }
        }

        private XrElement GetRoleElement(bool create = false)
        {
            if (_roleElement == null)
            {
                _roleElement = this["fpml:role"];
                if (_roleElement == null & create)
                {
                    _roleElement = fpml("role");
                    // If partyReference has not been created yet, the anchor is missing and
                    // placement rests on the base class's handling of that case.
                    AddChildAfter(_roleElement, "fpml:partyReference");
                }
            }
            return _roleElement;
        }

        public string Type
        {
            get { return GetTypeElement()?.AsString; }
            set { GetTypeElement(true).AsString = value; }
        }

        private XrElement GetTypeElement(bool create = false)
        {
            if (_typeElement == null)
            {
                _typeElement = this["fpml:type"];
                if (_typeElement == null & create)
                {
                    _typeElement = fpml("type");
                    // Setting Type before Role leaves the role anchor missing, so type is then
                    // placed by the base class's fallback.
                    AddChildAfter(_typeElement, "fpml:role");
                }
            }
            return _typeElement;
        }

    }
}
