namespace CYVANO.Xml
{
    using CYVANO.Xml.Documents;

    public sealed partial class XrErrorInfo
    {
        #region Methods
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_OK() => _E_OK_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INTERNAL_ERROR(string description) => new XrErrorInfo(XrError.E_INTERNAL_ERROR, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INTERNAL_ERROR() => _E_INTERNAL_ERROR_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_NOT_SIGNED(string description) => new XrErrorInfo(XrError.E_NOT_SIGNED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_NOT_SIGNED() => _E_NOT_SIGNED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CERTIFICATE_REVOKED(string description) => new XrErrorInfo(XrError.E_CERTIFICATE_REVOKED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CERTIFICATE_REVOKED() => _E_CERTIFICATE_REVOKED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CERTIFICATE_NOT_REGISTERED(string description) => new XrErrorInfo(XrError.E_CERTIFICATE_NOT_REGISTERED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CERTIFICATE_NOT_REGISTERED() => _E_CERTIFICATE_NOT_REGISTERED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_SENDER_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_SENDER_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_SENDER_DOESNT_EXIST() => _E_SENDER_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_SENDER_IS_NOT_VALID(string description) => new XrErrorInfo(XrError.E_SENDER_IS_NOT_VALID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_SENDER_IS_NOT_VALID() => _E_SENDER_IS_NOT_VALID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INCORRECT_RECEIVER(string description) => new XrErrorInfo(XrError.E_INCORRECT_RECEIVER, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INCORRECT_RECEIVER() => _E_INCORRECT_RECEIVER_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_PARTIES_ARE_NOT_VALID(string description) => new XrErrorInfo(XrError.E_PARTIES_ARE_NOT_VALID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_PARTIES_ARE_NOT_VALID() => _E_PARTIES_ARE_NOT_VALID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CLIENT_IS_NOT_RECOGNIZED(string description) => new XrErrorInfo(XrError.E_CLIENT_IS_NOT_RECOGNIZED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_CLIENT_IS_NOT_RECOGNIZED() => _E_CLIENT_IS_NOT_RECOGNIZED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_ORGANIZATION_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_ORGANIZATION_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_ORGANIZATION_DOESNT_EXIST() => _E_ORGANIZATION_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MALFORMED_XML(string description) => new XrErrorInfo(XrError.E_MALFORMED_XML, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MALFORMED_XML() => _E_MALFORMED_XML_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_XML_IS_NOT_VALID(string description) => new XrErrorInfo(XrError.E_XML_IS_NOT_VALID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_XML_IS_NOT_VALID() => _E_XML_IS_NOT_VALID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INCORRECT_MESSAGE_TYPE(string description) => new XrErrorInfo(XrError.E_INCORRECT_MESSAGE_TYPE, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INCORRECT_MESSAGE_TYPE() => _E_INCORRECT_MESSAGE_TYPE_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INITIAL_MESSAGE_IS_NOT_FOUND(string description) => new XrErrorInfo(XrError.E_INITIAL_MESSAGE_IS_NOT_FOUND, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_INITIAL_MESSAGE_IS_NOT_FOUND() => _E_INITIAL_MESSAGE_IS_NOT_FOUND_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_DUPLICATED_MESSAGE(string description) => new XrErrorInfo(XrError.E_DUPLICATED_MESSAGE, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_DUPLICATED_MESSAGE() => _E_DUPLICATED_MESSAGE_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MESSAGE_CANCELLED(string description) => new XrErrorInfo(XrError.E_MESSAGE_CANCELLED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MESSAGE_CANCELLED() => _E_MESSAGE_CANCELLED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_TIMED_OUT(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_TIMED_OUT, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_TIMED_OUT() => _E_MASTER_AGREEMENT_TIMED_OUT_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_COUNTERPARTY_MESSAGE_TIMED_OUT(string description) => new XrErrorInfo(XrError.E_COUNTERPARTY_MESSAGE_TIMED_OUT, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_COUNTERPARTY_MESSAGE_TIMED_OUT() => _E_COUNTERPARTY_MESSAGE_TIMED_OUT_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_REPOSITORY_AGREEMENT_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_REPOSITORY_AGREEMENT_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_REPOSITORY_AGREEMENT_DOESNT_EXIST() => _E_REPOSITORY_AGREEMENT_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_DOESNT_EXIST() => _E_LETTER_OF_ATTORNEY_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_PRINCIPAL_AGENT_ALREADY_EXISTS(string description) => new XrErrorInfo(XrError.E_PRINCIPAL_AGENT_ALREADY_EXISTS, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_PRINCIPAL_AGENT_ALREADY_EXISTS() => _E_PRINCIPAL_AGENT_ALREADY_EXISTS_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_IS_TERMINATED(string description) => new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_IS_TERMINATED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_IS_TERMINATED() => _E_LETTER_OF_ATTORNEY_IS_TERMINATED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_IS_EXPIRED(string description) => new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_IS_EXPIRED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_IS_EXPIRED() => _E_LETTER_OF_ATTORNEY_IS_EXPIRED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID(string description) => new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID() => _E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_DOESNT_EXIST() => _E_MASTER_AGREEMENT_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_ALREADY_EXISTS(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_ALREADY_EXISTS, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_ALREADY_EXISTS() => _E_MASTER_AGREEMENT_ALREADY_EXISTS_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_IS_TERMINATED(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_IS_TERMINATED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_IS_TERMINATED() => _E_MASTER_AGREEMENT_IS_TERMINATED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_OPEN_TRADE_EXISTS(string description) => new XrErrorInfo(XrError.E_OPEN_TRADE_EXISTS, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_OPEN_TRADE_EXISTS() => _E_OPEN_TRADE_EXISTS_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED() => _E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_BEEN_AMENDED(string description) => new XrErrorInfo(XrError.E_MASTER_AGREEMENT_BEEN_AMENDED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MASTER_AGREEMENT_BEEN_AMENDED() => _E_MASTER_AGREEMENT_BEEN_AMENDED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_TRADE_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_DOESNT_EXIST() => _E_TRADE_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_IS_NOT_OPEN(string description) => new XrErrorInfo(XrError.E_TRADE_IS_NOT_OPEN, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_IS_NOT_OPEN() => _E_TRADE_IS_NOT_OPEN_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_COLLATERAL_PORTFOLIO_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_COLLATERAL_PORTFOLIO_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_COLLATERAL_PORTFOLIO_DOESNT_EXIST() => _E_COLLATERAL_PORTFOLIO_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST() => _E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_FAIR_VALUE_REPORT_DOESNT_EXIST(string description) => new XrErrorInfo(XrError.E_FAIR_VALUE_REPORT_DOESNT_EXIST, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_FAIR_VALUE_REPORT_DOESNT_EXIST() => _E_FAIR_VALUE_REPORT_DOESNT_EXIST_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_REPOSYTORY_ID_IS_SET(string description) => new XrErrorInfo(XrError.E_TRADE_REPOSYTORY_ID_IS_SET, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_REPOSYTORY_ID_IS_SET() => _E_TRADE_REPOSYTORY_ID_IS_SET_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID(string description) => new XrErrorInfo(XrError.E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID() => _E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_BEEN_AMENDED(string description) => new XrErrorInfo(XrError.E_TRADE_BEEN_AMENDED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_BEEN_AMENDED() => _E_TRADE_BEEN_AMENDED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NOT_BEEN_AMENDED(string description) => new XrErrorInfo(XrError.E_TRADE_NOT_BEEN_AMENDED, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NOT_BEEN_AMENDED() => _E_TRADE_NOT_BEEN_AMENDED_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_EXECUTION_STATUS_ID(string description) => new XrErrorInfo(XrError.E_TRADE_EXECUTION_STATUS_ID, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_EXECUTION_STATUS_ID() => _E_TRADE_EXECUTION_STATUS_ID_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NO_EXECUTION_STATUS(string description) => new XrErrorInfo(XrError.E_TRADE_NO_EXECUTION_STATUS, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_TRADE_NO_EXECUTION_STATUS() => _E_TRADE_NO_EXECUTION_STATUS_Instance;
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_WRONG_LOCAL_TRADES(string description) => new XrErrorInfo(XrError.E_WRONG_LOCAL_TRADES, description);
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        public static XrErrorInfo E_WRONG_LOCAL_TRADES() => _E_WRONG_LOCAL_TRADES_Instance;
        #endregion

        #region Fields and Constants
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_OK_Instance = new XrErrorInfo(XrError.E_OK, "Operation completed successfully");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_INTERNAL_ERROR_Instance = new XrErrorInfo(XrError.E_INTERNAL_ERROR, "Internal error");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_NOT_SIGNED_Instance = new XrErrorInfo(XrError.E_NOT_SIGNED, "Message is not signed");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_CERTIFICATE_REVOKED_Instance = new XrErrorInfo(XrError.E_CERTIFICATE_REVOKED, "Certificate is expired or revoked");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_CERTIFICATE_NOT_REGISTERED_Instance = new XrErrorInfo(XrError.E_CERTIFICATE_NOT_REGISTERED, "Certificate is not registered");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_SENDER_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_SENDER_DOESNT_EXIST, "Sender doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_SENDER_IS_NOT_VALID_Instance = new XrErrorInfo(XrError.E_SENDER_IS_NOT_VALID, "Sender doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_INCORRECT_RECEIVER_Instance = new XrErrorInfo(XrError.E_INCORRECT_RECEIVER, "Receiver is not correct");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_PARTIES_ARE_NOT_VALID_Instance = new XrErrorInfo(XrError.E_PARTIES_ARE_NOT_VALID, "Parties are not valid");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_CLIENT_IS_NOT_RECOGNIZED_Instance = new XrErrorInfo(XrError.E_CLIENT_IS_NOT_RECOGNIZED, "Client is not recognized");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_ORGANIZATION_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_ORGANIZATION_DOESNT_EXIST, "Organization doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MALFORMED_XML_Instance = new XrErrorInfo(XrError.E_MALFORMED_XML, "XML is malformed");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_XML_IS_NOT_VALID_Instance = new XrErrorInfo(XrError.E_XML_IS_NOT_VALID, "XML is not valid");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_INCORRECT_MESSAGE_TYPE_Instance = new XrErrorInfo(XrError.E_INCORRECT_MESSAGE_TYPE, "Incorrect message type");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_INITIAL_MESSAGE_IS_NOT_FOUND_Instance = new XrErrorInfo(XrError.E_INITIAL_MESSAGE_IS_NOT_FOUND, "Initial message is not found");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_DUPLICATED_MESSAGE_Instance = new XrErrorInfo(XrError.E_DUPLICATED_MESSAGE, "Message is a duplicate");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MESSAGE_CANCELLED_Instance = new XrErrorInfo(XrError.E_MESSAGE_CANCELLED, "Message has been cancelled by user");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_TIMED_OUT_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_TIMED_OUT, "Master agreement is not found");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_COUNTERPARTY_MESSAGE_TIMED_OUT_Instance = new XrErrorInfo(XrError.E_COUNTERPARTY_MESSAGE_TIMED_OUT, "Counterparty message is not found");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_REPOSITORY_AGREEMENT_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_REPOSITORY_AGREEMENT_DOESNT_EXIST, "Repository agreement doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_LETTER_OF_ATTORNEY_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_DOESNT_EXIST, "Letter of attorney doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_PRINCIPAL_AGENT_ALREADY_EXISTS_Instance = new XrErrorInfo(XrError.E_PRINCIPAL_AGENT_ALREADY_EXISTS, "Principal agent already exists");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_LETTER_OF_ATTORNEY_IS_TERMINATED_Instance = new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_IS_TERMINATED, "Letter of attorney is terminated");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_LETTER_OF_ATTORNEY_IS_EXPIRED_Instance = new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_IS_EXPIRED, "Letter of attorney is expired");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID_Instance = new XrErrorInfo(XrError.E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID, "Letter of attorney's dates are not valid");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_DOESNT_EXIST, "Master agreement doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_ALREADY_EXISTS_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_ALREADY_EXISTS, "Master agreement already exists");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_IS_TERMINATED_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_IS_TERMINATED, "Master agreement is terminated");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_OPEN_TRADE_EXISTS_Instance = new XrErrorInfo(XrError.E_OPEN_TRADE_EXISTS, "An open trade exists");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED, "Master agreement has not been amended");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MASTER_AGREEMENT_BEEN_AMENDED_Instance = new XrErrorInfo(XrError.E_MASTER_AGREEMENT_BEEN_AMENDED, "Master agreement has been amended");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_TRADE_DOESNT_EXIST, "Trade doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_IS_NOT_OPEN_Instance = new XrErrorInfo(XrError.E_TRADE_IS_NOT_OPEN, "Trade is not open");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_COLLATERAL_PORTFOLIO_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_COLLATERAL_PORTFOLIO_DOESNT_EXIST, "Collateral portfolio doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST, "Margin amount report doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_FAIR_VALUE_REPORT_DOESNT_EXIST_Instance = new XrErrorInfo(XrError.E_FAIR_VALUE_REPORT_DOESNT_EXIST, "Fair value report doesn't exist");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_REPOSYTORY_ID_IS_SET_Instance = new XrErrorInfo(XrError.E_TRADE_REPOSYTORY_ID_IS_SET, "Repository trade id is set for registration");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID_Instance = new XrErrorInfo(XrError.E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID, "Non product trade parameters are not valid");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_BEEN_AMENDED_Instance = new XrErrorInfo(XrError.E_TRADE_BEEN_AMENDED, "Trade has been amended");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_NOT_BEEN_AMENDED_Instance = new XrErrorInfo(XrError.E_TRADE_NOT_BEEN_AMENDED, "Trade has not been amended");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_EXECUTION_STATUS_ID_Instance = new XrErrorInfo(XrError.E_TRADE_EXECUTION_STATUS_ID, "Execution status report id is set");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_TRADE_NO_EXECUTION_STATUS_Instance = new XrErrorInfo(XrError.E_TRADE_NO_EXECUTION_STATUS, "Execution status report id is set");
        [System.CodeDom.Compiler.GeneratedCode("XrErrorInfo.tt", "1.0")]
        private static readonly XrErrorInfo _E_WRONG_LOCAL_TRADES_Instance = new XrErrorInfo(XrError.E_WRONG_LOCAL_TRADES, "Local trade set is invalid");
        #endregion
    }
}
