/*
 * Compares stay records with unit-stay reference records matched on Sequence, and turns each
 * mismatch into a HeaderRecord. Each check has a pair factory, a predicate that decides whether a
 * matched pair is an anomaly, a builder that makes the record, and two key selectors that both
 * return Sequence. One check works differently: it groups stays by Sequence and Age and reports
 * every group holding more than one stay. All members are static and keep no state of their own,
 * so they can be passed as delegates and called in any order.
 */
using System;
using System.Linq;
using System.Text;
using QUATEVIA.API.PP.COMMUN;
using Outcomes;
using Records;
using Records.UnitStay;


namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        /// <summary>
        /// Each check is a join of stays to references on StayRecord.Sequence =
        /// UnitStayRecord.Sequence, then a predicate over the joined pair, then a record
        /// builder. These pair factories serve as the join result selectors.
        /// </summary>
        private static JoinedPair<StayRecord, UnitStayRecord> CreatePrimaryKeyPair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Flags the pair when pair.a.PostalCode and pair.b.Unit differ. Equal values produce no
        /// record.
        /// </summary>
        private static bool IsPrimaryKeyChanged(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.PostalCode != pair.b.Unit;
        }

        private static HeaderRecord BuildPrimaryKeyRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Kind takes pair.a.Sequence and Version takes pair.a.Age, so each record is located
            // by that pair of values. Every pair-based builder below fills these fields the same
            // way and differs only in the code passed to GetString for Title.
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(672);
            return record;
        }

        /// <summary>
        /// The outer key selector, matched against GetQuantityForPrimary. In an equi-join, a stay
        /// whose Sequence appears on two references forms two pairs, so that one stay can produce
        /// two records.
        /// </summary>
        private static int GetSequenceForPrimary(StayRecord stay)
        {
            return stay.Sequence;
        }

        /// <summary>
        /// The inner key selector for the join. A reference whose Sequence matches no stay
        /// produces no pair, and so no anomaly.
        /// </summary>
        private static int GetQuantityForPrimary(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateSecondaryKeyPair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Flags the pair when pair.a.EntryDate and pair.b.EndDate differ.
        /// </summary>
        private static bool IsSecondaryKeyChanged(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.EntryDate != pair.b.EndDate;
        }

        private static HeaderRecord BuildSecondaryKeyRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(684);
            return record;
        }

        private static int GetSequenceForSecondary(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForSecondary(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateTertiaryCodePair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        private static bool IsTertiaryCodeChanged(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Flags the pair when pair.a.EntryMode and pair.b.Mode differ.
            return pair.a.EntryMode != pair.b.Mode;
        }

        private static HeaderRecord BuildTertiaryCodeRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(696);
            return record;
        }

        private static int GetSequenceForTertiary(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForTertiary(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateEndDatePair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// The left test runs first and short-circuits. A stay whose ExitDate equals
        /// Utils.DATE_FIN_DEFAUT is never flagged, even if the reference ExitDate is different.
        /// </summary>
        private static bool HasValidEndDateChanged(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.ExitDate != Utils.DATE_FIN_DEFAUT && pair.a.ExitDate != pair.b.ExitDate;
        }

        private static HeaderRecord BuildEndDateRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(708);
            return record;
        }

        private static int GetSequenceForEndDate(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForEndDate(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateDestinationPair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Same shape as the end-date check. An ExitMode equal to Utils.MODSOR_DEST_DEFAUT is
        /// skipped before it is compared with pair.b.Destination.
        /// </summary>
        private static bool HasValidDestinationChanged(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.ExitMode != Utils.MODSOR_DEST_DEFAUT && pair.a.ExitMode != pair.b.Destination;
        }

        private static HeaderRecord BuildDestinationRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(720);
            return record;
        }

        private static int GetSequenceForDestination(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForDestination(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateOpenDatePair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Category is compared by value with the string that GetString returns for code 732. A
        /// stay in any other category is never flagged here, whatever its Age.
        /// </summary>
        private static bool IsPendingWithOpenDate(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Only rows whose Age differs from the reference Rank are flagged here. The
            // completed and blank-label checks take the opposite case, where the two are equal.
            return pair.a.Category == LocalizedText.CodeMapper.GetString(732) && pair.a.Age != pair.b.Rank;
        }

        private static HeaderRecord BuildOpenDateRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(738);
            return record;
        }

        private static int GetSequenceForOpenDate(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForOpenDate(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateActiveDatePair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Unlike most checks, this one flags equality rather than difference. The pair is reported
        /// when the category is not the code-750 string and ActEndDate equals the reference
        /// ExitDate. An ActEndDate holding Utils.DATE_FIN_DEFAUT is excluded even when both dates
        /// match.
        /// </summary>
        private static bool IsActiveWithMatchingDate(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.Category != LocalizedText.CodeMapper.GetString(750)
                && pair.a.ActEndDate == pair.b.ExitDate
                && pair.a.ActEndDate != Utils.DATE_FIN_DEFAUT;
        }

        private static HeaderRecord BuildActiveDateRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(756);
            return record;
        }

        private static int GetSequenceForActiveDate(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForActiveDate(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateSameDayPair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// All four conditions must hold. The Tag test reads pair.b and the date tests read
        /// pair.a.EndDate. A stay whose EndDate is Utils.DATE_FIN_DEFAUT, or whose EndDate already
        /// equals the reference ExitDate, is not reported.
        /// </summary>
        private static bool IsSameDayTransfer(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            // Integer division drops the last four digits, so only the leading part of Age and
            // Rank has to match. For example, 123456 / 10000 = 12 and 129999 / 10000 =
            // 12 match, while 130000 / 10000 = 13 does not.
            return pair.b.Tag == LocalizedText.CodeMapper.GetString(768)
                && pair.a.EndDate != Utils.DATE_FIN_DEFAUT
                && pair.a.Age / 10000 == pair.b.Rank / 10000
                && pair.a.EndDate != pair.b.ExitDate;
        }

        private static HeaderRecord BuildSameDayRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(774);
            return record;
        }

        /// <summary>
        /// Key for the duplicate check. Two stays fall into one group only when both Sequence and
        /// Age are equal. For example, (5, 120000) and (5, 120001) form separate groups.
        /// </summary>
        private static CompositeKey<int, int> BuildGroupKey(StayRecord stay)
        {
            return new CompositeKey<int, int>(stay.Sequence, stay.Age);
        }

        private static GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int> BuildGroupWithCount(IGrouping<CompositeKey<int, int>, StayRecord> group)
        {
            // Count() walks the group once. The count is stored beside the group so that
            // HasMultipleItems can read it without counting again.
            return new GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int>(group, group.Count());
        }

        private static bool HasMultipleItems(GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int> item)
        {
            // A group of exactly one stay is normal and yields nothing. Two or more stays with the
            // same Sequence and Age yield a record.
            return item.nb > 1;
        }

        private static HeaderRecord BuildGroupedItemRecord(GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int> item)
        {
            HeaderRecord record = new HeaderRecord();
            // The record is built from the group key's NO_SEJ and NO_SEQ_SOUSEQ rather than from a
            // stay. A group of three identical keys therefore yields one record, not three.
            record.Kind = item.g.Key.NO_SEJ;
            record.Version = item.g.Key.NO_SEQ_SOUSEQ;
            record.Title = LocalizedText.CodeMapper.GetString(786);
            return record;
        }

        /// <summary>
        /// This selector and the next serve the same-day join above, not the grouping.
        /// </summary>
        private static int GetSequenceForSameDay(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForSameDay(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateCompletedDatePair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Runs only when Age equals the reference Rank, the opposite of the open-date check. It
        /// then flags a disagreement between ActEndDate and either date. For example, with
        /// ActEndDate = EndDate = D1 and reference ExitDate = D2, the pair is flagged. When all
        /// three dates are equal, it is not.
        /// </summary>
        private static bool IsCompletedWithMatchingDate(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.Category == LocalizedText.CodeMapper.GetString(798)
                && pair.a.Age == pair.b.Rank
                && (pair.a.ActEndDate != pair.a.EndDate || pair.a.ActEndDate != pair.b.ExitDate);
        }

        private static HeaderRecord BuildCompletedDateRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(804);
            return record;
        }

        private static int GetSequenceForCompleted(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForCompleted(UnitStayRecord reference)
        {
            return reference.Sequence;
        }

        private static JoinedPair<StayRecord, UnitStayRecord> CreateBlankLabelPair(StayRecord stay, UnitStayRecord reference)
        {
            return new JoinedPair<StayRecord, UnitStayRecord>(stay, reference);
        }

        /// <summary>
        /// Because &amp;&amp; short-circuits, Trim runs only for pairs that already pass the
        /// category and Age tests. Trimming first means an ExitMode of only spaces, such as "   ",
        /// counts as blank just like an empty one.
        /// </summary>
        private static bool IsBlankLabelOnDate(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            return pair.a.Category == LocalizedText.CodeMapper.GetString(816)
                && pair.a.Age == pair.b.Rank
                && string.IsNullOrEmpty(pair.a.ExitMode.Trim());
        }

        private static HeaderRecord BuildBlankLabelRecord(JoinedPair<StayRecord, UnitStayRecord> pair)
        {
            HeaderRecord record = new HeaderRecord();
            record.Kind = pair.a.Sequence;
            record.Version = pair.a.Age;
            record.Title = LocalizedText.CodeMapper.GetString(822);
            return record;
        }

        /// <summary>
        /// Key selectors for the blank-label join. They pair a stay with its reference on Sequence
        /// only. The Age-to-Rank match is then enforced by the predicate.
        /// </summary>
        private static int GetSequenceForBlankLabel(StayRecord stay)
        {
            return stay.Sequence;
        }

        private static int GetQuantityForBlankLabel(UnitStayRecord reference)
        {
            return reference.Sequence;
        }
    }
}
