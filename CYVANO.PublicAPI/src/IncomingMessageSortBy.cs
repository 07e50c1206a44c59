namespace CYVANO.PublicAPI
{
    /// <summary>
    /// Поле сортировки входящих сообщений.
    /// </summary>
    public enum IncomingMessageSortBy
    {
        /// <summary>По идентификатору.</summary>
        Id,

        /// <summary>По дате.</summary>
        Date,

        /// <summary>По типу сообщения.</summary>
        MessageType,

        /// <summary>По статусу.</summary>
        Status
    }
}
