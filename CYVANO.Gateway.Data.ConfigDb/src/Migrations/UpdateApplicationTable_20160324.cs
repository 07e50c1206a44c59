/*
 * Adds the required DraftFolderPath column to the Application table in the same way as the other
 * folder paths: a string of up to 1000 characters whose empty-string default fills existing rows.
 */
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using FluentMigrator;

    [Migration(2016, 03, 24, 1)]
    public class UpdateApplicationTable_20160324 : Migration
    {
        public override void Up()
        {
            var applicationTable = new TableMetadata<Application>();

            var draftFolderPath = applicationTable.Column(_ => _.DraftFolderPath);
            Alter.Table(applicationTable.Name).AddColumn(draftFolderPath)
                .AsString(1000)
                .NotNullable()
                .WithDefaultValue("");
        }

        public override void Down()
        {
        }
    }
}
