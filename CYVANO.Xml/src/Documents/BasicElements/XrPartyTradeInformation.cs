/*
 * Wraps an FpML partyTradeInformation element and exposes its children as properties that read
 * from and write into the underlying XML. Each property has a cached field. The getter looks the
 * child up by XPath the first time it is read and keeps the wrapper. The setter creates a missing
 * child and inserts it next to a fixed sibling. Plain string values go through private
 * Get...Element(create) helpers. Related party, timestamps and reporting regime are replaced
 * whole: the old element is removed and the new one inserted. Reading a property never changes the
 * XML; only setters add or remove elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CYVANO.Xml.Documents.BasicElements
{
    public class XrPartyTradeInformation : XrElement
    {
        /// <summary>
        /// Cached child wrappers. Once a field is non-null it is never looked up again, so if other
        /// code removes that child from the XML the stale wrapper stays cached here. A field that
        /// is still null is re-queried on every access.
        /// </summary>
        private XrElement _hrefElement;
        private XrElement _settlementTypeElement;
        private XrElement _settlementMethodElement;
        private XrElement _executionDateTimeElement;
        private XrReportingRegime _reportingRegimeElement;
        private XrRelatedParty _relatedPartyElement;
        private XrTimestamps _timestampsElement;
        private XrElement _collateralizationTypeElement;
        private XrElement _collateralPortfolioElement;
        /// <summary>
        /// Local names of the children in the order handed to the base class through ElementsOrder.
        /// Settlement type and settlement method share the one category entry.
        /// </summary>
        private readonly List<string> _elementsOrder = new List<string>()
        {
            "partyReference",
            "relatedParty",
            "category",
            "executionDateTime",
            "timestamps",
            "collateralizationType",
            "collateralPortfolio",
            "reportingRegime"
        };

        /// <summary>
        /// A null element falls back to a new, empty partyTradeInformation element in the fpml
        /// namespace, so the wrapper always has an XML node.
        /// </summary>
        public XrPartyTradeInformation(XrElement element) : base(element ?? new XElement(BuildName("partyTradeInformation", XmlToolkit.fpml))) { }
        public XrPartyTradeInformation() : base(new XElement(BuildName("partyTradeInformation", XmlToolkit.fpml))) { }

        public string Href
        {
            // Returns null when there is no partyReference; only the setter creates one.
            get { return GetHrefElement()?.GetAttributeValue("href"); }
            set { GetHrefElement(true).SetAttributeValue("href", value); }
        }

        /// <summary>
        /// With create false, returns the existing partyReference or null. With create true, a
        /// missing one is built with an empty href attribute and added as the first child, matching
        /// its first place in ElementsOrder.
        /// </summary>
        private XrElement GetHrefElement(bool create = false)
        {
            if (_hrefElement == null)
            {
                _hrefElement = this["fpml:partyReference"];
                if (_hrefElement == null & create)
                {
                    _hrefElement = fpml("partyReference");
                    _hrefElement.SetAttributeValue("href", "");
                    AddChildFirst(_hrefElement);
                }
            }
            return _hrefElement;
        }

        public string SettlementType
        {
            get { return GetSettlementTypeElement()?.AsString; }
            set { GetSettlementTypeElement(true).AsString = value; }
        }

        private XrElement GetSettlementTypeElement(bool create = false)
        {
            if (_settlementTypeElement == null)
            {
                // Settlement type and settlement method are both category elements. The XPath
                // predicate tells them apart by the value of their categoryScheme attribute. The
                // same value is written when the element is created, so a later lookup finds it
                // again.
                _settlementTypeElement = this["fpml:category[@categoryScheme='http://www.fpml.ru/repository/trade-settlement-type']"];
                if (_settlementTypeElement == null & create)
                {
                    _settlementTypeElement = fpml("category");
                    _settlementTypeElement.SetAttributeValue("categoryScheme", "http://www.fpml.ru/repository/trade-settlement-type");
                    AddChildAfter(_settlementTypeElement, "fpml:partyReference");
                }
            }
            return _settlementTypeElement;
        }

        public string SettlementMethod
        {
            get { return GetSettlementMethodElement()?.AsString; }
            set { GetSettlementMethodElement(true).AsString = value; }
        }

        private XrElement GetSettlementMethodElement(bool create = false)
        {
            if (_settlementMethodElement == null)
            {
                _settlementMethodElement = this["fpml:category[@categoryScheme='http://www.fpml.ru/repository/trade-settlement-method']"];
                if (_settlementMethodElement == null & create)
                {
                    _settlementMethodElement = fpml("category");
                    _settlementMethodElement.SetAttributeValue("categoryScheme", "http://www.fpml.ru/repository/trade-settlement-method");
                    // Anchored after partyReference, the same anchor the settlement type category
                    // uses.
                    AddChildAfter(_settlementMethodElement, "fpml:partyReference");
                }
            }
            return _settlementMethodElement;
        }

        public string ExecutionDateTime
        {
            get { return GetExecutionDateTimeElement()?.AsString; }
            set { GetExecutionDateTimeElement(true).AsString = value; }
        }

        private XrElement GetExecutionDateTimeElement(bool create = false)
        {
            if (_executionDateTimeElement == null)
            {
                _executionDateTimeElement = this["fpml:executionDateTime"];
                if (_executionDateTimeElement == null & create)
                {
                    _executionDateTimeElement = fpml("executionDateTime");
                    // Anchored after a category element, which precedes executionDateTime in
                    // ElementsOrder.
                    AddChildAfter(_executionDateTimeElement, "fpml:category");
                }
            }
            return _executionDateTimeElement;
        }

        public XrReportingRegime ReportingRegime
        {
            get
            {
                if (_reportingRegimeElement == null)
                {
                    var el = this["fpml:reportingRegime"];
                    if (el != null)
                        _reportingRegimeElement = new XrReportingRegime(el);
                }
                return _reportingRegimeElement;
            }
            set
            {
                // Reading through the getter first loads any existing reportingRegime from the
                // XML, so the old element is removed even if it was never read before. The new
                // value's element then goes after timestamps.
                ReportingRegime?.XElement.Remove();
                _reportingRegimeElement = value;
                AddChildAfter(_reportingRegimeElement?.XElement, "fpml:timestamps");
            }
        }

        public XrRelatedParty RelatedParty
        {
            get
            {
                if (_relatedPartyElement == null)
                {
                    var el = this["fpml:relatedParty"];
                    if (el != null)
                        _relatedPartyElement = new XrRelatedParty(el);
                }
                return _relatedPartyElement;
            }
            set
            {
                // Same replace pattern: the getter loads any existing relatedParty, so it is
                // removed before the new one is placed after partyReference.
                RelatedParty?.XElement.Remove();
                _relatedPartyElement = value;
                AddChildAfter(_relatedPartyElement?.XElement, "fpml:partyReference");
            }
        }

        public XrTimestamps Timestamps
        {
            get
            {
                if (_timestampsElement == null)
                {
                    var el = this["fpml:timestamps"];
                    if (el != null)
                        _timestampsElement = new XrTimestamps(el);
                }
                return _timestampsElement;
            }
            set
            {
                Timestamps?.XElement.Remove();
                _timestampsElement = value;
                // Any existing timestamps element is loaded and removed first; the new one follows
                // executionDateTime.
                AddChildAfter(_timestampsElement?.XElement, "fpml:executionDateTime");
            }
        }

        public string CollateralizationType
        {
            get { return GetCollateralizationTypeElement()?.AsString; }
            set { GetCollateralizationTypeElement(true).AsString = value; }
        }

        private XrElement GetCollateralizationTypeElement(bool create = false)
        {
            if (_collateralizationTypeElement == null)
            {
                _collateralizationTypeElement = this["fpml:collateralizationType"];
                if (_collateralizationTypeElement == null & create)
                {
                    _collateralizationTypeElement = fpml("collateralizationType");
                    // Placed after timestamps, ahead of collateralPortfolio, which is anchored
                    // after this element.
                    AddChildAfter(_collateralizationTypeElement, "fpml:timestamps");
                }
            }
            return _collateralizationTypeElement;
        }

        public string CollateralPortfolio
        {
            get { return GetCollateralPortfolioElement()?.AsString; }
            set { GetCollateralPortfolioElement(true).AsString = value; }
        }

        private XrElement GetCollateralPortfolioElement(bool create = false)
        {
            if (_collateralPortfolioElement == null)
            {
                _collateralPortfolioElement = this["fpml:collateralPortfolio"];
                if (_collateralPortfolioElement == null & create)
                {
                    _collateralPortfolioElement = fpml("collateralPortfolio");
                    AddChildAfter(_collateralPortfolioElement, "fpml:collateralizationType");
                }
            }
            return _collateralPortfolioElement;
        }

        /// <summary>
        /// Supplies the fixed child order defined above to the base class.
        /// </summary>
        protected override List<string> ElementsOrder => _elementsOrder;

    }
}
