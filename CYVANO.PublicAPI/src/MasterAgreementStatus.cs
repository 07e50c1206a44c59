using System.Runtime.Serialization;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Статус генерального соглашения.
    /// </summary>
    public enum MasterAgreementStatus
    {
        /// <summary>Открытое.</summary>
        [EnumMember(Value = "OPEN")]
        OPEN,

        /// <summary>Вносились изменения.</summary>
        [EnumMember(Value = "AMENDED")]
        AMENDED,

        /// <summary>Скорректированное открытое.</summary>
        [EnumMember(Value = "OPEN_CORRECTED")]
        OPEN_CORRECTED,

        /// <summary>Скорректированное дополненное.</summary>
        [EnumMember(Value = "AMENDED_CORRECTED")]
        AMENDED_CORRECTED,

        /// <summary>Закрыто с окончательным закрытием соглашения.</summary>
        [EnumMember(Value = "TERMINATED_CLOSED")]
        TERMINATED_CLOSED,

        /// <summary>Закрыто с прекращением обязательств.</summary>
        [EnumMember(Value = "TERMINATED_WITHDRAWN")]
        TERMINATED_WITHDRAWN,
    }
}
