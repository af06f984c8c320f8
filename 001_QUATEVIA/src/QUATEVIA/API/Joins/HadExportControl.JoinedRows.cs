/*
 * Eight methods compare stay records against unit stay records with the same pipeline, each using
 * its own key selectors, pair builder, filter and projection. Each method joins the two
 * collections on equal keys, keeps the pairs its predicate accepts, turns each kept pair into an
 * item and appends it to the shared errorSegments list. No method here clears that list, so it
 * collects the output of every call, and calling a method twice adds its items twice. Output order
 * follows stayRecords, then the order of the matching unit stay records.
 */
using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendUnitDifferences()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            // This is an inner join. A stay record with no unit stay record of equal position is
            // dropped. A row matching several entries yields one pair per match, so duplicate keys
            // multiply output lines. Keys are compared with default equality.
            var s = c.Join(w, p => GetDetailPosition(p), 
                p => GetProgramPosition(p), (p, q) => PairDetailWithProgramLink(p, q));
            // Nothing is compared until AddRange enumerates this query. Example: stay keys 1, 1
            // and 2 joined with unit keys 1 and 3 give two pairs, both using the single unit
            // record with key 1. Keys 2 and 3 produce nothing, and only the pairs that pass
            // DiffersInUnit become items.
            var a = s.Where(r => DiffersInUnit(r))
                .Select(t => CreateItemFromDetailPair(t));
            // New items go after whatever this or the other methods have already added.
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPrimaryKeyChanges()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            // Enumerable.Join never matches null keys, so a record whose location key is null on
            // either side is left out.
            var s = c.Join(w, p => GetDetailLocation(p),
                p => GetProgramLocation(p), (p, q) => CreatePrimaryKeyPair(p, q));
            var a = s.Where(r => IsPrimaryKeyChanged(r))
                .Select(t => BuildPrimaryKeyRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendSecondaryKeyChanges()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            // Each side is keyed by a different selector, GetSequenceForPrimary for stay records
            // and GetQuantityForPrimary for unit stay records. A pair forms only when these two
            // values are equal under default equality.
            var s = c.Join(w, p => GetSequenceForPrimary(p),
                p => GetQuantityForPrimary(p), (p, q) => CreateSecondaryKeyPair(p, q));
            var a = s.Where(r => IsSecondaryKeyChanged(r))
                .Select(t => BuildSecondaryKeyRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendTertiaryCodeChanges()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            // Join builds a lookup over unitStayRecords on each call and then streams stayRecords
            // through it, so every call walks both collections again.
            var s = c.Join(w, p => GetSequenceForSecondary(p),
                p => GetQuantityForSecondary(p), (p, q) => CreateTertiaryCodePair(p, q));
            var a = s.Where(r => IsTertiaryCodeChanged(r))
                .Select(t => BuildTertiaryCodeRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendEndDateChanges()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            var s = c.Join(w, p => GetSequenceForTertiary(p),
                p => GetQuantityForTertiary(p), (p, q) => CreateEndDatePair(p, q));
            // Pairs rejected by HasValidEndDateChanged are dropped and produce no output.
            var a = s.Where(r => HasValidEndDateChanged(r))
                .Select(t => BuildEndDateRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendDestinationChanges()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            // A null key from GetSequenceForEndDate or GetQuantityForEndDate matches nothing.
            var s = c.Join(w, p => GetSequenceForEndDate(p),
                p => GetQuantityForEndDate(p), (p, q) => CreateDestinationPair(p, q));
            var a = s.Where(r => HasValidDestinationChanged(r))
                .Select(t => BuildDestinationRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPendingOpenDates()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            var s = c.Join(w, p => GetSequenceForDestination(p),
                p => GetQuantityForDestination(p), (p, q) => CreateOpenDatePair(p, q));
            // Only pairs accepted by IsPendingWithOpenDate reach BuildOpenDateRecord.
            var a = s.Where(r => IsPendingWithOpenDate(r))
                .Select(t => BuildOpenDateRecord(t));
            errorSegments.AddRange(a);
            } catch { throw; }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendActiveDateMatches()
        {
        	try {
            var c = stayRecords;
            var w = unitStayRecords;
            var s = c.Join(w, p => GetSequenceForOpenDate(p),
                p => GetQuantityForOpenDate(p), (p, q) => CreateActiveDatePair(p, q));
            // Pairs accepted by IsActiveWithMatchingDate are projected by BuildActiveDateRecord.
            var a = s.Where(r => IsActiveWithMatchingDate(r))
                .Select(t => BuildActiveDateRecord(t));
            // These items go after those added by any earlier calls, so the list's order depends
            // on the order in which the methods are called.
            errorSegments.AddRange(a);
            } catch { throw; }
        }
    }
}
