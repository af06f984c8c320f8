/*
 * Helper methods for record joins in the controller. Three wrap the static Parse of
 * ReimbursementRecord, SummaryRecord and ProcedureRecord to read one text line each; the rest work
 * on an ExtensionRecord, either alone or matched with a SupplementRecord. The paired checks share
 * one shape: two key selectors, both returning Sequence; a maker that wraps the two records in a
 * JoinedPair; a predicate comparing one extension field with one supplement field; and a builder
 * that turns the extension into an ActRecord carrying a numbered StringTable message. The only
 * shared state is the instance's Period and Year, which the two period checks read. Every method
 * is marked NoInlining, so the JIT keeps each one as a separate call.
 */
using QUATEVIA.API.PP.COMMUN;
using Movements;
using Records.Act;
using Records.Extension;
using Records.Procedure;
using Records.Reimbursement;
using Records.Supplement;
using System.Runtime.CompilerServices;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Passes the whole line unchanged to ReimbursementRecord.Parse. There is no trimming, null
        /// check or error handling here, so malformed text fails or succeeds exactly as that Parse
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ReimbursementRecord ParseTraLine(string text)
        {
            return ReimbursementRecord.Parse(text);
        }

        /// <summary>
        /// Same thin wrapper as ParseTraLine, for SummaryRecord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SummaryRecord ParseAnoLine(string text)
        {
            return SummaryRecord.Parse(text);
        }

        /// <summary>
        /// Same thin wrapper as ParseTraLine, for ProcedureRecord.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ProcedureRecord ParseRapssLine(string text)
        {
            return ProcedureRecord.Parse(text);
        }


        /// <summary>
        /// True only when OpenDate holds something other than DATE_FIN_DEFAUT and lies after the
        /// last day of the current period. The period end is recomputed on each call from the
        /// instance's Period and Year, so changing either between calls changes the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasEndDateAfterPeriod(ExtensionRecord record)
        {
            // The sentinel test comes first, so a record still holding the default date never
            // passes, whatever that default compares to.
            return record.OpenDate != Utils.DATE_FIN_DEFAUT &&
         record.OpenDate > Utils.LastDayOfPeriod(Period, Year);
        }


        /// <summary>
        /// Copies Sequence and Code from the extension record, stores Count as Rank and Label as
        /// Phase, and sets Note to the StringTable entry with id 1606. Every builder below repeats
        /// this mapping and differs only in the id, so any change to the mapping has to be made in
        /// each of them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildRecordCode1606(ExtensionRecord record)
        {
            ActRecord result = new ActRecord();
            result.Sequence = record.Sequence;
            result.Rank = record.Count;
            result.Code = record.Code;
            result.Phase = record.Label;
            result.Note = StringTable.GetString(1606);

            return result;
        }



        /// <summary>
        /// Runs the same test as HasEndDateAfterPeriod, but on LastDate instead of OpenDate. The
        /// two dates are checked independently, so one record can pass one check and fail the
        /// other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasAltEndDateAfterPeriod(ExtensionRecord record)
        {
            return record.LastDate != Utils.DATE_FIN_DEFAUT &&
         record.LastDate > Utils.LastDayOfPeriod(Period, Year);
        }


        /// <summary>
        /// Uses the same mapping as BuildRecordCode1606, with message id 1618.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildRecordCode1618(ExtensionRecord record)
        {
            ActRecord result = new ActRecord();
            result.Sequence = record.Sequence;
            result.Rank = record.Count;
            result.Code = record.Code;
            result.Phase = record.Label;
            result.Note = StringTable.GetString(1618);

            return result;
        }


        /// <summary>
        /// Key selector for the extension side. Its partner for the supplement side also returns
        /// Sequence, so a pair forms only between records whose Sequence values are equal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordKey2(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordKey(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        /// <summary>
        /// Puts the extension in First and the supplement in Second. Every predicate and builder
        /// below relies on that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeRecordPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Despite its name, this compares the extension's Unit with the supplement's Code and
        /// returns true whenever they differ.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedStartUnit(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.Unit != pair.Second.Code;
        }

        /// <summary>
        /// Builds the result from First alone, using message id 1630. The supplement only takes
        /// part in the predicate and is never copied into the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1630(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1630);

            return result;
        }



        /// <summary>
        /// Returns Sequence, not Count, so this key pair matches records exactly as GetRecordKey2
        /// does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordCount(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordCount(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        /// <summary>
        /// Identical to MakeRecordPair: the extension goes in First and the supplement in Second.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeCountPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Compares StartDate on both sides and returns true whenever the extension's value differs
        /// from the supplement's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedEndUnit(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.StartDate != pair.Second.StartDate;
        }

        /// <summary>
        /// Same mapping from First, with message id 1642.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1642(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1642);

            return result;
        }



        /// <summary>
        /// Also keyed on Sequence, matching the other selector pairs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordTotal(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordTotal(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeTotalPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Compares the extension's Mode with the supplement's Label.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedSlotCode(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.Mode != pair.Second.Label;
        }

        /// <summary>
        /// Same mapping from First, with message id 1654.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1654(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1654);

            return result;
        }



        /// <summary>
        /// Keyed on Sequence like the others, despite the name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordSerial(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordSerial(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeSerialPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Compares EndDate on both sides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedTargetCode(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.EndDate != pair.Second.EndDate;
        }

        /// <summary>
        /// Same mapping from First, with message id 1666.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1666(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1666);

            return result;
        }



        /// <summary>
        /// Keyed on Sequence, matching GetLinkedRecordSequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordSequence(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordSequence(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeSequencePair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Compares the extension's Status with the supplement's Mode.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedOriginCode(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.Status != pair.Second.Mode;
        }

        /// <summary>
        /// Same mapping from First, with message id 1678.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1678(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1678);

            return result;
        }



        /// <summary>
        /// Keyed on Sequence, like the other selectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordIndex(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordIndex(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeIndexPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Unlike HasEndDateAfterPeriod, this ignores the period. It is true when the extension's
        /// OpenDate is not the default and differs from the supplement's ExitDate, so an extension
        /// still holding the default never passes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedEndDate(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.OpenDate != Utils.DATE_FIN_DEFAUT && pair.First.OpenDate != pair.Second.ExitDate;
        }

        /// <summary>
        /// Same mapping from First, with message id 1690.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1690(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1690);

            return result;
        }



        /// <summary>
        /// Keyed on Sequence, like the other selectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordOrdinal(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordOrdinal(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeOrdinalPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// A Flag equal to MODSOR_DEST_DEFAUT short-circuits to false. Otherwise the result is true
        /// when Flag differs from the supplement's Unit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasChangedDestination(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.Flag != Utils.MODSOR_DEST_DEFAUT && pair.First.Flag != pair.Second.Unit;
        }

        /// <summary>
        /// Same mapping from First, with message id 1702.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1702(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1702);

            return result;
        }



        /// <summary>
        /// Keyed on Sequence, like the other selectors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordNumber(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordNumber(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> MakeNumberPair(ExtensionRecord record, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(record, supplement);
        }

        /// <summary>
        /// Reads only the extension side; the supplement in the pair is not consulted. If Amount is
        /// an integer type, 12345 / 10000 = 1 passes the first test, while 9999 (giving 0) and
        /// 20000 (giving 2) fail it. The pair must also have FirstDate different from EndDate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool HasDoubledStayUnit(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            return pair.First.Amount / 10000 == 1 && pair.First.FirstDate != pair.First.EndDate;
        }

        /// <summary>
        /// Same mapping from First, with message id 1714.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ActRecord BuildPairRecordCode1714(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            ActRecord result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1714);

            return result;
        }



        /// <summary>
        /// Returns Sequence, not Code, like every other key selector in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetRecordCode(ExtensionRecord record)
        {
            return record.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLinkedRecordCode(SupplementRecord supplement)
        {
            // The supplement-side partner of GetRecordCode, also returning Sequence, so the two
            // match records on equal Sequence values.
            return supplement.Sequence;
        }
    }
}
