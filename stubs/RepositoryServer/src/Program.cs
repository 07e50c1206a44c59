// Stands in for the trade repository's server (its HTTP API /api/v1, which CYVANO.PublicAPI
// calls), which cannot be had here. A small working replacement: it keeps parties and accounts
// from a settings file or the command line, stores posted messages, numbers every change with one
// rising revision, checks and parses messages with CYVANO.Xml, registers or rejects them, answers
// with acknowledgements or exceptions as out-messages, keeps trades, master agreements, fair value
// and margin amounts reports with their history, and prints forms with RepositoryHtmlPrintForm.
// Everything is kept in memory while the program runs.
using System;
using System.Threading;

namespace RepositoryServer
{
    public static class Program
    {
        public const string Usage =
            "RepositoryServer <port> [--settings FILE] [--party REP[=Short name]]... [--account login:password:REP[:thumbprint]]...";

        public static int Main(string[] args)
        {
            ApiServer server;
            try
            {
                server = Start(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine("Usage: " + Usage);
                return 2;
            }

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            Console.WriteLine($"Repository server listening on {server.Address}api/v1 (Ctrl+C stops it)");
            stop.WaitOne();
            server.Dispose();
            return 0;
        }

        /// <summary>Reads the settings the arguments give and starts listening.</summary>
        public static ApiServer Start(string[] args)
        {
            var settings = ServerSettings.FromCommandLine(args, out var port);
            var server = new ApiServer(settings);
            server.Start(port);
            return server;
        }
    }
}
