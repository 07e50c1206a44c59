/*
 * Tests open migrated databases through the ConfigDbTools and MessagesDbTools linq2db contexts.
 * Each test writes rows in one context, disposes it, then reads them back in a fresh context from
 * the same tools. The checks cover enum mapping, associations filled by LoadWith, and raw SQL
 * seeing the stored text codes. The ConfigDb test upgrades the file itself and passes false. The
 * MessagesDb test runs no command and passes true, so the tools must bring the new file to its
 * last migration.
 */
using System;
using System.Linq;
using CYVANO.Gateway.Data.ConfigDb;
using CYVANO.Gateway.Data.Manage.Commands;
using CYVANO.Gateway.Data.MessagesDb;
using LinqToDB;
using LinqToDB.Data;
using Xunit;

namespace CYVANO.Gateway.Data.Tests
{
    public class DatabaseToolsTests
    {
        [Fact]
        public void ConfigDbTools_ReadAndWriteThroughLinq2db()
        {
            using (var file = new TempDatabase("ConfigDb.sdf"))
            {
                new UpgradeCommand(file.ConnectionString).Execute();
                // false: the file is already upgraded by the command above.
                var tools = new ConfigDbTools(file.ConnectionString, false);

                using (var db = tools.Create())
                {
                    // The release row is seeded by the migrations; the mapping turns the stored R
                    // into ServiceUrlType.Release.
                    var release = db.ServiceUrls.First(u => u.UrlType == ServiceUrlType.Release);
                    // InsertWithInt32Identity returns the new autoincrement key, used below as the
                    // Application's foreign key.
                    var userId = db.InsertWithInt32Identity(new User { Username = "user", Password = "pwd", CertThumbprint = "AB12" });
                    var applicationId = db.InsertWithInt32Identity(new Application
                    {
                        ServiceUrlId = release.Id, UserId = userId, OutFolderPath = "", InFolderPath = "", SentFolderPath = "",
                        ErrorFolderPath = "", DraftFolderPath = "", PollingRateSec = 30, LocalHostPort = 10025
                    });
                    // Set chains build a single UPDATE for the matched row; the second context
                    // proves it was written.
                    db.Application.Where(a => a.Id == applicationId)
                        .Set(a => a.OutFolderPath, "/out")
                        .Set(a => a.LocalHostPort, 10026)
                        .Update();
                }

                using (var db = tools.Create())
                {
                    // Single needs exactly one Application row in this file. LoadWith fills the
                    // ServiceUrl and User navigation properties from their foreign keys.
                    var application = db.Application.LoadWith(a => a.ServiceUrl).LoadWith(a => a.User).Single();

                    Assert.Equal("https://service.example", application.ServiceUrl.Url);
                    Assert.Equal(ServiceUrlType.Release, application.ServiceUrl.UrlType);
                    Assert.Equal("user", application.User.Username);
                    Assert.Equal("/out", application.OutFolderPath);
                    Assert.Equal(10026, application.LocalHostPort);
                    // Raw SQL skips the enum mapping and shows the stored code R. The cast reaches
                    // IDatabase's Query, and the value is passed as a named DataParameter.
                    Assert.Equal("R", ((IDatabase)db).Query<string>("select UrlType from ServiceUrls where Id = @id",
                        new DataParameter("id", application.ServiceUrlId)).Single());
                }
            }
        }

        [Fact]
        public void MessagesDbTools_MigratesNewFile_ThenReadAndWriteThroughLinq2db()
        {
            using (var file = new TempDatabase("MessagesDb_20240101.sdf"))
            {
                // true lets the tools migrate the new, empty MessagesDb file before the first
                // context is used.
                var tools = new MessagesDbTools(file.ConnectionString, true);
                var time = new DateTime(2016, 10, 21, 12, 30, 0);

                // All writes share one transaction; without Commit, disposing it would roll them
                // back and the reads below would find no rows.
                using (var db = tools.Create())
                using (var transaction = db.BeginTransaction())
                {
                    // InsertWithIdentity returns the key as object, so Convert.ToInt64 makes it
                    // usable in the Where below.
                    var draftId = Convert.ToInt64(db.DraftMessages.InsertWithIdentity(() => new DraftMessage
                    {
                        FileName = "M1.xml", PacketName = "", DateTime = time, UserId = "M1", Type = "Trade",
                        ValidationErrors = "", XmlContent = "<x/>", IsSent = YesNoEnum.No
                    }));
                    db.DraftMessages.Where(d => d.Id == draftId).Set(d => d.IsSent, YesNoEnum.Yes).Update();

                    // The new SentMessage key becomes the ReceivedMessage's SentMessageId.
                    var sentId = db.InsertWithInt64Identity(new SentMessage
                    {
                        DateTime = time, RepositoryId = "R1", UserId = "M1", CurrentStatus = SentMessageStatus.REGISTERED,
                        CurrentStatusDateTime = time, UTI = "UTI1"
                    });
                    db.InsertWithInt64Identity(new ReceivedMessage
                    {
                        DateTime = time, RepositoryId = "R2", SentMessageId = sentId, Type = ReceivedMessageType.Acknowledgement,
                        ContentType = MessageContentType.Trade, Details = ""
                    });
                    transaction.Commit();
                }

                using (var db = tools.Create())
                {
                    // LoadWith follows SentMessageId to fill SentMessage on the single received
                    // row.
                    var received = db.ReceivedMessages.LoadWith(r => r.SentMessage).Single();

                    Assert.Equal("UTI1", received.SentMessage.UTI);
                    Assert.Equal(ReceivedMessageType.Acknowledgement, received.Type);
                    Assert.Equal(MessageContentType.Trade, received.ContentType);
                    // The DateTime must round-trip unchanged through storage.
                    Assert.Equal(time, received.SentMessage.CurrentStatusDateTime);
                    Assert.Equal("R1", db.SentMessages.Single(s => s.CurrentStatus == SentMessageStatus.REGISTERED).RepositoryId);
                    Assert.Equal(YesNoEnum.Yes, db.DraftMessages.Single().IsSent);
                    // Each table holds one row, so the cross join yields one row showing the
                    // stored codes: Y for IsSent, A for the type, REGISTERED for the status.
                    Assert.Equal("Y A REGISTERED", ((IDatabase)db).Query<string>("select d.IsSent || ' ' || r.Type || ' ' || s.CurrentStatus " +
                        "from DraftMessages d, ReceivedMessages r, SentMessages s").Single());
                }
            }
        }
    }
}
