/*
 * Reads the known parties and login accounts from JSON, taken from the --settings path or else
 * from RepositoryServer.settings.json beside the program when that file exists, then appends the
 * --party and --account entries given on the command line. Each option needs a value after it. A
 * new party gets the id one above the highest, or 1 if there are none, and a party given without
 * '=' uses its REP code as its names. A port outside 1–65535 is rejected, as are no accounts at
 * all and an account whose REP code matches no party. Both lookups return the first match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace RepositoryServer
{
    /// <summary>
    /// The parties and the accounts the server knows: read from the settings file (JSON) and
    /// added to from the command line.
    /// </summary>
    public sealed class ServerSettings
    {
        public const string DefaultFileName = "RepositoryServer.settings.json";

        [JsonProperty("parties")]
        public List<Party> Parties { get; set; } = new List<Party>();

        [JsonProperty("accounts")]
        public List<AccountSettings> Accounts { get; set; } = new List<AccountSettings>();

        public static ServerSettings Load(string path)
        {
            return JsonConvert.DeserializeObject<ServerSettings>(File.ReadAllText(path)) ?? new ServerSettings();
        }

        /// <summary>
        /// <c>&lt;port&gt; [--settings FILE] [--party REP[=Short name]]... [--account login:password:REP[:thumbprint]]...</c>;
        /// without --settings the settings file beside the program is read when it is there.
        /// </summary>
        public static ServerSettings FromCommandLine(string[] args, out int port)
        {
            if (args.Length == 0 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
                throw new ArgumentException("The first argument must be the port to listen on");

            string settingsPath = null;
            var parties = new List<string>();
            var accounts = new List<string>();
            for (var i = 1; i < args.Length; i++)
            {
                if (i + 1 >= args.Length)
                    throw new ArgumentException($"A value must follow {args[i]}");
                switch (args[i])
                {
                    case "--settings": settingsPath = args[++i]; break;
                    case "--party": parties.Add(args[++i]); break;
                    case "--account": accounts.Add(args[++i]); break;
                    default: throw new ArgumentException($"Unknown option {args[i]}");
                }
            }

            if (settingsPath == null)
            {
                var besideProgram = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DefaultFileName);
                if (File.Exists(besideProgram))
                    settingsPath = besideProgram;
            }
            var settings = settingsPath != null ? Load(settingsPath) : new ServerSettings();

            foreach (var party in parties)
            {
                var parts = party.Split(new[] { '=' }, 2);
                settings.Parties.Add(new Party
                {
                    Id = settings.Parties.Count == 0 ? 1 : settings.Parties.Max(p => p.Id) + 1,
                    ShortNameEn = parts.Length > 1 ? parts[1] : parts[0],
                    FullNameEn = parts.Length > 1 ? parts[1] : parts[0],
                    Identifiers = new[] { new PartyIdentifier { Type = "REP", Value = parts[0] } },
                });
            }
            foreach (var account in accounts)
            {
                var parts = account.Split(':');
                if (parts.Length < 3)
                    throw new ArgumentException($"--account {account}: login:password:REP[:thumbprint] expected");
                settings.Accounts.Add(new AccountSettings
                {
                    Login = parts[0], Password = parts[1], Party = parts[2],
                    Certificate = parts.Length > 3 ? parts[3] : null,
                });
            }

            if (settings.Accounts.Count == 0)
                throw new ArgumentException("No account: give a settings file or --account");
            foreach (var account in settings.Accounts)
                if (settings.FindParty("REP", account.Party) == null)
                    throw new ArgumentException($"Account {account.Login}: no party has the REP code {account.Party}");
            return settings;
        }

        public Party FindParty(string type, string value)
        {
            return Parties.FirstOrDefault(p => p.Identifiers != null &&
                p.Identifiers.Any(i => i.Type == type && i.Value == value));
        }

        public AccountSettings FindAccount(string login, string password)
        {
            return Accounts.FirstOrDefault(a => a.Login == login && a.Password == password);
        }
    }

    public sealed class AccountSettings
    {
        [JsonProperty("login")] public string Login { get; set; }
        [JsonProperty("password")] public string Password { get; set; }
        [JsonProperty("firstName")] public string FirstName { get; set; }
        [JsonProperty("middleName")] public string MiddleName { get; set; }
        [JsonProperty("lastName")] public string LastName { get; set; }

        /// <summary>The REP code of the account's party.</summary>
        [JsonProperty("party")] public string Party { get; set; }

        /// <summary>Thumbprint of the certificate the account signs with; empty takes any.</summary>
        [JsonProperty("certificate")] public string Certificate { get; set; }
    }
}
