/*
 * Tests run the database management commands on a new file in a temp folder. CreateDatabaseCommand
 * makes the file. UpgradeCommand applies migrations up to the last one, or up to the one named by
 * Version. TempDatabase's plain SQL then reads back the schema, seeded rows and column defaults.
 * The file name in the connection string decides which migrations run: ConfigDb, a MessagesDb_
 * file, or a name that is neither, which throws. Each full upgrade test takes a State snapshot,
 * upgrades again and requires the same snapshot, so a repeat run adds no table change, version row
 * or inserted row.
 */
using System;
using System.IO;
using System.Linq;
using CYVANO.Gateway.Data.Manage.Commands;
using Xunit;

namespace CYVANO.Gateway.Data.Tests
{
    public class DatabaseCommandTests
    {
        [Fact]
        public void CreateDatabase_CreatesTheFileThatDbIsExistLooksFor()
        {
            // The using block disposes TempDatabase even when an assertion throws, so the folder
            // and file are always removed.
            using (var db = new TempDatabase("ConfigDb.sdf"))
            {
                var command = new CreateDatabaseCommand(db.ConnectionString);
                // Before Execute nothing exists at the path, so DbIsExist must report false; this
                // ties the check to the file named in the connection string.
                Assert.False(command.DbIsExist());

                command.Execute();

                Assert.True(File.Exists(db.FilePath));
                Assert.True(command.DbIsExist());
            }
        }

        [Fact]
        public void Upgrade_BringsNewConfigDbToLastMigration_SecondRunChangesNothing()
        {
            using (var db = new TempDatabase("ConfigDb.sdf"))
            {
                new CreateDatabaseCommand(db.ConnectionString).Execute();
                new UpgradeCommand(db.ConnectionString).Execute();

                // max(Version) is the last applied ConfigDb migration, returned as text by
                // Strings.
                Assert.Equal("2016062801", db.Strings("select max(Version) from VersionInfo").Single());
                // The rows are ordered by UrlType, so D, R, T is expected whatever order they were
                // inserted in.
                Assert.Equal(new[] { "D http://dev.service.example", "R https://service.example", "T http://test.service.example" },
                    db.Strings("select UrlType || ' ' || Url from ServiceUrls order by UrlType"));
                Assert.Equal(new[] { "ServiceUrls", "Users" },
                    db.Strings("select \"table\" from pragma_foreign_key_list('Application') order by 1"));

                // A row given only the first migration's columns gets the later columns' defaults.
                db.Execute("insert into Application (ServiceUrlId, VerboseLog, PollingRateSec, LastReceivedRevisionOfSentMessage, " +
                           "LastReceivedRevisionOfReceivedMessage) values (1, 0, 60, 0, 0)");
                // In SQLite, || gives NULL if any part is NULL, so the single value proves all six
                // later columns got non-null defaults: five empty paths give five bare separators,
                // then the port 10025.
                Assert.Equal("|||||10025", db.Strings("select OutFolderPath || '|' || InFolderPath || '|' || SentFolderPath || '|' || " +
                                                      "ErrorFolderPath || '|' || DraftFolderPath || '|' || LocalHostPort from Application").Single());

                // State covers schema SQL, applied versions and autoincrement counters, so the
                // second run must not alter a table, record a version or insert seed rows.
                var state = db.State();
                new UpgradeCommand(db.ConnectionString).Execute();
                Assert.Equal(state, db.State());
            }
        }

