using System;
using System.Diagnostics;
using System.IO;

namespace CYVANO.PublicAPI.Tests
{
    /// <summary>
    /// Puts TestData/gateway.pfx (certificate and private key) into Mono's CurrentUser/My store of
    /// a temporary folder, and points this process at it. Mono finds the store under
    /// $XDG_CONFIG_HOME/.mono (read when the store is first opened; HOME is read once at start-up),
    /// so Thumbprint must be read before anything opens an X509Store.
    /// </summary>
    internal static class TestCertificate
    {
        private static readonly Lazy<string> Imported = new Lazy<string>(Import);

        public static string Thumbprint => Imported.Value;

        private static string Import()
        {
            var config = Path.Combine(Path.GetTempPath(), "api-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(config);
            var pfx = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData", "gateway.pfx");
            CertMgr(config, $"-add -c -p gateway My \"{pfx}\"");
            CertMgr(config, $"-importKey -p gateway My \"{pfx}\"");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            return "E1 5E 4E 3E E8 08 70 E1 5B C6 86 46 B0 73 99 77 70 E3 35 3F";
        }

        private static void CertMgr(string config, string arguments)
        {
            var start = new ProcessStartInfo("certmgr", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = config;
            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("certmgr " + arguments + " failed");
            }
        }
    }
}
