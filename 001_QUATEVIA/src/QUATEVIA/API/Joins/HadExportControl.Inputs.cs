/*
 * Loads line-based export files into typed record arrays and derives three joined collections from
 * them. Initialize drives the process: it parses the billing, summary and diagnosis files, builds
 * the unit-stay, episode and stay collections from those arrays, then reads the error segments.
 * Each step runs only while its target collection is still null, so collections assigned
 * beforehand are kept. File paths are read from the properties at the moment each file is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Dossiers;
using Procedures;
using Movements;
using Outcomes;
using Records;
using Records.Episode;
using Records.UnitStay;

namespace QUATEVIA.API.Joins
{
    /// <summary>
    /// DGF
    /// </summary>
    public partial class HadExportControl : IHadController
    {

        public string Finess { get { return finess; } set { finess = value; } }
        public Int32 Period { get { return period; } set { period = value; } }
        public Int32 Year { get { return year; } set { year = value; } }

        /// <summary>
        /// Setting this to true before Initialize skips every load and build step.
        /// </summary>
        public Boolean IsInitialized { get { return isInitialized; } set { isInitialized = value; } }

        public String RapssFile { get { return rapssFile; } set { rapssFile = value; } }
        public String TraFile { get { return traFile; } set { traFile = value; } }
        public String AnoFile { get { return anoFile; } set { anoFile = value; } }
        public String LegFile { get { return legFile; } set { legFile = value; } }
        public String ResultFile { get { return resultFile; } set { resultFile = value; } }

        /// <summary>
        /// For each group of billing records, keeps only the record with the group's highest
        /// sequence: the group maxima are joined back onto the billing records and non-matching
        /// rows are filtered out. The survivors are then joined with diagnosis records by sub-stay,
        /// so traRecords and rapssRecords must already be loaded.
        /// </summary>
        private void BuildSummaries()
        {
            IEnumerable<Pair<int, int>> t_max =
                traRecords
                .GroupBy(SelectStayOrder)
                .Select(MaxSequenceByGroup);

            var t_rows =
                traRecords
                .Join(t_max, SelectStayNumber, GetSequenceMax, PairBillingWithMax)
                .Where(MatchesSequenceMax)
                .Select(ToStayRow);

            unitStayRecords =
                t_rows
                .Join(rapssRecords, GetStayRowKey, SelectSubStayId, PairStayRowWithDetail)
                .Where(MatchesSubStay)
                .Select(ToHadRecord)
                .ToArray();
        }

        /// <summary>
        /// Applies the same group-maximum filtering to diagnosis records, then joins the result
        /// with billing records and keeps pairs that match on sequence.
        /// </summary>
        private void BuildTallies()
        {
            IEnumerable<GroupMaxRow<int, string, string>> t_groups =
                rapssRecords
                .GroupBy(ToDetailKey)
                .Select(ToGroupMaxRow);

            var t_stays =
                rapssRecords
                .Join(t_groups, SelectDetailId, GetGroupNumber, PairDetailWithGroup)
                .Where(MatchesGroupKey)
                .Select(ToStaySummary);

            episodeRecords =
                t_stays
                .Join(traRecords, GetStayNumber, GetUnitCode, PairStayWithMovement)
                .Where(MatchesSequence)
                .Select(ToHadRow)
                .ToArray();
        }

        private void BuildOutcomes()
        {
            var t_rows =
                traRecords
                .Join(rapssRecords, GetMovementUnit, GetLineIndex, PairMovementWithLine)
                .Where(MatchesEntryDate)
                .Select(ToWideRow);

            // The join yields one detail per matching pair; results are sorted by stay detail
            // number, then by sequence within a stay.
            stayRecords =
                t_rows
                .Join(anoRecords, GetWideStayNumber, GetTransferOrder, ToStayDetail)
                .OrderBy(GetStayDetailNumber)
                .ThenBy(GetDetailSequence)
                .ToArray();
        }

        private void LoadRecords()
        {
            string[] t_lines = File.ReadAllLines(LegFile, Encoding.Default);
            IEnumerable<FileLine<string, string[]>> t_leg = t_lines.Select(SplitKeyValues);
            foreach (FileLine<string, string[]> t_l in t_leg)
            {
                // Each key must be at least 28 characters long, because characters 15–19 and 20–27
                // are read as integers; a shorter key or non-numeric text throws.
                int t_RSS = Convert.ToInt32(t_l.ID.Substring(15, 5));
                int t_Qte = Convert.ToInt32(t_l.ID.Substring(20, 8));
                // Adds one HeaderRecord per value, each carrying the two numbers parsed from the
                // key; an entry with no values adds nothing.
                foreach (string t_LOL in t_l.LOF)
                {
                    errorSegments.Add(new HeaderRecord
                    {
                        Kind = t_RSS,
                        Version = t_Qte,
                        Title = t_LOL.Trim()
                    });
                }
            }
        }

        private void Initialize()
        {
            // Runs on every call, including calls where initialization is skipped.
            BillingRecord.Reset();
            if (!isInitialized)
            {
                if (traRecords == null)
                {
                    string[] t_tra = File.ReadAllLines(TraFile, Encoding.Default);
                    // OfType keeps only non-null BillingRecord results, so a line whose parse
                    // result is null is left out of the array.
                    traRecords = t_tra.Select(ParseTraLine).OfType<BillingRecord>().ToArray();
                }
                if (anoRecords == null)
                {
                    string[] t_ano = File.ReadAllLines(AnoFile, Encoding.Default);
                    anoRecords = t_ano.Select(ParseAnoLine).OfType<SummaryRecord>().ToArray();
                }
                if (rapssRecords == null)
                {
                    string[] t_et = File.ReadAllLines(RapssFile, Encoding.Default);
                    rapssRecords = t_et.Select(ParseRapssLine).OfType<DiagnosisRecord>().ToArray();
                }
                // The build steps follow the three loads because they join those arrays;
                // BuildOutcomes also needs anoRecords.
                if (unitStayRecords == null)
                {
                    BuildSummaries();
                }
                if (episodeRecords == null)
                {
                    BuildTallies();
                }
                if (stayRecords == null)
                {
                    BuildOutcomes();
                }
                if (errorSegments == null)
                {
                    // The list must exist before LoadRecords runs, because LoadRecords adds to it.
                    errorSegments = new List<HeaderRecord>();
                    LoadRecords();
                }
                // Set only after every step succeeds. If a step throws, the flag stays false, and
                // a later call redoes only the collections that are still null.
                isInitialized = true;
            }
        }
    }
}
