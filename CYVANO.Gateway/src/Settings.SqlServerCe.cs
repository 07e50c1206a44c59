/*
 * Chooses the SQL Server Compact file that holds messages and builds its connection string.
 * MessagesDbConnectionString stays null until CheckMessagesDb has run.
 */
namespace CYVANO.Gateway
{
    using System.IO;
    using System.Linq;

    public static class Settings
    {
        public static string MessagesDbConnectionString { get; private set; }

        public static void CheckMessagesDb()
        {
            string dbFile = null;

            foreach (var path in Directory.GetFiles("db", "MessagesDb_*.sdf").OrderBy(i => i))
            {
                var file = new FileInfo(path);

                // Files over 2,500,000,000 bytes, close to the 3072 MB Max Database Size, are
                // renamed to .bak and skipped. The first smaller file in name order is used, and
                // if none is found a name is built from today's date.
                if (file.Length > 2500000000)
                {
                    file.MoveTo(file.FullName + ".bak");
                }
                else
                {
                    dbFile = path;
                    break;
                }
            }
          
            dbFile = dbFile ?? $@"db\MessagesDb_{System.DateTime.Today:yyyyMMdd}.sdf";

            MessagesDbConnectionString = "Data Source=" + dbFile + "; Persist Security Info = False; Max Database Size = 3072; Max Buffer Size = 1024";
        }

        public static string ConfigDbConnectionString { get; } = "Data Source=db\\ConfigDb.sdf; Persist Security Info=False;";
    }
}
