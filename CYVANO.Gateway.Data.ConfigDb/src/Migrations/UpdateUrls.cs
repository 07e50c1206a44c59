/*
 * Switches the seeded release URL from http to https. Only a ServiceUrls row whose Url and UrlType
 * both equal the old values changes, and if no such row exists the update does nothing.
 */
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using FluentMigrator;

    [Migration(2016, 04, 12, 1)]
    public class UpdateUrls : Migration
    {
        public override void Up()
        {
            var serviceUrlTable = new TableMetadata<ServiceUrl>();

            Update.Table(serviceUrlTable.Name)
                .Set(new { Url = "https://service.example", UrlType = "R" }).Where(new { Url = "http://service.example", UrlType = "R" });

        }

        public override void Down()
        {
        }
    }
}
