/*
 * Adds the required integer LocalHostPort column to the Application table, taking its name from
 * the entity mapping. Rows already present get the default 10025, which a NOT NULL column added to
 * a populated table needs.
 */
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using FluentMigrator;

    [Migration(2016, 04, 19, 1)]
    public class AddLocalHostPort_201604190101 : Migration
    {
        public override void Up()
        {
            var applicationTable = new TableMetadata<Application>();
            var localHostPort = applicationTable.Column(_ => _.LocalHostPort);

            Alter.Table(applicationTable.Name)
                .AddColumn(localHostPort)
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(10025);

        }

        public override void Down()
        {
        }
    }
}
