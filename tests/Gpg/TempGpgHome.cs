/*
 * Creates a uniquely named temporary gpg home, runs gpg commands against it, and removes it on
 * disposal. Run passes --homedir with this directory, so keys made in one instance never reach
 * another. Disposal first asks gpgconf to stop the daemons for this home, then deletes the
 * directory, ignoring failures of either step.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests.Gpg
{
    // A temporary GNUPGHOME with gpg located on the PATH; each GnuPG test uses its own.
    internal sealed class TempGpgHome : IDisposable
    {
        /// <summary>
        /// Looks in each PATH directory in order for a file named exactly gpg. The result is null
        /// when none is found.
        /// </summary>
        public static readonly string GpgPath = (System.Environment.GetEnvironmentVariable("PATH") ?? "")
            .Split(Path.PathSeparator).Select(d => Path.Combine(d, "gpg")).FirstOrDefault(File.Exists);

        /// <summary>
        /// Eight hex characters of a new GUID keep homes from different tests apart.
        /// </summary>
        public string Dir { get; } = Path.Combine(Path.GetTempPath(), "gpgt" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public TempGpgHome()
        {
            Directory.CreateDirectory(Dir);
        }

        // generates a key pair without passphrase, returns its fingerprint
        public string GenerateKey(string userId)
        {
            // Loopback pinentry with an empty passphrase lets key generation run without a prompt.
            Run("--batch --pinentry-mode loopback --passphrase \"\" --quick-gen-key \"" + userId + "\" default default never");
            string colons = Run("--with-colons --list-secret-keys \"" + userId + "\"");
            // Index 9 is the tenth colon-separated field of the first fpr line, which holds the
            // primary key's fingerprint.
            return colons.Split('\n').First(l => l.StartsWith("fpr:")).Split(':')[9];
        }

        public string Run(string args)
        {
            var psi = new ProcessStartInfo(GpgPath, "--homedir \"" + Dir + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                // Standard error is drained before waiting, so a full error pipe cannot stall gpg.
                p.StandardError.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            try { Process.Start(new ProcessStartInfo(Path.Combine(Path.GetDirectoryName(GpgPath), "gpgconf"), "--homedir \"" + Dir + "\" --kill all") { UseShellExecute = false })?.WaitForExit(5000); } catch { }
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
