/*
 * Maps the ServiceUrls table. Each row holds a URL and its type, stored as a one-character code
 * that Linq to DB converts to and from ServiceUrlType through the MapValue attributes.
 */
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.ConfigDb
{
    /// <summary>
    /// Таблица Урлов
    /// </summary>
    [Table("ServiceUrls")]
    public class ServiceUrl : IObjectInt32Id
    {
        #region Properties

        [Column("Id", IsIdentity = true, IsPrimaryKey = true, CanBeNull = false)]
        public int Id { get; set; }

        [Column("Url", IsPrimaryKey = false, CanBeNull = false)]
        public string Url { get; set; }

        [Column("UrlType", DataType = LinqToDB.DataType.NChar, Length = 1, IsPrimaryKey = false, CanBeNull = false)]
        public ServiceUrlType UrlType { get; set; }       
        
        #endregion
    }

    /// <summary>
    /// The numeric enum values are not stored; only the MapValue codes reach the database.
    /// </summary>
    public enum ServiceUrlType
    {
        [MapValue("R")]
        Release = 0,

        [MapValue("T")]
        Test = 1,

        [MapValue("D")]
        Dev = 2,
    }
}
