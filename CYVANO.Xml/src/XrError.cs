namespace CYVANO.Xml
{
    /// <summary>
    /// Коды ошибок сервиса репозитория торговых данных
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("XrError.tt", "1.0")]
    public enum XrError
    {
        E_OK                                  = 00,
        E_INTERNAL_ERROR                      = 01,

        E_NOT_SIGNED                          = 101,
        E_CERTIFICATE_REVOKED                 = 102,
        E_CERTIFICATE_NOT_REGISTERED          = 103,

        E_SENDER_DOESNT_EXIST                 = 201,
        E_SENDER_IS_NOT_VALID                 = 202,
        E_INCORRECT_RECEIVER                  = 203,
        E_PARTIES_ARE_NOT_VALID               = 204,
        E_CLIENT_IS_NOT_RECOGNIZED            = 205,
        E_ORGANIZATION_DOESNT_EXIST           = 206,

        E_MALFORMED_XML                       = 301,
        E_XML_IS_NOT_VALID                    = 302,
        E_INCORRECT_MESSAGE_TYPE              = 303,

        E_INITIAL_MESSAGE_IS_NOT_FOUND        = 401,
        E_DUPLICATED_MESSAGE                  = 402,
        E_MESSAGE_CANCELLED                   = 403,

        E_MASTER_AGREEMENT_TIMED_OUT          = 501,
        E_COUNTERPARTY_MESSAGE_TIMED_OUT      = 502,

        E_REPOSITORY_AGREEMENT_DOESNT_EXIST   = 601,

        E_LETTER_OF_ATTORNEY_DOESNT_EXIST     = 701,
        E_PRINCIPAL_AGENT_ALREADY_EXISTS      = 702,
        E_LETTER_OF_ATTORNEY_IS_TERMINATED    = 703,
        E_LETTER_OF_ATTORNEY_IS_EXPIRED       = 704,
        E_LETTER_OF_ATTORNEY_DATES_ARE_NOT_VALID = 705,

        E_MASTER_AGREEMENT_DOESNT_EXIST       = 801,
        E_MASTER_AGREEMENT_ALREADY_EXISTS     = 802,
        E_MASTER_AGREEMENT_IS_TERMINATED      = 803,
        E_OPEN_TRADE_EXISTS                   = 804,
        E_MASTER_AGREEMENT_HASNT_BEEN_AMENDED = 805,
        E_MASTER_AGREEMENT_BEEN_AMENDED       = 806,

        E_TRADE_DOESNT_EXIST                  = 901,
        E_TRADE_IS_NOT_OPEN                   = 902,
        E_COLLATERAL_PORTFOLIO_DOESNT_EXIST   = 903,
        E_MARGIN_AMOUNT_REPORT_DOESNT_EXIST   = 904,
        E_FAIR_VALUE_REPORT_DOESNT_EXIST      = 905,
        E_TRADE_REPOSYTORY_ID_IS_SET          = 906,
        E_TRADE_NON_PRODUCT_PARAMETERS_ARE_NOT_VALID = 907,
        E_TRADE_BEEN_AMENDED                  = 908,
        E_TRADE_NOT_BEEN_AMENDED              = 909,
        E_TRADE_EXECUTION_STATUS_ID           = 910,
        E_TRADE_NO_EXECUTION_STATUS           = 911,

        E_WRONG_LOCAL_TRADES                = 921
    }
}
