/*
 * Builds fixed-width test lines by laying text over a run of spaces and gives each run a fresh
 * temporary folder. It also points a control at four input files written there. Setup is what the
 * job tests call, and the layout helpers supply the lines it writes.
 */
using System;
using System.IO;
using QUATEVIA.API.Joins;

namespace Tests
{
    /// <summary>
    /// Fixed-width input lines and a temporary folder for the runs of part 001.
    /// </summary>
    internal static class Inputs
    {
        /// <summary>A line of spaces of the given length holding each (offset, text) field.</summary>
        public static string Line(int length, params (int Offset, string Text)[] fields)
        {
            // Fields are laid down in argument order, so a later field overwrites an earlier one
            // where they overlap, and a field running past the length throws
            // ArgumentOutOfRangeException. Line(6, (1, "ab")) gives " ab   ".
            char[] chars = new string(' ', length).ToCharArray();
            foreach (var field in fields)
                field.Text.CopyTo(0, chars, field.Offset, field.Text.Length);
            return new string(chars);
        }

        public static string NewFolder()
        {
            // A GUID in N format is 32 hex digits without hyphens, so each call gets a new folder.
            // Folders are not removed afterwards.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes the four input files into dir and points the control at them.</summary>
        public static T Setup<T>(T control, string dir, int year, int period, string[] tra, string[] rapss, string[] ano, string[] leg) where T : IHadController
        {
            control.Finess = "123456789";
            control.Year = year;
            control.Period = period;
            control.TraFile = Write(dir, "tra", tra);
            control.RapssFile = Write(dir, "rapss", rapss);
            control.AnoFile = Write(dir, "ano", ano);
            control.LegFile = Write(dir, "leg", leg);
            // The result path shares the folder, so the outputs named with a trailing 2 also land
            // beside the inputs.
            control.ResultFile = Path.Combine(dir, "result");
            return control;
        }

        private static string Write(string dir, string name, string[] lines)
        {
            string path = Path.Combine(dir, name);
            // An empty array still creates an empty file, so Process finds the file rather than
            // throwing FileNotFoundException.
            File.WriteAllLines(path, lines);
            return path;
        }

        // HadController layouts: one stay 00003, billing sequence 00002, sequence 0002/0002.
        public static string HadTra(string exitDate) => Line(117, (0, "ENT000001"), (9, "FAC000001"), (18, "00003"), (23, "00002"), (28, "0002"), (32, "0002"),
            (36, "IPP1"), (56, "01011980"), (64, "01012010"), (72, "8"), (74, exitDate), (82, "8"), (84, "01012010"), (92, "20012010"), (100, "01012010"), (108, "20012010"), (116, "1"));

        public static string HadRapss() => Line(142, (21, "00003"), (26, "00001"), (39, "1"), (69, "0002"), (88, "01"), (90, "02"), (102, "003"), (105, "DP0001"), (113, "AVQ001"), (119, "0002"));

        /// <summary>
        /// The stay at offset 61 must equal the stay in the TRA layout, 00003 or 33333. The index
        /// at 56 is read after a 17-character reference slot that "REF" only partly fills.
        /// </summary>
        public static string Ano(string stay) => Line(220, (30, "ANO000001"), (39, "REF"), (56, "00001"), (61, stay));

        // HadExportControl layouts: one stay 33333, sequence 0002/0002.
        public static string ExportTra(string exitDate) => Line(114, (0, "HAD00000000000000001"), (20, "33333"), (25, "0002"), (29, "0002"), (33, "IPP1"),
            (53, "01011980"), (61, "01012012"), (69, "8"), (71, exitDate), (79, "8"), (81, "01012012"), (89, "20012012"), (97, "01012012"), (105, "20012012"), (113, "1"));

        public static string ExportRapss() => Line(150, (21, "33333"), (32, "1"), (62, "0002"), (81, "01"), (83, "02"), (95, "003"), (108, "AVQ001"), (114, "0002"), (137, "DP0001"));
    }
}
