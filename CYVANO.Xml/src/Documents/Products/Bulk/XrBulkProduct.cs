using System.Collections.Generic;

namespace CYVANO.Xml.Documents.Products.Bulk
{
    public class XrBulkProduct : XrProduct
    {
        /// <summary>
        /// The false flag is handed to the base constructor, and the item list is then filled here.
        /// </summary>
        public XrBulkProduct(XrElement element) : base(element, false)
        {
            Initialize(element);
        }

        private void Initialize(XrElement element)
        {
            BulkProductItems = new List<XrBulkProductItem>();

            // Only this element's own productItem children are taken; an element with no items
            // gives an empty list.
            foreach (var productItem in element.SelectElements("rtsrep:productItem"))
                BulkProductItems.Add(new XrBulkProductItem(productItem));
        }

        public List<XrBulkProductItem> BulkProductItems { get; set; }
    }
}
