/*
 * Adds the Sent, Error, Out and In folder path columns to the Application table as required
 * strings of up to 1000 characters, with names taken from the entity mapping. Each column is added
 * by its own Alter statement with an empty-string default, which fills rows already present; a
 * required column added to a populated table needs such a default.
 */
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using FluentMigrator;

    /// <summary>
    /// добавлена обязательность добавления папок для связи
    /// </summary>
    [Migration(2016, 03, 21, 1)]
    public class UpdateApplicationTable_20160321 : Migration
    {
        public override void Up()
        {
            var applicationTable = new TableMetadata<Application>();

            var sentFolderPath = applicationTable.Column(_ => _.SentFolderPath);
            // Existing rows hold an empty string in each new column until they are updated.
            Alter.Table(applicationTable.Name).AddColumn(sentFolderPath)
                .AsString(1000)
                .NotNullable()
                .WithDefaultValue("");

            var errorFolderPath = applicationTable.Column(_ => _.ErrorFolderPath);
            Alter.Table(applicationTable.Name).AddColumn(errorFolderPath)
                .AsString(1000)
                .NotNullable()
                .WithDefaultValue("");

            var outFolderPath = applicationTable.Column(_ => _.OutFolderPath);
            Alter.Table(applicationTable.Name).AddColumn(outFolderPath)
                .AsString(1000)
                .NotNullable()
                .WithDefaultValue("");

            var inFolderPath = applicationTable.Column(_ => _.InFolderPath);
            Alter.Table(applicationTable.Name).AddColumn(inFolderPath)
                .AsString(1000)
                .NotNullable()
                .WithDefaultValue("");
                }

        public override void Down()
        {
        }
    }
}
