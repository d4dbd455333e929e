/*
 * Runs the built installer under Mono, as root and as an unprivileged user, and checks by
 * thumbprint which certificates land in the machine's Trust and CA stores. The constructor runs
 * before each test and deletes any stored file matching the root or a Zalrinia resource, so every
 * run starts with none installed. Run counts the outcomes the program reports on standard output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Xunit;

namespace RootCertInstaller.Tests
{
    // One class, as both tests run the program on the machine stores.
    public class ProgramTests
    {
        static readonly string Src = AppContext.BaseDirectory + "../../../../src/";
        /// <summary>
        /// Each store is a subfolder here whose files are read as certificates.
        /// </summary>
        static readonly string Certs = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "/.mono/certs/";
        static readonly string Root = Thumbprint(Src + "Resources/Root CA Bangladesh 2018.cer");
        static readonly string[] Subs = Directory.GetFiles(Src + "Resources", "Zalrinia*").Select(Thumbprint).ToArray();

        static string Thumbprint(string file)
        {
            return X509CertificateLoader.LoadCertificateFromFile(file).Thumbprint;
        }

        static string[] InStore(string store)
        {
            // A store folder that does not exist yet counts as empty instead of throwing.
            return Directory.Exists(Certs + store) ? Directory.GetFiles(Certs + store).Select(Thumbprint).ToArray() : new string[0];
        }

        public ProgramTests()
        {
            // CreateDirectory makes the base folder if needed, so GetFiles cannot fail on a fresh
            // machine. Matching by thumbprint removes copies under any file name and in any store.
            foreach (var file in Directory.CreateDirectory(Certs).GetFiles("*", SearchOption.AllDirectories).Where(f => Subs.Append(Root).Contains(Thumbprint(f.FullName))))
            {
                file.Delete();
            }
        }

        static int Run(string user, string line)
        {
            var exe = Path.GetTempPath() + "RootCertInstaller.exe";
            File.Copy(Src + "bin/Debug/net48/RootCertInstaller.exe", exe, true);
            var start = new ProcessStartInfo("runuser", "-u " + user + " -- mono " + exe) { RedirectStandardInput = true, RedirectStandardOutput = true };
            using (var process = Process.Start(start))
            {
                // Sends one empty line to standard input before the output is read to its end.
                process.StandardInput.WriteLine();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // Splitting on the phrase leaves one more part than there are matches: two reports
                // give three parts, so Run returns 2.
                return output.Split(" Certificate " + line).Length - 1;
            }
        }

        [Fact]
        public void InstallsRootIntoTrustAndSubordinatesIntoCA()
        {
            Assert.Equal(6, Run("root", "Installed Successfully."));
            // A second run over certificates that are already present must still report every one
            // as installed.
            Assert.Equal(6, Run("root", "Installed Successfully."));
            Assert.Contains(Root, InStore("Trust"));
            Assert.DoesNotContain(Root, InStore("CA"));
            Assert.Empty(Subs.Except(InStore("CA")));
            Assert.Empty(Subs.Intersect(InStore("Trust")));
        }

        [Fact]
        public void UnprivilegedRunReportsEachFailureAndGoesOn()
        {
            // Each certificate must report its own failure, and none may end up in either store.
            Assert.Equal(6, Run("nobody", "Installation Failed. "));
            Assert.Empty(InStore("Trust").Concat(InStore("CA")).Intersect(Subs.Append(Root)));
        }
    }
}
