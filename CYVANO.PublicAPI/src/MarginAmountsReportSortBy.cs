namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки отчетов по сумме обеспечения.
    /// </summary>
    public enum MarginAmountsReportSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По дате регистрации.</summary>
        RegisteredDate,

        /// <summary>По статусу.</summary>
        Status
    }
}
