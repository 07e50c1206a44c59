namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки сделок.
    /// </summary>
    public enum TradeSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По типу ПФИ.</summary>
        Product,

        /// <summary>По уникальному идентификатору сделки.</summary>
        UTI,

        /// <summary>По дате заключения сделки.</summary>
        TradeDate,

        /// <summary>По статусу.</summary>
        Status
    }
}
