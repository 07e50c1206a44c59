/*
 * Combines many single-trade FpML documents into bulk documents holding up to 1000 trades each.
 * The first document of each batch is copied as a shell: its sender trade identifier and product
 * are removed, and an rtsrep:bulkProduct element is put after the trade header. Each document then
 * contributes a productItem, its sender's related party if the shell lacks it, and its client
 * party if no party with that id is present. When a batch closes, PatchXmlBulk suffixes ids inside
 * the productItems so copies from different trades stop sharing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace CYVANO.Converter.XmlTemplates.Transform
{
    internal static class MergeToBulkProduct
    {
        private static XNamespace fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        private static XNamespace fpmlext = "http://www.fpml.org/FpML-5/ext";
        /// <summary>
        /// Namespace of the bulkProduct, productItem, partyTradeId and uti elements built here;
        /// XPath queries reach it through the rtsrep prefix registered on the namespace manager.
        /// </summary>
        private static XNamespace rtsrep = "http://www.fpml.ru/repository";
        private static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";

        public static List<XDocument> MergeBulkProduct(List<XDocument> docs, string senderCode)
        {
            List<XDocument> result = new List<XDocument>();
            XDocument docRes = null;
            XElement prodItem = null;
            XElement partyItem = null;
            XElement relatedParty = null;
            XElement bulkProd = null;

            XmlNamespaceManager namespaceManager = null;

            int counter = 0;

            // A single document comes back as the same list, with no bulk wrapper and no id
            // renaming; an empty list yields an empty result.
            if (docs.Count == 1)
            {
                return docs;
            }

            for (int c = 0; c < docs.Count; c++)
            {
                if (counter == 0)
                {
                    // The shell is a copy, so removing its product leaves the product in docs[c]
                    // in place, and GetProductItem takes it from there for the first productItem.
                    docRes = new XDocument(docs[c]);
                    XmlNameTable xmlNameTable = docRes.CreateReader().NameTable;
                    namespaceManager = new XmlNamespaceManager(xmlNameTable);
                    namespaceManager.AddNamespace("fpml", XNamespace.Get("http://www.fpml.org/FpML-5/recordkeeping").NamespaceName);
                    namespaceManager.AddNamespace("rtsrep", XNamespace.Get("http://www.fpml.ru/repository").NamespaceName);
                    // The sender's own identifier is dropped from the shell because each
                    // productItem carries it as partyTradeId instead.
                    var selfBrokerParty = docRes.Document.XPathSelectElement(string.Format("//fpml:partyTradeIdentifier[./fpml:partyReference/@href='{0}']", senderCode), namespaceManager);
                    if (selfBrokerParty != null) {
                        selfBrokerParty.Remove();
                    }

                    // partyItem is the anchor after which other documents' related parties are
                    // inserted; if the shell has none, they go after the sender's references.
                    partyItem = docRes.Document.XPathSelectElement(string.Format("//fpml:partyTradeInformation[./fpml:partyReference/@href='{0}']/fpml:relatedParty", senderCode), namespaceManager);
                    bulkProd = new XElement(rtsrep + "bulkProduct");
                    var product = docRes.Document.XPathSelectElement(string.Format("//fpml:tradeHeader/following-sibling::*[1]"), namespaceManager);
                    product.Remove();

                    prodItem = GetProductItem(docs[c], partyItem, namespaceManager, senderCode);
                    bulkProd.Add(prodItem);

                    var headerItem = docRes.Document.XPathSelectElement("//fpml:tradeHeader", namespaceManager);
                    headerItem.AddAfterSelf(bulkProd);

                    // The first document is fully handled by now, so the index moves on and this
                    // same pass continues with the next document; if none is left, the batch is
                    // closed after the loop.
                    c++;
                    counter++;
                    if (c >= docs.Count)
                    {
                        break;
                    }
                }
                relatedParty = docs[c].Document.XPathSelectElement(string.Format("//fpml:partyTradeInformation[./fpml:partyReference/@href='{0}']/fpml:relatedParty", senderCode), namespaceManager);
                if (relatedParty != null)
                {
                    var bpartyRef = relatedParty.XPathSelectElement(".//fpml:partyReference", namespaceManager).Attribute("href").Value;

                    // The search runs over the whole shell document; a related party already
                    // present anywhere is not added twice.
                    var bitem = docRes.XPathSelectElement(string.Format("//fpml:relatedParty[./fpml:partyReference/@href='{0}']", bpartyRef), namespaceManager);
                    // Each new related party goes directly after the same anchor, so later ones
                    // end up before earlier ones: with anchor A, adding B and then C gives A, C,
                    // B.
                    if (bitem == null)
                    {
                        (partyItem ?? docRes.XPathSelectElement(string.Format("//fpml:partyTradeInformation[./fpml:partyReference/@href='{0}']/*[self::fpml:partyReference or self::fpml:accountReference][last()]", senderCode), namespaceManager)).AddAfterSelf(relatedParty);
                    }
                }


                prodItem = GetProductItem(docs[c], relatedParty, namespaceManager, senderCode);
                bulkProd.Add(prodItem);

                var clientParty = GetClientParty(docs[c], namespaceManager, senderCode);
                // A client party shared by several trades is added only once per bulk document.
                if (docRes.XPathSelectElement(string.Format("//fpml:party[@id='{0}']", clientParty.Attribute("id").Value), namespaceManager) == null)
                {
                    docRes.Document.Root.Add(clientParty);
                }
                counter++;

                // The shell document plus 999 more make up a full batch; after the reset, the next
                // document starts a new shell.
                if (counter == 1000)
                {
                    counter = 0;
                    PatchXmlBulk(docRes, namespaceManager, senderCode);
                    result.Add(docRes);
                }


            }
            // A partial last batch is closed here, e.g. 2500 documents give batches of 1000, 1000
            // and 500.
            if (counter != 0)
            {
                PatchXmlBulk(docRes, namespaceManager, senderCode);
                result.Add(docRes);
            }
            return result;
        }


        /// <summary>
        /// Wraps the product following a document's trade header in a productItem, preceded by the
        /// sender's unschemed trade id when non-empty and the SPB01 party's UTI when present. With
        /// a related party, every href equal to the sender code inside the product is pointed to
        /// that party instead, e.g. sender P1 and related party P2 turn href="P1" into href="P2".
        /// These changes are made on the product inside doc.
        /// </summary>
        private static XElement GetProductItem(XDocument doc, XElement relatedParty, XmlNamespaceManager namespaceManager, string senderCode)
        {
            var prodItem = new XElement(rtsrep + "productItem");
            string relatedPartyRef = "";

            if (relatedParty != null)
            {
                relatedPartyRef = relatedParty.XPathSelectElement("./fpml:partyReference", namespaceManager).Attribute("href").Value;
            }
            var id = doc.Document.XPathSelectElement(string.Format("//fpml:partyTradeIdentifier[./fpml:partyReference/@href='{0}']/fpml:tradeId[not(@tradeIdScheme)]", senderCode), namespaceManager);
            if (id != null && !string.IsNullOrEmpty(id.Value))
            {
                prodItem.Add(new XElement(rtsrep + "partyTradeId", id.Value));
            }
            var uti = doc.Document.XPathSelectElement("//fpml:partyTradeIdentifier[./fpml:partyReference/@href='SPB01']/fpml:tradeId[@tradeIdScheme='UTI']", namespaceManager);
            if (uti != null)
            {
                prodItem.Add(new XElement(rtsrep + "uti", uti.Value));
            }

            var product = doc.Document.XPathSelectElement("//fpml:tradeHeader/following-sibling::*[1]", namespaceManager);

            if (relatedPartyRef != "")
            {
                var children = product.XPathSelectElements(string.Format(".//*[@href='{0}']", senderCode), namespaceManager);

                foreach (var item in children)
                {
                    item.Attribute("href").SetValue(relatedPartyRef);
                }
            }


            prodItem.Add(product);

            return prodItem;

        }
        /// <summary>
        /// Takes the partyReference of the partyTradeInformation belonging to neither SPB01 nor the
        /// sender, then returns the first party whose id differs from SPB01, the sender and that
        /// reference; the caller reads its id attribute.
        /// </summary>
        private static XElement GetClientParty(XDocument doc, XmlNamespaceManager namespaceManager, string senderCode)
        {
            string selfBrokerPartyRef = doc.Document.XPathSelectElement(string.Format("//fpml:partyTradeInformation[./fpml:partyReference/@href!='SPB01' and ./fpml:partyReference/@href!='{0}']/fpml:partyReference", senderCode), namespaceManager)?.Attribute("href").Value;

            return doc.Document.XPathSelectElement(string.Format("//fpml:party[@id!='SPB01' and @id!='{0}' and @id!='{1}']", senderCode, selfBrokerPartyRef), namespaceManager);
        }

        /// <summary>
        /// Renames each id inside every productItem to the old id, an underscore and a running
        /// number, and repoints hrefs in the same productItem to it. The number runs across the
        /// whole document, one per id: ids a and b in the first item and a in the second become
        /// a_1, b_2 and a_3. References outside productItems keep the old names.
        /// </summary>
        private static void PatchXmlBulk(XDocument doc, XmlNamespaceManager namespaceManager, string senderCode)
        {

            var prodItems = doc.Document.XPathSelectElements("//rtsrep:productItem", namespaceManager);
            int counter = 1;
            foreach (var prod in prodItems)
            {
                var children = prod.XPathSelectElements(".//*[@id]", namespaceManager);

                foreach (var child in children)
                {

                    string currentRef = child.Attribute("id").Value;
                    string newRef = String.Format("{0}_{1}", currentRef, counter);
                    var childrenRef = prod.XPathSelectElements(string.Format(".//*[@href='{0}']", currentRef), namespaceManager);
                    foreach (var item in childrenRef)
                    {
                        item.Attribute("href").SetValue(newRef);
                    }
                    child.Attribute("id").SetValue(newRef);

                    counter++;
                }

            }

        }


    }
}
