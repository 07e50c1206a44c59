using System;
using CYVANO.Gateway.Data.MessagesDb;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// A row of the received list: a message from the repository.
    /// </summary>
    public class ReceivedMessage : CheckableMessage
    {
        public DateTime DateTime { get; set; }

        public string RepositoryId { get; set; }

        public long? SentMessageId { get; set; }

        public ReceivedMessageType Type { get; set; }

        public MessageContentType ContentType { get; set; }

        public string Details { get; set; }
    }
}