        [Fact]
        public void Upgrade_BringsNewMessagesDbToLastMigration_SecondRunChangesNothing()
        {
            using (var db = new TempDatabase("MessagesDb_20240101.sdf"))
            {
                new CreateDatabaseCommand(db.ConnectionString).Execute();
                new UpgradeCommand(db.ConnectionString).Execute();

                Assert.Equal("201610210101", db.Strings("select max(Version) from VersionInfo").Single());
                // The UTI column on SentMessages comes from a migration after the table was
                // created.
                Assert.Contains("UTI", db.Strings("select name from pragma_table_info('SentMessages')"));
                // SentMessages and ReceivedMessages each hold a foreign key to the other.
                Assert.Equal(new[] { "ReceivedMessages" }, db.Strings("select \"table\" from pragma_foreign_key_list('SentMessages')"));
                Assert.Equal(new[] { "SentMessages" }, db.Strings("select \"table\" from pragma_foreign_key_list('ReceivedMessages')"));
                // In LIKE the underscore matches any single character, so the pattern takes every
                // name starting with IX plus one character; exactly the two repository-id indexes
                // must exist.
                Assert.Equal(new[] { "IX_ReceivedMessage_RepositoryId", "IX_SentMessage_RepositoryId" },
                    db.Strings("select name from sqlite_master where name like 'IX_%' order by name"));

                // A draft stored without IsSent reads as not sent.
                db.Execute("insert into DraftMessages (FileName, PacketName, DateTime, UserId, Type, XmlContent) values ('f', 'p', '2016-05-11', 'u', 't', '<x/>')");
                // The stored default for IsSent is the text N.
                Assert.Equal("N", db.Strings("select IsSent from DraftMessages").Single());

                var state = db.State();
                new UpgradeCommand(db.ConnectionString).Execute();
                Assert.Equal(state, db.State());
            }
        }

        [Fact]
        public void Upgrade_WithVersion_StopsAtThatMigration()
        {
            using (var db = new TempDatabase("ConfigDb.sdf"))
            {
                // No CreateDatabaseCommand runs first, so the upgrade alone must make the file and
                // stop at the given Version.
                new UpgradeCommand(db.ConnectionString) { Version = 2016032101 }.Execute();

                // Exactly the two migrations up to and including the given Version are recorded.
                Assert.Equal(new[] { "2016022901", "2016032101" }, db.Strings("select Version from VersionInfo order by Version"));
                var columns = db.Strings("select name from pragma_table_info('Application')");
                Assert.Contains("SentFolderPath", columns);
                Assert.DoesNotContain("DraftFolderPath", columns);
                // At this Version the release URL is still http; the full upgrade in the earlier
                // test ends with https.
                Assert.Equal("http://service.example", db.Strings("select Url from ServiceUrls where UrlType = 'R'").Single());
            }
        }

        [Fact]
        public void UpdateUsersTable_KeepsOnlyNewestUser_AndPointsEveryApplicationAtIt()
        {
            using (var db = new TempDatabase("ConfigDb.sdf"))
            {
                // Stopping here leaves the Users table unrestricted, so duplicates can be inserted
                // for the remaining migrations to collapse.
                new UpgradeCommand(db.ConnectionString) { Version = 2016041901 }.Execute();
                // The three users get Ids 1, 2 and 3 in insertion order.
                db.Execute("insert into Users (Username, Password, CertThumbprint) values ('a', 'p', 't'), ('b', 'p', 't'), ('c', 'p', 't')");
                // One application points at user 1 and the other has no user, so both cases are
                // covered.
                db.Execute("insert into Application (ServiceUrlId, UserId, VerboseLog, PollingRateSec, LastReceivedRevisionOfSentMessage, " +
                           "LastReceivedRevisionOfReceivedMessage) values (1, 1, 0, 60, 0, 0), (1, null, 0, 60, 0, 0)");

                new UpgradeCommand(db.ConnectionString).Execute();

                // Only the row with the highest Id, 3 'c', survives.
                Assert.Equal(new[] { "3 c" }, db.Strings("select Id || ' ' || Username from Users"));
                // Both applications, including the one whose UserId was null, now reference user
                // 3.
                Assert.Equal(new[] { "3", "3" }, db.Strings("select UserId from Application"));
            }
        }

        [Fact]
        public void Upgrade_OfConnectionStringNamingNeitherDatabase_Throws()
        {
            using (var db = new TempDatabase("Other.sdf"))
            {
                // Assert.Throws matches the exact Exception type only, not a subclass.
                var error = Assert.Throws<Exception>(() => new UpgradeCommand(db.ConnectionString).Execute());
                Assert.Contains("does not define", error.Message);
            }
        }
    }
}
