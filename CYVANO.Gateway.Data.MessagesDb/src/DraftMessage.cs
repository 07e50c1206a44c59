/*
 * Maps one row of the DraftMessages table onto a class, storing whether the draft was sent as a
 * one-character Y/N code through YesNoEnum.
 */
using System;
using LinqToDB;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.MessagesDb
{
    public enum YesNoEnum
    {
        /// <summary>
        /// MapValue turns Yes into "Y" and No into "N" on write, and turns them back on read.
        /// </summary>
        [MapValue("Y")]
        Yes,
        [MapValue("N")]
        No
    }

    [Table("DraftMessages")]
    public class DraftMessage : IObjectInt64Id
    {
        #region Columns Mapping

        [Column("Id", IsPrimaryKey = true, IsIdentity = true, CanBeNull = false)]
        public long Id { get; set; }

        [Column("FileName", CanBeNull = false)]
        public string FileName { get; set; }

        [Column("PacketName", CanBeNull = false)]
        public string PacketName { get; set; }

        [Column("DateTime", CanBeNull = false)]
        public DateTime DateTime { get; set; }

        [Column("UserId", CanBeNull = false)]
        public string UserId { get; set; }

        [Column("Type", CanBeNull = false)]
        public string Type { get; set; }

        [Column("ValidationErrors", CanBeNull = true)]
        public string ValidationErrors { get; set; }

        /// <summary>
        /// NText has no length limit, so a draft's whole XML body fits in one column.
        /// </summary>
        [Column("XmlContent", CanBeNull = false, DataType = DataType.NText)]
        public string XmlContent { get; set; }

        /// <summary>
        /// One NChar holds exactly one MapValue code. The migration
        /// _201605110101_AlterDraftMessages adds this column with a default of 'N', so drafts saved
        /// before it read back as No.
        /// </summary>
        [Column("IsSent", CanBeNull = false, Length = 1, DataType = DataType.NChar)]
        public YesNoEnum IsSent { get; set; }

        #endregion
    }
}
