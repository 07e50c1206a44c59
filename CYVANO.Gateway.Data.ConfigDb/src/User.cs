/*
 * Maps the Users table that Application.UserId refers to: an identity Id, a username, a password
 * and a certificate thumbprint, all required. UpdateUsersTable_201606280101 deletes every row
 * except the one with the highest Id.
 */
using LinqToDB.Mapping;

namespace CYVANO.Gateway.Data.ConfigDb
{
    #region using


    #endregion using

    /// <summary>
    /// Таблица пользователей
    /// </summary>
    [Table("Users")]
    public class User : IObjectInt32Id
    {
        #region Properties

        [Column("Id", IsIdentity = true, IsPrimaryKey = true, CanBeNull = false)]
        public int Id { get; set; }

        [Column("Username", IsPrimaryKey = false, CanBeNull = false)]
        public string Username { get; set; }

        [Column("Password", IsPrimaryKey = false, CanBeNull = false)]
        public string Password { get; set; }

        /// <summary>
        /// Отпечаток сертификата
        /// </summary>
        [Column("CertThumbprint", IsPrimaryKey = false, CanBeNull = false)]
        public string CertThumbprint { get; set; }

        #endregion
    }
}
