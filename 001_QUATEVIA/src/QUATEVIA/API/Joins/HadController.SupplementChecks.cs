/*
 * Cross-checks main records against their supplement records and appends an error segment for each
 * pair that breaks a rule. All seven collectors run the same pipeline: an inner join pairs each
 * main record with the supplements whose key matches, a predicate keeps only the offending pairs,
 * and a builder turns each kept pair into a segment added to the shared errorSegments collection.
 * The collectors differ only in the key selectors, pair builder, test and segment builder they
 * plug in. Each reads mainRecords and supplementRecords when it runs, so both must be set before
 * any collector is called, since Join throws on a null source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Records.Act;
using Records.Extension;
using Records.Supplement;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// NoInlining stops the JIT from inlining this method, so it keeps its own frame in stack
        /// traces; the same applies to every collector below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectOriginCodeChanges()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                // Join hashes the supplements by GetLinkedRecordSequence and walks the main
                // records in order, so pairs come out in main-record order. A main record whose
                // key matches two supplements yields two pairs and can add two segments, while
                // records with no match or a null key add nothing. AddRange runs the whole query
                // at once.
                errorSegments.AddRange(records.Join(supplements, GetRecordSequence, GetLinkedRecordSequence, MakeSequencePair)
                    .Where(HasChangedOriginCode)
                    .Select(BuildPairRecordCode1678));
            }
            catch
            {
                // The bare rethrow passes any exception from the selectors, tests or builders up
                // unchanged, keeping its original stack trace.
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectEndDateChanges()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                // Pairs here are matched on index keys rather than sequence keys, so a main record
                // can pair with different supplements than in the other collectors.
                errorSegments.AddRange(records.Join(supplements, GetRecordIndex, GetLinkedRecordIndex, MakeIndexPair)
                    .Where(HasChangedEndDate)
                    .Select(BuildPairRecordCode1690));
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectDestinationChanges()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                errorSegments.AddRange(records.Join(supplements, GetRecordOrdinal, GetLinkedRecordOrdinal, MakeOrdinalPair)
                    .Where(HasChangedDestination)
                    .Select(BuildPairRecordCode1702));
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectDoubledStayUnits()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                errorSegments.AddRange(records.Join(supplements, GetRecordNumber, GetLinkedRecordNumber, MakeNumberPair)
                    .Where(HasDoubledStayUnit)
                    .Select(BuildPairRecordCode1714));
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectUnsettledDates()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                errorSegments.AddRange(records.Join(supplements, GetRecordCode, GetLinkedRecordCode, CreateRecordPair)
                    .Where(HasUnsettledDate)
                    .Select(BuildResultAlpha));
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectMatchingCloseDates()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                errorSegments.AddRange(records.Join(supplements, GetRecordKey, GetReferenceKey, CreateRecordPairCopy)
                    .Where(HasMatchingCloseDate)
                    .Select(BuildResultBeta));
            }
            catch
            {
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CollectPeriodYearMatches()
        {
            try
            {
                var records = mainRecords;
                var supplements = supplementRecords;
                errorSegments.AddRange(records.Join(supplements, ReadRecordKey, ReadReferenceKey, CreateRecordPairFromSource)
                    .Where(MatchesPeriodYear)
                    .Select(BuildResultGamma));
            }
            catch
            {
                throw;
            }
        }
    }
}
