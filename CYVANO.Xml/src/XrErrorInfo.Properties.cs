/*
 * Stores a reason code and message that cannot change after construction; the private constructor
 * means only this class's own static factories can create instances.
 */
namespace CYVANO.Xml
{

    public sealed partial class XrErrorInfo
    {
        #region Properties
        public XrError ReasonCode { get; }
        public string ErrorMessage { get; } 
        #endregion

        #region Constructor
        private XrErrorInfo(XrError reasonCode, string errorMessage)
        {
            ReasonCode = reasonCode;
            ErrorMessage = errorMessage;
        }
        #endregion
    }
}
