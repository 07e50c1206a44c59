using System.Runtime.Serialization;

namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Статус входящего сообщения.
    /// </summary>
    public enum IncomingMessageStatus
    {
        /// <summary>В очереди на обработку.</summary>
        [EnumMember(Value = "QUEUED")]
        QUEUED,

        /// <summary>Предварительная обработка сообщений о заключении новой ПС.</summary>
        [EnumMember(Value = "PREPROCESSING")]
        PREPROCESSING,

        /// <summary>В очереди на основную обработку.</summary>
        [EnumMember(Value = "READY_TO_PROCESS")]
        READY_TO_PROCESS,

        /// <summary>Ожидает подтверждения другой стороны сделки.</summary>
        [EnumMember(Value = "DELAYED")]
        DELAYED,

        /// <summary>В процессе обработки.</summary>
        [EnumMember(Value = "PROCESSING")]
        PROCESSING,

        /// <summary>Успешно обработано с регистрацией в репозитории.</summary>
        [EnumMember(Value = "REGISTERED")]
        REGISTERED,

        /// <summary>Обработка была успешной, но в связи с тем что сообщение является частью двухсторонней транзакции, 
        /// оно должно пройти обработку в ожидании подтверждения противоположной стороны.</summary>
        [EnumMember(Value = "WAITING")]
        WAITING,

        /// <summary>Отменено.</summary>
        [EnumMember(Value = "CANCELLED")]
        CANCELLED,

        /// <summary>Отвергнуто по качественным причинам.</summary>
        [EnumMember(Value = "REJECTED")]
        REJECTED,

        /// <summary>Произошла системная ошибка.</summary>
        [EnumMember(Value = "ERROR")]
        ERROR,

        /// <summary>Произошел сбой обработки.
        /// Обратитесь в поддержку сервиса.</summary>
        [EnumMember(Value = "PROCESSING_FAILURE")]
        PROCESSING_FAILURE
    }
}
