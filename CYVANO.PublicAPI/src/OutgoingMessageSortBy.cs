namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки исходящих сообщений.
    /// </summary>
    public enum OutgoingMessageSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По дате отправки.</summary>
        Date,

        /// <summary>По типу сообщения.</summary>
        MessageType
    }
}
