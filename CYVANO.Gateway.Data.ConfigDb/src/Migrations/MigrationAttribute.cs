namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    /// <summary>
    /// The migrations here name FluentMigrator in their namespace, so the date-versioned attribute
    /// (year, month, day, number) must be found in this namespace first.
    /// </summary>
    public class MigrationAttribute : Data.MigrationAttribute
    {
        public MigrationAttribute(int year, int month, int day, int number)
            : base(year, month, day, number)
        {
        }
    }
}
