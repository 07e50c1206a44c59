namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки генеральных соглашений.
    /// </summary>
    public enum MasterAgreementSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По дате регистрации.</summary>
        RegisteredDate,

        /// <summary>По статусу.</summary>
        Status
    }
}
