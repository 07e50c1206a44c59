/*
 * Holds the relative connection strings for the configuration database and the current messages
 * database, whose dated file is chosen by CheckMessagesDb.
 */
namespace CYVANO.Gateway
{
    using System;
    using System.Globalization;
    using System.IO;

    public static class Settings
    {
        public static string MessagesDbConnectionString { get; private set; }

        public static void CheckMessagesDb()
        {
            // Selecting database.
            // Search last date.
            var dt = DateTime.MinValue;
            long size = 0;
            // Scans db for MessagesDb_yyyyMMdd.sdf files, skipping names with extra underscores,
            // unparsable dates or zero length; of the rest, the latest date wins and its size is
            // remembered.
            foreach (var file in Directory.GetFiles("db", "MessagesDb_*.sdf"))
            {
                string n = Path.GetFileNameWithoutExtension(file);
                var items = n.Split('_');
                if (items.Length == 2)
                {
                    DateTime tmp;
                    long cursize = new FileInfo(file).Length;
                    if (DateTime.TryParseExact(items[1], "yyyyMMdd", CultureInfo.CurrentCulture, DateTimeStyles.None, out tmp)
                        && cursize > 0)
                    {
                        if (tmp > dt)
                        {
                            size = cursize;
                            dt = tmp;
                        }
                    }
                }
            }

            // With no usable file, or when the newest one is 3,500,000,000 bytes or more, today's
            // date is used and a new file name results; otherwise the newest file is reused.
            if (dt == DateTime.MinValue || size >= 3500000000L)
                dt = DateTime.Now;

            // MessagesDbConnectionString stays null until this runs.
            MessagesDbConnectionString = string.Format("Data Source=db{1}MessagesDb_{0}.sdf;", dt.ToString("yyyyMMdd"), Path.DirectorySeparatorChar);
        }
        
        public static string ConfigDbConnectionString { get; } = "Data Source=db" + Path.DirectorySeparatorChar + "ConfigDb.sdf;";
    }
}
