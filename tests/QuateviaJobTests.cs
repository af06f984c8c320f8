using System;
using System.IO;
using QUATEVIA.API.Joins;
using Xunit;
using static Tests.Inputs;

namespace Tests
{
    /// <summary>
    /// The two jobs of part 001, run through IHadController.Process on files the tests write.
    /// With the hidden-string stand-in every anomaly code reads "_key", and a RAPSS rewrite that
    /// reaches the hidden cut-off date throws FormatException once the reports are written.
    /// </summary>
    public class QuateviaJobTests
    {
        private const string LegLine = "XXXXXXXXXXXXXXX000030000200020002_LEG";

        [Fact]
        public void HadController_2010Period1_WritesSummaryReport()
        {
            string dir = NewFolder();
            IHadController control = Setup(new HadController(), dir, 2010, 1,
                new[] { HadTra("15022010") }, new[] { HadRapss() }, new[] { Ano("00003") }, new[] { LegLine });

            Assert.Throws<FormatException>(() => control.Process());

            Assert.Equal(new[] { "123456789;01;2010;00003;00002;2;_1606;LEG" }, File.ReadAllLines(control.ResultFile));
            Assert.Equal(new[] { "123456789;01;2010;ENT000001;0002;0002;2;_1606;LEG" }, File.ReadAllLines(control.ResultFile + "2"));
        }

        [Fact]
        public void HadController_OtherPeriod_WritesDetailedReport()
        {
            string dir = NewFolder();
            IHadController control = Setup(new HadController(), dir, 2010, 3,
                new[] { HadTra("15042010") }, new[] { HadRapss() }, new[] { Ano("00003") }, new string[0]);

            Assert.Throws<FormatException>(() => control.Process());

            Assert.Equal(new[] { "123456789;03;2010;00003;00002;0002;0002;1;_1606" }, File.ReadAllLines(control.ResultFile));
            Assert.Equal(new[] { "123456789;03;2010;ENT000001;FAC000001;0002;0002;1;_1606" }, File.ReadAllLines(control.ResultFile + "2"));
        }

        [Fact]
        public void HadExportControl_WritesBothAnomalyFiles()
        {
            string dir = NewFolder();
            IHadController control = Setup(new HadExportControl(), dir, 2012, 1,
                new[] { ExportTra("15022012") }, new[] { ExportRapss() }, new[] { Ano("33333") }, new[] { "XXXXXXXXXXXXXXX33333      -1_LEG" });

            Assert.Throws<FormatException>(() => control.Process());

            Assert.Equal(new[] { "123456789;01;2012;33333;0002;0002;2;_624;LEG" }, File.ReadAllLines(control.ResultFile));
            Assert.Equal(new[] { "123456789;01;2012;HAD00000000000000001;0002;0002;2;_624;LEG" }, File.ReadAllLines(control.ResultFile + "2"));
            Assert.True(File.Exists(control.RapssFile + "2"));
        }

        /// <summary>
        /// Input with no anomaly runs to the end: the reports are empty and the new RAPSS is a
        /// copy of the given one beside it, which is left as it was. A line of the wrong length
        /// is skipped.
        /// </summary>
        [Fact]
        public void InputWithoutAnomaly_CopiesRapssAndSkipsWrongLengthLines()
        {
            string dir = NewFolder();
            IHadController had = Setup(new HadController(), dir, 2010, 1,
                new[] { HadTra("25012010").Substring(1), HadTra("25012010") }, new[] { HadRapss() }, new[] { Ano("00003") }, new string[0]);
            had.Process();
            Assert.Empty(File.ReadAllLines(had.ResultFile));
            Assert.Equal(new[] { HadRapss() }, File.ReadAllLines(had.RapssFile + "2"));
            Assert.Equal(new[] { HadRapss() }, File.ReadAllLines(had.RapssFile));

            dir = NewFolder();
            IHadController export = Setup(new HadExportControl(), dir, 2012, 1,
                new[] { ExportTra("25012012") }, new[] { ExportRapss() }, new[] { Ano("33333"), Ano("33333").Substring(1) }, new string[0]);
            export.Process();
            Assert.Empty(File.ReadAllLines(export.ResultFile));
            Assert.Equal(new[] { ExportRapss() }, File.ReadAllLines(export.RapssFile + "2"));
        }

        /// <summary>
        /// Two equal TRA lines make one stay key twice: the duplicate check reports it once, and
        /// each code shows once in the report line however many joined rows carry it.
        /// </summary>
        [Fact]
        public void DuplicateStayKey_GivesItsAnomalyOnce()
        {
            string dir = NewFolder();
            IHadController control = Setup(new HadController(), dir, 2010, 1,
                new[] { HadTra("25012010"), HadTra("25012010") }, new[] { HadRapss() }, new[] { Ano("00003") }, new string[0]);

            Assert.Throws<FormatException>(() => control.Process());

            Assert.Equal(new[] { "123456789;01;2010;00003;00002;3;_1162;_1174;_1900" }, File.ReadAllLines(control.ResultFile));
        }

        /// <summary>
        /// The summary line's index sits in its own slot after the 17-character reference.
        /// </summary>
        [Fact]
        public void SummaryLine_ReadsIndexAfterReference()
        {
            var record = Movements.SummaryRecord.Parse(Line(220, (30, "ANO000001"), (39, "REFERENCE00000012"), (56, "00042"), (61, "00003")));
            Assert.Equal("REFERENCE00000012", record.Reference);
            Assert.Equal(42, record.Index);
            Assert.Equal(3, record.Sequence);
        }

        [Fact]
        public void MissingInputFile_Throws()
        {
            foreach (IHadController control in new IHadController[] { new HadController(), new HadExportControl() })
            {
                string dir = NewFolder();
                Setup(control, dir, 2010, 1, new[] { HadTra("25012010") }, new[] { HadRapss() }, new[] { Ano("00003") }, new string[0]);
                control.AnoFile = Path.Combine(dir, "missing");
                var error = Assert.Throws<FileNotFoundException>(() => control.Process());
                Assert.Equal(control.AnoFile, error.FileName);
            }
        }
    }
}
