/*
 * Creates the initial schema: the Application, Users and ServiceUrls tables, each skipped if it
 * already exists, then the two foreign keys from Application to ServiceUrls and Users, then three
 * seed ServiceUrls rows. Each table gets an identity Int32 primary key Id, and its other columns
 * come from the entity mappings through MigrationCreateColumn. The folder paths and LocalHostPort
 * are not created here; the Alter migrations add them to Application.
 */
using LinqToDB.Mapping;
using CYVANO.Gateway.Data.ConfigDb;

namespace CYVANO.Gateway.Data.ConfigDb.Migrations
{
    using FluentMigrator;

    [Migration(2016, 2, 29, 01)]
    public class InitDatabase : Migration
    {
        public override void Up()
        {
            // TableMetadata supplies table and column names from the Linq to DB attributes, so the
            // schema follows the mapping classes.
            var applicationTable = new TableMetadata<Application>();

            // A table that already exists is left as it is, even if its columns differ from the
            // mapping, and no columns are added to it.
            if (!Schema.Table(applicationTable.Name).Exists())
            {
                var application = Create.Table(applicationTable.Name);
                application
                    .WithColumn(applicationTable.Column(_ => _.Id)).AsInt32().NotNullable().PrimaryKey().Identity();

                var serviceUrlId = applicationTable.Column(_ => _.ServiceUrlId);
                // Non-key columns go through MigrationCreateColumn, with the column metadata
                // looked up by name, instead of the explicit As... chain used for Id.
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(serviceUrlId));

                var userId = applicationTable.Column(_ => _.UserId);
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(userId));

                var verboseLog = applicationTable.Column(_ => _.VerboseLog);
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(verboseLog));

                var pollingRateSec = applicationTable.Column(_ => _.PollingRateSec);
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(pollingRateSec));

                var lastReceivedRevisionOfSentMessage = applicationTable.Column(_ => _.LastReceivedRevisionOfSentMessage);
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(lastReceivedRevisionOfSentMessage));

                var lastReceivedRevisionOfReceivedMessage = applicationTable.Column(_ => _.LastReceivedRevisionOfReceivedMessage);
                MigrationCreateColumn.Create(application, applicationTable.Name, applicationTable.Column(lastReceivedRevisionOfReceivedMessage));
            }


            var userTable = new TableMetadata<User>();

            if (!Schema.Table(userTable.Name).Exists())
            {
                var user = Create.Table(userTable.Name);
                user
                    .WithColumn(userTable.Column(_ => _.Id))
                    .AsInt32().NotNullable().PrimaryKey().Identity();

                var username = userTable.Column(_ => _.Username);
                MigrationCreateColumn.Create(user, userTable.Name, userTable.Column(username));

                var password = userTable.Column(_ => _.Password);
                MigrationCreateColumn.Create(user, userTable.Name, userTable.Column(password));

                var certThumbprint = userTable.Column(_ => _.CertThumbprint);
                MigrationCreateColumn.Create(user, userTable.Name, userTable.Column(certThumbprint));
            }


            var serviceUrlTable = new TableMetadata<ServiceUrl>();

            if (!Schema.Table(serviceUrlTable.Name).Exists())
            {
                var serviceUrl = Create.Table(serviceUrlTable.Name);
                serviceUrl
                    .WithColumn(serviceUrlTable.Column(_ => _.Id))
                    .AsInt32().NotNullable().PrimaryKey().Identity();

                var url = serviceUrlTable.Column(_ => _.Url);
                MigrationCreateColumn.Create(serviceUrl, serviceUrlTable.Name, serviceUrlTable.Column(url));

                var urlType = serviceUrlTable.Column(_ => _.UrlType);
                MigrationCreateColumn.Create(serviceUrl, serviceUrlTable.Name, serviceUrlTable.Column(urlType));


            }

            // Relations
            // Foreign keys are created without an existence check, unlike the tables, so they
            // assume this migration is applied once per database.
            Create.ForeignKey(Application.FK_Application_ServiceUrl)
               .FromTable(applicationTable.Name).ForeignColumn(applicationTable.Column(_ => _.ServiceUrlId))
               .ToTable(serviceUrlTable.Name).PrimaryColumn(serviceUrlTable.Column(_ => _.Id));

            // UserId is nullable, so an Application row may reference no user under this key.
            Create.ForeignKey(Application.FK_Application_User)
                .FromTable(applicationTable.Name).ForeignColumn(applicationTable.Column(_ => _.UserId))
                .ToTable(userTable.Name).PrimaryColumn(userTable.Column(_ => _.Id));

            // The UrlType values are the MapValue codes of ServiceUrlType, so Linq to DB reads
            // these rows back as Release, Test and Dev. The rows are inserted even when
            // ServiceUrls already existed before this migration.
            Insert.IntoTable(serviceUrlTable.Name).Row(new { Url = "http://service.example", UrlType = "R" });
            Insert.IntoTable(serviceUrlTable.Name).Row(new { Url = "http://test.service.example", UrlType = "T" });
            Insert.IntoTable(serviceUrlTable.Name).Row(new { Url = "http://dev.service.example", UrlType = "D" });
        }

        public override void Down()
        {
        }
    }
}
