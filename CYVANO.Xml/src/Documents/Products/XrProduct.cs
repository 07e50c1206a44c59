/*
 * Wraps an FpML product element, using a new empty "product" element when given null, and exposes
 * its productType and productId children as string properties. Both children are cached in fields.
 * Getters read "" while a field is null, and setters first fill a null field through
 * XrElement.fpml, then write the value.
 */
using System.CodeDom;
using System.Xml.XPath;

namespace CYVANO.Xml.Documents.Products
{
	public class XrProduct : XrElement
	{
		private XrElement _productTypeElement;

		private XrElement _productIdElement;

		
		#region constructor

		public XrProduct(XrElement element)
			: this(element, true)
		{
		}

		/// <summary>
		/// Subclasses that pass false skip the productId call, so ProductId reads "" until its
		/// setter runs.
		/// </summary>
		protected XrProduct(XrElement element, bool initializeProductId)
			: base(element ?? new XrElement(XrElement.BuildName("product", XmlToolkit.fpml), ""))
		{
			// Only looked up, never created here; ProductType reads "" until its setter adds the
			// element.
			_productTypeElement = XElement?.Element(XmlToolkit.fpml + "productType");

			if (initializeProductId)
				_productIdElement = XrElement.fpml(this, "productId", "", false);
		}

		#endregion

		#region Property Accessors

		public string ProductType
		{
			get => _productTypeElement?.AsString ?? "";
			set
			{
				if (_productTypeElement == null)
					_productTypeElement = XrElement.fpml(this, "productType", "", false);


				_productTypeElement.AsString = value ?? "";
			}
		}

		public string ProductId
		{
			get => _productIdElement?.AsString ?? "";
			set
			{
				if (_productIdElement == null)
					_productIdElement = XrElement.fpml(this, "productId", "", false);

				_productIdElement.AsString = value;
			}
		}

		#endregion
	}
}
