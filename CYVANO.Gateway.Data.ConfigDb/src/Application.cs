/*
 * Maps the Application table for Linq to DB. Each row holds a required link to a ServiceUrl row,
 * an optional link to a User row, five folder paths, a polling interval, two revision counters and
 * a local port. The migrations take table and column names from these mappings, and InitDatabase
 * names its foreign keys with the two constants here.
 */
namespace CYVANO.Gateway.Data.ConfigDb
{
    #region using

    using System;
    using LinqToDB.Mapping;

    #endregion

    /// <summary>
    /// Таблица Технологическая служба
    /// </summary>
    [Table("Application")]
    public class Application : IObjectInt32Id
    {
        #region Relation

        /// <summary>
        /// Constraint names that InitDatabase uses when it creates the foreign keys, so a changed
        /// name only affects databases where InitDatabase has not yet run.
        /// </summary>
        public const string FK_Application_ServiceUrl = "FK_Application_ServiceUrl";
        public const string FK_Application_User = "FK_Application_User";

        #endregion

        [Column("Id", IsIdentity = true, IsPrimaryKey = true, CanBeNull = false)]
        public int Id { get; set; }

        [Column("ServiceUrlId", IsPrimaryKey = false, CanBeNull = false)]
        public int ServiceUrlId { get; set; }

        [Association(ThisKey="ServiceUrlId", OtherKey="Id", CanBeNull = false)]
        public ServiceUrl ServiceUrl { get; set; }

        /// <summary>
        /// Nullable, so a row may exist with no user; the User association below is then empty,
        /// which is why it has CanBeNull = true.
        /// </summary>
        [Column("UserId", DataType = LinqToDB.DataType.Int32, IsPrimaryKey = false, CanBeNull = true)]
        public int? UserId { get; set; }

        [Association(ThisKey = "UserId", OtherKey = "Id", CanBeNull = true)]
        public User User { get; set; }

        /// <summary>
        /// The five folder path columns are not created by InitDatabase; the UpdateApplicationTable
        /// migrations add them as required strings of up to 1000 characters with an empty-string
        /// default.
        /// </summary>
        [Column("OutFolderPath", IsPrimaryKey = false, CanBeNull = false)]
        public String OutFolderPath { get; set; }

        [Column("InFolderPath", IsPrimaryKey = false, CanBeNull = false)]
        public String InFolderPath { get; set; }

        [Column("SentFolderPath", IsPrimaryKey = false, CanBeNull = false)]
        public String SentFolderPath { get; set; }

        [Column("ErrorFolderPath", IsPrimaryKey = false, CanBeNull = false)]
        public String ErrorFolderPath { get; set; }

        [Column("DraftFolderPath", IsPrimaryKey = false, CanBeNull = false)]
        public String DraftFolderPath { get; set; }

        [Column("VerboseLog", IsPrimaryKey = false, CanBeNull = false)]
        public bool VerboseLog { get; set; }

        [Column("PollingRateSec", IsPrimaryKey = false, CanBeNull = false)]
        public int PollingRateSec { get; set; }

        /// <summary>
        /// Both revision counters are stored as long, and InitDatabase creates both columns from
        /// these mappings.
        /// </summary>
        [Column("LastReceivedRevisionOfSentMessage", IsPrimaryKey = false, CanBeNull = false)]
        public long LastReceivedRevisionOfSentMessage { get; set; }

        [Column("LastReceivedRevisionOfReceivedMessage", IsPrimaryKey = false, CanBeNull = false)]
        public long LastReceivedRevisionOfReceivedMessage { get; set; }

        /// <summary>
        /// Added by AddLocalHostPort_201604190101 with a default of 10025, which rows already in
        /// the table receive.
        /// </summary>
        [Column("LocalHostPort", IsPrimaryKey = false, CanBeNull = false)]
        public int LocalHostPort { get; set; }
    }
}
