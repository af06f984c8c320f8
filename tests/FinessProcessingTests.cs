/*
 * Tests the FINESS steps three ways. One launches the built assembly under mono with all five
 * paths and checks its exit code and output. One recomputes the installation digest, and one calls
 * the filtering step directly and reads the static tables it fills. Moteur and FicAppli fields are
 * process-wide statics, so each test sets the ones its step reads before calling it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using FinessProcessing;
using Quatevia.Pmsi.Paprica.Dgf.Metier;
using Verification;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Part 002 with the hidden-string stand-in: installation files and the configuration are
    /// named "&lt;folder&gt;_&lt;key&gt;", and no RPSS category equals a stand-in text. No test
    /// here may reach a MessageBox, so every input is complete.
    /// </summary>
    public class FinessProcessingTests
    {
        /// <summary>
        /// Array order is digest order: file i gets suffix InstallationKeys[i], so reordering the
        /// array changes the expected version.
        /// </summary>
        private static readonly int[] InstallationKeys =
        {
            29318, 29346, 29426, 29460, 29528, 29566, 29636, 29670, 29720, 29752, 29792, 29838, 29868, 29910, 29940, 29966, 30014,
            30056, 30086, 30130, 30164, 30194, 30226, 30254, 30282, 30308, 30346, 30380, 30428, 30476, 30520, 30570, 30622, 30684,
            30732, 30782, 30826, 30876, 30910, 30954, 31006, 31058, 31110, 31162, 31214, 31266, 31318, 31370, 31422, 31474, 31526
        };

        /// <summary>Writes the 51 installation files beside basePath; returns the MD5 hex of their bytes in order.</summary>
        private static string FillInstallation(string basePath, Func<int, string> content)
        {
            byte[] all = new byte[0];
            for (int i = 0; i < InstallationKeys.Length; i++)
            {
                File.WriteAllText(basePath + "_" + InstallationKeys[i], content(i));
                // The expected digest is taken from the bytes read back, so it matches whatever
                // encoding WriteAllText used.
                all = all.Concat(File.ReadAllBytes(basePath + "_" + InstallationKeys[i])).ToArray();
            }
            // Hashing the concatenation in one call gives the same digest as feeding each file to
            // MD5 in turn, as CalculVersion does.
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(all)).Replace("-", "");
        }

        /// <summary>
        /// Builds a 180-character line with a one-character category at offset 75, the
        /// nine-character FINESS at 76 to 84 and a ddMMyyyy date at 170.
        /// </summary>
        private static string Rpss(string category, string finess, string entryDate) =>
            Inputs.Line(180, (0, "RPSS"), (75, category), (76, finess), (170, entryDate));

        [Fact]
        public void Start_WithCompleteInstallation_ExitsZeroAndWritesEsmsOutput()
        {
            string root = Inputs.NewFolder();
            string app = Path.Combine(root, "app");
            Directory.CreateDirectory(app);
            // Installation files are named from the startup folder path plus a suffix, so they sit
            // beside app: root/app_29318, not root/app/_29318.
            File.Copy(typeof(Moteur).Assembly.Location, Path.Combine(app, "FinessProcessing.exe"));
            string version = FillInstallation(app, i => "file " + i);
            // The configuration file beside app holds the computed digest, so the version check
            // can pass.
            File.WriteAllText(app + "_28572", "<configuration><_28608 _28626=\"" + version + "\" /></configuration>");
            string[] rpss = { Rpss("1", "123456789", "01012013"), Rpss("2", "987654321", "01042013") };
            File.WriteAllLines(Path.Combine(root, "rpss"), rpss);
            // The program is given root/ehpa and reads the list at that path with _31994 appended.
            File.WriteAllLines(Path.Combine(root, "ehpa_31994"), new[] { "111111111" });
            File.WriteAllLines(Path.Combine(root, "rapss"), new[] { new string('R', 48) });
            File.WriteAllLines(Path.Combine(root, "conv"), new[] { new string('C', 28) });

            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(app, "FinessProcessing.exe") }
                .Concat(new[] { "rpss", "esms", "rapss", "ehpa", "conv" }.Select(f => Path.Combine(root, f)))))
            { UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                bool exited = process.WaitForExit(60000);
                if (!exited) process.Kill();
                Assert.True(exited);
                Assert.Equal(0, process.ExitCode);
            }
            // Categories 1 and 2 rewrite no line, so the ESMS output equals the RPSS input line
            // for line.
            Assert.Equal(rpss, File.ReadAllLines(Path.Combine(root, "esms")));
        }

        [Fact]
        public void CalculateInstallationVersion_DigestsTheFilesBytesInOrder()
        {
            string basePath = Path.Combine(Inputs.NewFolder(), "install");
            string expected = FillInstallation(basePath, i => "file " + i);
            Assert.Equal(expected, XmlConfigChecker.CalculateInstallationVersion(basePath));

            // i < 2 ? 1 - i : i swaps the first two files' contents to "file 1" then "file 0". The
            // same bytes in another order still change the digest.
            string swapped = FillInstallation(basePath, i => "file " + (i < 2 ? 1 - i : i));
            Assert.NotEqual(expected, swapped);
            Assert.Equal(swapped, XmlConfigChecker.CalculateInstallationVersion(basePath));
        }

        /// <summary>
        /// The EHPA list is loaded keeping each FINESS's first line; every RPSS line, before and
        /// after the 1 March 2013 cut-off, is written out. With the stand-in no category matches,
        /// so none is rewritten.
        /// </summary>
        [Fact]
        public void FilterEsmsFinessRecords_WritesEveryRpssLine()
        {
            string root = Inputs.NewFolder();
            FicAppli.FinessEHPA.ficNoFinessEHPA = Path.Combine(root, "ehpa");
            File.WriteAllLines(FicAppli.FinessEHPA.ficNoFinessEHPA + "_31994", new[] { "111111111", "222222222 x", "111111111" });
            Moteur.FichierRPSSFiltreTrie = Path.Combine(root, "rpss");
            Moteur.FichierRPSSFiltreTrieESMS = Path.Combine(root, "esms");
            // Entry dates 28022013 and 01032013 fall on either side of the cut-off. The third
            // line's FINESS is also in the EHPA list.
            string[] rpss = { Rpss("1", "123456789", "28022013"), Rpss("1", "123456789", "01032013"), Rpss("2", "111111111", "15062013") };
            File.WriteAllLines(Moteur.FichierRPSSFiltreTrie, rpss);

            Assert.True(FinessFileProcessor.FilterEsmsFinessRecords());

            Assert.Equal(rpss, File.ReadAllLines(Moteur.FichierRPSSFiltreTrieESMS));
            Assert.Equal(2, Moteur.FinessEHPAPaprica.Count);
            Assert.Equal(1, Moteur.FinessEHPAPaprica["111111111"]);
            Assert.Equal(2, Moteur.FinessEHPAPaprica["222222222"]);
            // No ESMS FINESS was found, so the flag stays false and the establishment table is
            // empty.
            Assert.False(Moteur.BoolPresenceFinessESMS);
            Assert.Empty(Moteur.FinessESMSEtab);
        }
    }
}
