/*
 * Loads input records from four files into shared fields and runs a fixed series of checks over
 * them. Each check appends ActRecord entries to errorSegments. EnsureDataLoaded must run before
 * RunAllRecordBuilders, because every builder shown reads mainRecords and appends to
 * errorSegments, and both start out null. Four of the builders join mainRecords with
 * supplementRecords on a key and keep the pairs whose predicate reports a change. Two others
 * filter mainRecords alone.
 */
namespace QUATEVIA.API.Joins
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.IO;
    using Records.Act;
    using Records.Reimbursement;
    using Records.Procedure;
    using Movements;

    public partial class HadController : IHadController
    {
        /// <summary>
        /// Fills the record fields once per instance. Later calls skip the loading block but still
        /// run the reset first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnsureDataLoaded()
        {
            // Runs on every call, before the isInitialized test, so it is not limited to the first
            // load.
            ReimbursementRecord.Reset();
            // isInitialized is set only after every step succeeds. If a read throws, the next call
            // retries and reloads just the fields still null; fields already assigned are kept.
            if (!isInitialized) {
                // ReadAllLines reads the whole file before parsing. OfType drops nulls and any
                // parsed value of another type, so lines the parser rejects leave no gap in the
                // array. ToArray parses each line exactly once.
                if (traRecords == null) { traRecords = File.ReadAllLines(TraFile, Encoding.Default).Select(data => ParseTraLine(data)).OfType<ReimbursementRecord>().ToArray(); }
                if (anoRecords == null) { anoRecords = File.ReadAllLines(AnoFile, Encoding.Default).Select(data => ParseAnoLine(data)).OfType<SummaryRecord>().ToArray(); }
                if (rapssRecords == null) { rapssRecords = File.ReadAllLines(RapssFile, Encoding.Default).Select(data => ParseRapssLine(data)).OfType<ProcedureRecord>().ToArray(); }
                // The three file arrays are assigned before this point, so the derived steps
                // always run after them.
                if (supplementRecords == null) { BuildRecords(); }
                if (transferRecords == null) { BuildSecondaryRecords(); }
                if (mainRecords == null) { LoadOrderedRows(); }
                // The list is created before ParseLegFile runs, so anything added during the parse
                // lands in the same list the builders append to later.
                if (errorSegments == null) { errorSegments = new List<ActRecord>(); ParseLegFile(); }
                isInitialized = true;
            }
        }

        /// <summary>
        /// Checks the paths in a fixed order: Rapss, Tra, Leg, then Ano. Only the first missing or
        /// blank path is reported, with that path as the exception's FileName.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ValidateInputFiles()
        {
            #region Body
            try
            {
                if (string.IsNullOrEmpty(RapssFile) || !File.Exists(RapssFile)) { throw new FileNotFoundException(StringTable.GetString(930), RapssFile); }
                if (string.IsNullOrEmpty(TraFile) || !File.Exists(TraFile)) { throw new FileNotFoundException(StringTable.GetString(982), TraFile); }
                if (string.IsNullOrEmpty(LegFile) || !File.Exists(LegFile)) { throw new FileNotFoundException(StringTable.GetString(1030), LegFile); }
                if (string.IsNullOrEmpty(AnoFile) || !File.Exists(AnoFile)) { throw new FileNotFoundException(StringTable.GetString(1078), AnoFile); }
            }
            catch (Exception exe)
            {
                // A bare throw rethrows the original exception with its stack trace unchanged.
                throw;
            }
            #endregion
        }

        /// <summary>
        /// The first four calls join on different keys of the same two collections. A main record
        /// can therefore produce up to four entries from that group alone.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunAllRecordBuilders()
        {
            #region Body
            try
            {
                // Each builder appends to errorSegments, so this call order is the order of the final
                // entries.
                AppendStartUnitChanges();
                AppendEndUnitChanges();
                AppendSlotCodeChanges();
                AppendTargetCodeChanges();
                CollectOriginCodeChanges();
                CollectEndDateChanges();
                CollectDestinationChanges();
                BuildGroupedRows();
                CollectDoubledStayUnits();
                CollectUnsettledDates();
                CollectPeriodYearMatches();
                CollectPrimaryLookupIssues();
                AppendFilteredSourceItems();
                CollectSecondaryLookupMatches();
                CollectSecondaryLookupGaps();
                BuildOwnerChangeRows();
                BuildPendingMatchRows();

                BuildPendingStatusRows();
                BuildEntityStatusRows();
                CollectSecondaryLookupIssues();
                AppendAlternateFilteredItems();
                CollectMatchingCloseDates();
                FlagDateBoundaryIssues();
                CollectPrimaryLookupMismatches();
            }
            catch (Exception exe)
            {
                // Rethrows unchanged, so a failing builder stops the calls after it, and entries
                // already appended stay in errorSegments.
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Adds one entry, built by BuildRecordCode1606, for each main record that
        /// HasEndDateAfterPeriod accepts. Entries keep the order of mainRecords.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendFilteredSourceItems()
        {
            #region Body
            try
            {
                // The query is deferred; AddRange enumerates it once, calling BuildRecordCode1606 only
                // for records that pass the filter.
                var selected = from n in mainRecords
                               where HasEndDateAfterPeriod(n)
                               select BuildRecordCode1606(n);
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Same shape as AppendFilteredSourceItems, but uses HasAltEndDateAfterPeriod and
        /// BuildRecordCode1618.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendAlternateFilteredItems()
        {
            #region Body
            try
            {
                var selected = from n in mainRecords
                               where HasAltEndDateAfterPeriod(n)
                               select BuildRecordCode1618(n);
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Pairs main and supplement records whose keys match, then keeps the pairs where the start
        /// unit changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendStartUnitChanges()
        {
            #region Body
            try
            {
                // This is an inner join, so a main record with no matching supplement key yields
                // nothing. If one main record matches two supplement records, both pairs are
                // tested and up to two entries are added. Results follow mainRecords order, then
                // supplement order within each match.
                var selected = from n in mainRecords
                               join linked in supplementRecords on GetRecordKey2(n) equals GetLinkedRecordKey(linked)
                               select MakeRecordPair(n, linked) into pair
                               where HasChangedStartUnit(pair)
                               select BuildPairRecordCode1630(pair);
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Same pattern as AppendStartUnitChanges, keyed on the record-count accessors and tested
        /// for a changed end unit.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendEndUnitChanges()
        {
            #region Body
            try
            {
                // MakeCountPair matches this join's key accessors, just as each of the other joins
                // uses its own Make*Pair.
                var selected = from n in mainRecords
                               join linked in supplementRecords on GetRecordCount(n) equals GetLinkedRecordCount(linked)
                               select MakeCountPair(n, linked) into pair
                               where HasChangedEndUnit(pair)
                               select BuildPairRecordCode1642(pair);
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Same join-and-filter pattern, keyed on the total accessors and tested with
        /// HasChangedSlotCode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendSlotCodeChanges()
        {
            #region Body
            try
            {
                var selected = from n in mainRecords
                               join linked in supplementRecords on GetRecordTotal(n) equals GetLinkedRecordTotal(linked)
                               select MakeTotalPair(n, linked) into pair
                               where HasChangedSlotCode(pair)
                               select BuildPairRecordCode1654(pair);
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
        /// <summary>
        /// Same join-and-filter pattern, keyed on the serial accessors and tested with
        /// HasChangedTargetCode.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendTargetCodeChanges()
        {
            #region Body
            try
            {
                var selected = from n in mainRecords
                               join linked in supplementRecords on GetRecordSerial(n) equals GetLinkedRecordSerial(linked)
                               select MakeSerialPair(n, linked) into pair
                               where HasChangedTargetCode(pair)
                               select BuildPairRecordCode1666(pair);
                // Nothing is built until AddRange enumerates the query, so the join runs over
                // whatever supplementRecords holds at that moment.
                errorSegments.AddRange(selected);
            }
            catch (Exception exe)
            {
                throw;
            }
            #endregion
        }
    }
}
