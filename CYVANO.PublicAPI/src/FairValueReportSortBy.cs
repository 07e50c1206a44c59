namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки отчетов о текущей стоимости обязательств по ПФИ.
    /// </summary>
    public enum FairValueReportSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По идентификатору сделки.</summary>
        TradeId,

        /// <summary>По статусу.</summary>
        Status
    }
}
