/*
 * Adds factory overloads that join validation errors into one newline-separated description. They
 * then pass it to the string overload for the same code, which creates a new instance instead of
 * returning the shared default.
 */
using System.Collections.Generic;
using System.Linq;

namespace CYVANO.Xml
{
    using CYVANO.Xml.Documents;

    public sealed partial class XrErrorInfo
    {
        #region Methods

        public static XrErrorInfo E_XML_IS_NOT_VALID(XrDocument xml)
        {
            return E_XML_IS_NOT_VALID(string.Join("\n", xml.ValidationErrors));
        }
        public static XrErrorInfo E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID(IEnumerable<CYVANO.Xml.Validation.XrValidationError> errors)
        {
            // string.Join turns each error into text through its ToString.
            return E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID(string.Join("\n", errors));
        }

        #endregion


    }
}
