using FluentMigrator;

namespace CYVANO.Gateway.Data
{
    /// <summary>
    /// FluentMigrator's migration attribute with the version written as a date and numbers, so a
    /// later date gives a higher version: (2016, 2, 29, 1) is 2016022901 and
    /// (2016, 2, 29, 1, 1, ...) is 201602290101.
    /// </summary>
    public class MigrationAttribute : FluentMigrator.MigrationAttribute
    {
        public MigrationAttribute(int year, int month, int day, int number)
            : base(DateVersion(year, month, day) * 100 + number)
        {
        }

        public MigrationAttribute(int year, int month, int day, int hour, int number, TransactionBehavior transactionBehavior)
            : base((DateVersion(year, month, day) * 100 + hour) * 100 + number, transactionBehavior)
        {
        }

        private static long DateVersion(int year, int month, int day)
        {
            return (year * 100L + month) * 100 + day;
        }
    }
}
