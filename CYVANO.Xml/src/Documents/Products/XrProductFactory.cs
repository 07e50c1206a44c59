/*
 * Picks the product wrapper from the element's local name: bulkProduct gets XrBulkProduct, and
 * every other name gets a plain XrProduct.
 */
using CYVANO.Xml.Documents.Products.Bulk;

namespace CYVANO.Xml.Documents.Products
{
    internal static class XrProductFactory
    {
        public static XrProduct CreateProduct(XrElement productRawElement)
        {
            if (productRawElement.LocalName == "bulkProduct")
                return new XrBulkProduct(productRawElement);

            return new XrProduct(productRawElement);
        }
    }
}
