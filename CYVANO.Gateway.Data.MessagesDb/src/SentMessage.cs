/*
 * Maps one row of the SentMessages table. The current status is kept as its upper-case name along
 * with the time it was set, and the row has an optional link to a ReceivedMessage row. That link
 * and ReceivedMessage.SentMessageId are two separate nullable columns, and nothing in either
 * mapping keeps them pointing at each other.
 */
using System;
using LinqToDB;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.MessagesDb
{
    /// <summary>
    /// Each status is stored as its own name. For example, READY_TO_PROCESS is written as
    /// "READY_TO_PROCESS" into the VarChar column.
    /// </summary>
    public enum SentMessageStatus
    {
        [MapValue("QUEUED")]
        QUEUED,
        [MapValue("PREPROCESSING")]
        PREPROCESSING,
        [MapValue("READY_TO_PROCESS")]
        READY_TO_PROCESS,
        [MapValue("DELAYED")]
        DELAYED,
        [MapValue("PROCESSING")]
        PROCESSING,
        [MapValue("REGISTERED")]
        REGISTERED,
        [MapValue("WAITING")]
        WAITING,
        [MapValue("CANCELLED")]
        CANCELLED,
        [MapValue("REJECTED")]
        REJECTED,
        [MapValue("ERROR")]
        ERROR,
        [MapValue("PROCESSING_FAILURE")]
        PROCESSING_FAILURE,
        [MapValue("UNDEFINED")]
        UNDEFINED
    }

    [Table("SentMessages")]
    public class SentMessage : IObjectInt64Id
    {
        public const string IX_SentMessage_RepositoryId = "IX_SentMessage_RepositoryId";
        public const string FK_Sent_To_Received_Message = "FK_Sent_To_Received_Message";

        #region Columns Mapping

        [Column("Id", IsPrimaryKey = true, IsIdentity = true, CanBeNull = false)]
        public long Id { get; set; }

        [Column("DateTime", CanBeNull = false)]
        public DateTime DateTime { get; set; }

        [Column("RepositoryId", CanBeNull = false)]
        public string RepositoryId { get; set; }

        [Column("UserId", CanBeNull = false)]
        public string UserId { get; set; }

        /// <summary>
        /// Null until a received message is linked. The ReceivedMessage association then stays
        /// empty.
        /// </summary>
        [Column("ReceivedMessageId", CanBeNull = true, DataType = DataType.Int64)]
        public long? ReceivedMessageId { get; set; }

        /// <summary>
        /// Nullable here, unlike DraftMessage.Type, which is required.
        /// </summary>
        [Column("Type", CanBeNull = true)]
        public string Type { get; set; }

        [Association(ThisKey = "ReceivedMessageId", OtherKey = "Id", CanBeNull = true)]
        public ReceivedMessage ReceivedMessage { get; set; }

        /// <summary>
        /// VarChar is non-Unicode, which is enough because every MapValue string is plain ASCII.
        /// </summary>
        [Column("CurrentStatus", CanBeNull = false, DataType = DataType.VarChar)]
        public SentMessageStatus CurrentStatus { get; set; }

        /// <summary>
        /// Required and set separately from DateTime, so it can record when the status last
        /// changed.
        /// </summary>
        [Column("CurrentStatusDateTime", CanBeNull = false)]
        public DateTime CurrentStatusDateTime { get; set; }

        /// <summary>
        /// The migration _201610210101_AlterSentMessages adds this column as a nullable string, so
        /// rows created before it hold null.
        /// </summary>
        [Column("UTI", CanBeNull = true)]
        public string UTI { get; set; }

        #endregion
    }
}
