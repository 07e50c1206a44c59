namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Статус отчета размере обеспечения по ОТС производной сделке.
    /// </summary>
    public enum MarginAmountsReportStatus
    {
        /// <summary>Зарегистрирован.</summary>
        REGISTERED,

        /// <summary>Скорректирован.</summary>
        CORRECTED
    }
}
