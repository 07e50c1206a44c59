/*
 * Maps the XmlContents table: an identity key plus required content text of unbounded NText
 * length.
 */
using LinqToDB;
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.MessagesDb
{
    [Table("XmlContents")]
    public sealed class XmlContent : IObjectInt64Id
    {
        [Column("Id", IsPrimaryKey = true, IsIdentity = true, CanBeNull = false)]
        public long Id { get; set; }

        [Column("Content", DataType = DataType.NText, CanBeNull = false)]
        public string Content { get; set; }
    }
}
