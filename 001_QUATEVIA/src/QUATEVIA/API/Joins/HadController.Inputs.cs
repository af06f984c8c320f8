/*
 * Holds the input file paths, period settings and the steps that turn parsed record arrays into
 * output arrays. Each build step reads the shared traRecords, rapssRecords or anoRecords fields
 * and stores its result in supplementRecords, transferRecords or mainRecords, so those arrays must
 * be filled before the step runs. The steps chain LINQ inner joins, so a row with no matching key
 * on the other side is dropped, and a key that matches several rows yields one pair per match.
 * ParseLegFile reads LegFile separately and appends one ActRecord per note to errorSegments.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Movements;
using Records.Act;
using Records.Extension;
using Records.Procedure;
using Records.Reimbursement;
using Records.Supplement;
using Records.Transfer;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Each property here only reads or writes its backing field, with no checks, so a null or
        /// empty path stays unnoticed until a file is opened.
        /// </summary>
        public string Finess
        {
            get { return finess; }
            set { finess = value; }
        }

        public int Period
        {
            get { return period; }
            set { period = value; }
        }

        public int Year
        {
            get { return year; }
            set { year = value; }
        }

        public bool IsInitialized
        {
            get { return isInitialized; }
            set { isInitialized = value; }
        }

        public string RapssFile
        {
            get { return rapssFile; }
            set { rapssFile = value; }
        }

        public string TraFile
        {
            get { return traFile; }
            set { traFile = value; }
        }

        public string AnoFile
        {
            get { return anoFile; }
            set { anoFile = value; }
        }

        public string LegFile
        {
            get { return legFile; }
            set { legFile = value; }
        }

        public string ResultFile
        {
            get { return resultFile; }
            set { resultFile = value; }
        }

        private void BuildRecords()
        {
            ReimbursementRecord[] source = traRecords;
            // Each group of traRecords sharing a ReadPrimaryKey value is reduced to one value by
            // BuildGroupMax. The rows are then joined back against those values so that
            // IsSequenceEnd can test each row against the value for its group.
            var groupMaxima = source.GroupBy(item => ReadPrimaryKey(item))
                .Select(group => BuildGroupMax(group));
            ReimbursementRecord[] allItems = traRecords;
            var summaries = allItems
                .Join(groupMaxima, item => ReadGroupKey(item), max => ReadGroupMax(max),
                    (item, max) => PairWithSequence(item, max))
                .Where(pair => IsSequenceEnd(pair))
                .Select(pair => ToSummary(pair));
            ProcedureRecord[] entries = rapssRecords;
            // Only summaries whose ReadSummaryId matches a rapssRecords ReadEntrySequence go on.
            // IsSequenceOfSub then filters those pairs.
            var records = summaries
                .Join(entries, summary => ReadSummaryId(summary), entry => ReadEntrySequence(entry),
                    (summary, entry) => PairWithEntry(summary, entry))
                .Where(pair => IsSequenceOfSub(pair))
                .Select(pair => BuildSequenceRecord(pair));

            // The queries are deferred. ToArray runs them here against the current traRecords and
            // rapssRecords arrays.
            supplementRecords = records.ToArray();
        }

        private void BuildSecondaryRecords()
        {
            ProcedureRecord[] source = rapssRecords;
            // The rapssRecords rows are grouped by EntryKeyPair and joined back to the same array.
            // Each row is thereby paired with its group before IsNameGroupMatch filters it.
            var codeGroups = source.GroupBy(entry => EntryKeyPair(entry))
                .Select(group => BuildCodeGroup(group));
            ProcedureRecord[] allEntries = rapssRecords;
            var flatRecords = allEntries
                .Join(codeGroups, entry => ReadEntrySequenceKey(entry), codeGroup => ReadNameGroupEnt(codeGroup),
                    (entry, codeGroup) => PairWithNameGroup(entry, codeGroup))
                .Where(pair => IsNameGroupMatch(pair))
                .Select(pair => ToFlatRecord(pair));
            ReimbursementRecord[] allItems = traRecords;
            // Flat records are matched to traRecords by comparing ReadFlatEnt with ReadItemAmount,
            // and IsFlatSousSeqMatch filters the pairs. transferRecords therefore depends on both
            // input arrays.
            var results = flatRecords
                .Join(allItems, flat => ReadFlatEnt(flat), item => ReadItemAmount(item),
                    (flat, item) => PairWithFlat(flat, item))
                .Where(pair => IsFlatSousSeqMatch(pair))
                .Select(pair => BuildResultRecord(pair));

            transferRecords = results.ToArray();
        }

        private void LoadOrderedRows()
        {
            ReimbursementRecord[] allItems = traRecords;
            ProcedureRecord[] allEntries = rapssRecords;

            var combined = allItems
                .Join(allEntries, item => ReadAmountKey(item), entry => ReadProcedureSequence(entry),
                    (item, entry) => PairWithProcedure(item, entry))
                .Where(pair => IsTotalSeverityMatch(pair))
                .Select(pair => BuildCombinedRecord(pair));

            SummaryRecord[] summaries = anoRecords;
            // This join has no filter, so a combined record matching two anoRecords rows yields
            // two output rows.
            var outputs = combined
                .Join(summaries, record => ReadCombinedEnt(record), summary => ReadSummarySequence(summary),
                    (record, summary) => BuildOutputRecord(record, summary));

            // OrderBy is stable, so rows with equal Sequence and Amount keep their join order.
            mainRecords = outputs
                .OrderBy(output => ReadOutputSequence(output))
                .ThenBy(output => ReadOutputAmount(output))
                .ToArray();
        }

        private void ParseLegFile()
        {
            // Every line goes through SplitLine, and its ID must be at least 33 characters long,
            // or Substring throws ArgumentOutOfRangeException.
            string[] lines = File.ReadAllLines(LegFile, Encoding.Default);
            var fileLines = lines.Select(line => SplitLine(line));
            foreach (var fileLine in fileLines)
            {
                // Fields start at offset 15 of the ID: 5 digits at 15, 5 digits at 20, 4
                // characters at 25 and 4 at 29. For example, "00012" converts to 12, while
                // non-digit text makes Convert.ToInt32 throw FormatException.
                int sequence = Convert.ToInt32(fileLine.ID.Substring(0 + 15, 5));
                int rank = Convert.ToInt32(fileLine.ID.Substring(5 + 15, 5));
                string actCode = fileLine.ID.Substring(10 + 15, 4);
                string phase = fileLine.ID.Substring(14 + 15, 4);

                // Each note becomes its own ActRecord with the same keys, and a line with no notes
                // adds nothing. errorSegments is not cleared here, so earlier entries remain.
                foreach (var note in fileLine.LOF)
                {
                    errorSegments.Add(new ActRecord
                    {
                        Sequence = sequence,
                        Rank = rank,
                        Code = actCode,
                        Phase = phase,
                        Note = note.Trim()
                    });
                }
            }
        }
    }
}
