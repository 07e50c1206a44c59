using System;
using CYVANO.Gateway.Data.MessagesDb;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// A row of the sent list: a message the repository accepted, with its latest status.
    /// </summary>
    public class SentMessage : CheckableMessage
    {
        public DateTime DateTime { get; set; }

        public string RepositoryId { get; set; }

        public string UserId { get; set; }

        public long? ReceivedMessageId { get; set; }

        public string Type { get; set; }

        public SentMessageStatus CurrentStatus { get; set; }

        public DateTime CurrentStatusDateTime { get; set; }

        public string UTI { get; set; }
    }
}
