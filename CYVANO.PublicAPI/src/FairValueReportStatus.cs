namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Статус отчета о текущей стоимости обязательств по ПФИ.
    /// </summary>
    public enum FairValueReportStatus
    {
        /// <summary>Зарегистрирован.</summary>
        REGISTERED,

        /// <summary>Скорректирован.</summary>
        CORRECTED
    }
}
