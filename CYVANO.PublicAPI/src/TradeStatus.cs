using System.Runtime.Serialization;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Статус сделки.
    /// </summary>
    public enum TradeStatus
    {
        /// <summary>Прекращена надлежащим исполнением (T).</summary>
        [EnumMember(Value = "T")]
        DULY_TERMINATED,

        /// <summary>Просроченная незакрытая сделка (C).</summary>
        [EnumMember(Value = "C")]
        OVERDUE,

        /// <summary>Действие сделки приостановлено (P).</summary>
        [EnumMember(Value = "P")]
        SUSPENDED,

        /// <summary>Досрочно прекращенная по прочим причинам (D).</summary>
        [EnumMember(Value = "D")]
        TERMINATED_ON_OTHER_CAUSES,

        /// <summary>Действует увеличенный срок действия сделки (E).</summary>
        [EnumMember(Value = "E")]
        PROLONGATED,

        /// <summary>Досрочное прекращение участником торгов участия в сделке (W).</summary>
        [EnumMember(Value = "W")]
        CONTRACT_WITHDRAWAL,

        /// <summary>Прекращена в связи с переводом обязательств по сделке (N).</summary>
        [EnumMember(Value = "N")]
        TERMINATED_ON_NOVATION,

        /// <summary>Не действует, так как досрочно прекращена по взаимному соглашению участников (TD).</summary>
        [EnumMember(Value = "TD")]
        EARLY_TERMINATED,

        /// <summary>Является недействительной в связи с отменой заявки (R).</summary>
        [EnumMember(Value = "R")]
        CANCELLED,

        /// <summary>Действующая сделка (O).</summary>
        [EnumMember(Value = "O")]
        OPEN
    }
}
