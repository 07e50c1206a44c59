/*
 * Maps one row of the ReceivedMessages table. The message kind is stored as a one-letter code, the
 * content type as text equal to the enum member's name, and the row carries an optional link to a
 * SentMessage row.
 */
using System;
using LinqToDB;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.MessagesDb
{
    public enum ReceivedMessageType
    {
        /// <summary>
        /// Each kind is written as a single letter. For example, Exception is stored as "E" and
        /// read back from "E", which fits the one-character Type column.
        /// </summary>
        [MapValue("A")]
        Acknowledgement,
        [MapValue("E")]
        Exception,
        [MapValue("N")]
        CounterpartyMessageNotification,
        [MapValue("U")]
        Undefined
    }

    public enum MessageContentType
    {
        /// <summary>
        /// Each stored string equals the member name, so the column text matches what ToString
        /// gives for the value.
        /// </summary>
        [MapValue("MasterAgreement")]
        MasterAgreement,
        [MapValue("Trade")]
        Trade,
        [MapValue("MarginAmountReport")]
        MarginAmountReport,
        [MapValue("FairValueReport")]
        FairValueReport,
        [MapValue("ExecutionStatusReport")]
        ExecutionStatusReport,
        [MapValue("LetterOfAttorney")]
        LetterOfAttorney,
        [MapValue("Undefined")]
        Undefined
    }

    [Table("ReceivedMessages")]
    public class ReceivedMessage : IObjectInt64Id
    {
        public const string IX_ReceivedMessage_RepositoryId = "IX_ReceivedMessage_RepositoryId";
        public const string FK_Received_To_Sent_Message = "FK_Received_To_Sent_Message";

        #region Columns Mapping

        [Column("Id", IsPrimaryKey = true, IsIdentity = true, CanBeNull = false)]
        public long Id { get; set; }

        [Column("DateTime", CanBeNull = false)]
        public DateTime DateTime { get; set; }

        [Column("RepositoryId", CanBeNull = false)]
        public string RepositoryId { get; set; }

        /// <summary>
        /// Null when no sent message is linked. The association below then produces no SentMessage.
        /// </summary>
        [Column("SentMessageId", CanBeNull = true, DataType = DataType.Int64)]
        public long? SentMessageId { get; set; }

        /// <summary>
        /// Joins SentMessageId to SentMessage.Id. LinqToDB fills this property only when a query
        /// asks for the association, for example through LoadWith or a navigation in the query.
        /// </summary>
        [Association(ThisKey = "SentMessageId", OtherKey = "Id", CanBeNull = true)]
        public SentMessage SentMessage { get; set; }

        // Contains a char enumeration of 1 character
        [Column("Type", CanBeNull = false, DataType = DataType.NChar, Length = 1)]
        public ReceivedMessageType Type { get; set; }

        /// <summary>
        /// NVarChar with no length set, so the longest name, ExecutionStatusReport, must fit in the
        /// column the schema creates.
        /// </summary>
        [Column("ContentType", CanBeNull = false, DataType = DataType.NVarChar)]
        public MessageContentType ContentType { get; set; }

        /// <summary>
        /// Required column, so a received message always has some Details text, though an empty
        /// string is allowed.
        /// </summary>
        [Column("Details", CanBeNull = false, DataType = DataType.NText)]
        public string Details { get; set; }

        #endregion
    }
}
