/*
 * Compares ExtensionRecord rows with SupplementRecord or TransferRecord rows and turns selected
 * pairs into ActRecord results for HadController. The helpers come in groups: two key readers that
 * return Sequence from each side, a factory that wraps both rows in a JoinedPair, a predicate that
 * tests the pair, and a builder that projects the pair into an ActRecord. Their signatures fit the
 * outer-key, inner-key, result, filter and projection roles of an equi-join on Sequence. No state
 * is shared; each helper reads only its arguments, StringTable and Utils.DATE_FIN_DEFAUT. Every
 * builder copies the same fields from pair.First and differs only in the StringTable entry it
 * writes to Note.
 */
using System;
using QUATEVIA.API.PP.COMMUN;
using Records.Act;
using Records.Extension;
using Records.Supplement;
using Records.Transfer;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// NoInlining, repeated on every helper here, stops the JIT from inlining the method, so
        /// each helper stays a separate call and shows as its own frame in stack traces and
        /// profiles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> CreateRecordPair(ExtensionRecord extension, SupplementRecord supplement)
        {
            // Wraps both rows as given, with no checks and no copying of fields. Each pair factory
            // below has this same body, differing only in its name and, for the TransferRecord
            // ones, in the second type argument.
            return new JoinedPair<ExtensionRecord, SupplementRecord>(extension, supplement);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasUnsettledDate(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // True only when First.Note equals StringTable entry 1726 and the two Amount values
            // differ. Because && short-circuits, Amount is not read when Note does not match.
            // Example: a matching Note with amounts 5 and 7 gives true, but with 5 and 5 it gives
            // false.
            return pair.First.Note == StringTable.GetString(1726) && !(pair.First.Amount == pair.Second.Amount);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultAlpha(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // Builds the ActRecord from pair.First only, so Second never reaches the result.
            // Sequence and Code are copied, Count goes to Rank and Label goes to Phase.
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // The StringTable index is the only thing that sets this result apart from those of
            // the other builders. Changing it changes the Note on every record this check
            // produces.
            result.Note = StringTable.GetString(1732);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetRecordKey(ExtensionRecord extension)
        {
            // This reader and the next both return Sequence. Used together as keys, they pair rows
            // whose int Sequence values are equal, so no null-key case arises.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetReferenceKey(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> CreateRecordPairCopy(ExtensionRecord extension, SupplementRecord supplement)
        {
            // Same body as CreateRecordPair, so the pairs it makes compare the same way under
            // every predicate here.
            return new JoinedPair<ExtensionRecord, SupplementRecord>(extension, supplement);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasMatchingCloseDate(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // Needs Note to differ from entry 1744, ReviewDate to equal Second.ExitDate, and
            // ReviewDate not to be Utils.DATE_FIN_DEFAUT. Since the last test runs only once
            // ReviewDate equals ExitDate, it also shuts out pairs whose ExitDate is that default.
            // Example: ReviewDate and ExitDate both equal to the default give false.
            return pair.First.Note != StringTable.GetString(1744) && pair.First.ReviewDate == pair.Second.ExitDate && pair.First.ReviewDate != Utils.DATE_FIN_DEFAUT;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultBeta(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Same projection as BuildResultAlpha, with only the Note entry differing.
            result.Note = StringTable.GetString(1750);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordKey(ExtensionRecord extension)
        {
            // Returns Sequence, like GetRecordKey, so a join built from this group matches on
            // exactly the same key.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadReferenceKey(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> CreateRecordPairFromSource(ExtensionRecord extension, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(extension, supplement);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean MatchesPeriodYear(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // Tests Second.Status first, then needs a LastDate other than the default, equal
            // Amount / 10000 on both sides, and First.LastDate different from Second.ExitDate. If
            // Amount is an integer type, the division truncates: 20231 and 20235 both give 2 and
            // pass, while 19999 and 20000 give 1 and 2 and fail.
            return pair.Second.Status == StringTable.GetString(1762) && pair.First.LastDate != Utils.DATE_FIN_DEFAUT && pair.First.Amount / 10000 == pair.Second.Amount / 10000 && pair.First.LastDate != pair.Second.ExitDate;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultGamma(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // The Note comes from entry 1768. The other four fields follow the same mapping as
            // every builder here.
            result.Note = StringTable.GetString(1768);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordCode(ExtensionRecord extension)
        {
            // Returns Sequence rather than Code, so this group keys on the same value as the
            // groups before it.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadReferenceCode(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> CreateRecordPairForCheck(ExtensionRecord extension, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(extension, supplement);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasOpenStatusMismatch(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // Needs Note to equal entry 1780 and the amounts to be equal. It then passes unless
            // First.ReviewDate, First.LastDate and Second.ExitDate all agree. Example: ReviewDate
            // equal to LastDate but not to ExitDate gives true; all three the same gives false.
            return pair.First.Note == StringTable.GetString(1780) && pair.First.Amount == pair.Second.Amount && (!(pair.First.ReviewDate == pair.First.LastDate) || !(pair.First.ReviewDate == pair.Second.ExitDate));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultDelta(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            result.Note = StringTable.GetString(1786);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordSlot(ExtensionRecord extension)
        {
            // The key readers for TransferRecord also use Sequence on both sides, matching
            // ExtensionRecord.Sequence to TransferRecord.Sequence.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadTargetSlot(TransferRecord transfer)
        {
            return transfer.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, TransferRecord> CreateRecordTargetPair(ExtensionRecord extension, TransferRecord transfer)
        {
            // From here on, several groups pair with a TransferRecord, so their predicates read
            // StartDate, EndDate, Code and Mode from Second.
            return new JoinedPair<ExtensionRecord, TransferRecord>(extension, transfer);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasClosingDateMismatch(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            // Needs equal Code on both sides, First.Amount % 10000 equal to 1, and
            // First.ClosingDate different from Second.StartDate. Example: an Amount of 20230001
            // leaves remainder 1 and passes, while 20230002 fails. A negative Amount never gives
            // 1, because C# % keeps the dividend's sign.
            return pair.First.Code == pair.Second.Code && pair.First.Amount % 10000 == 1 && pair.First.ClosingDate != pair.Second.StartDate;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultEpsilon(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Same projection as the other builders, with Note from entry 1798.
            result.Note = StringTable.GetString(1798);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordSerial(ExtensionRecord extension)
        {
            // Still Sequence, despite the name.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadReferenceSerial(SupplementRecord supplement)
        {
            return supplement.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, SupplementRecord> CreateRecordReferencePair(ExtensionRecord extension, SupplementRecord supplement)
        {
            return new JoinedPair<ExtensionRecord, SupplementRecord>(extension, supplement);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasBlankComment(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            // Needs Note to equal entry 1810, equal amounts, and a Flag that is empty or
            // whitespace after Trim. Flag must not be null, because Trim is called on it before
            // IsNullOrEmpty can see it.
            return pair.First.Note == StringTable.GetString(1810) && pair.First.Amount == pair.Second.Amount && string.IsNullOrEmpty(pair.First.Flag.Trim());
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultZeta(JoinedPair<ExtensionRecord, SupplementRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Note from entry 1816. The other fields come from pair.First as in every builder.
            result.Note = StringTable.GetString(1816);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordAmount(ExtensionRecord extension)
        {
            // Returns Sequence, not Amount, so this group's key is the same Sequence match as the
            // others.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadTargetAmount(TransferRecord transfer)
        {
            return transfer.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, TransferRecord> CreateTargetPairFromRecord(ExtensionRecord extension, TransferRecord transfer)
        {
            return new JoinedPair<ExtensionRecord, TransferRecord>(extension, transfer);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasLinkedTarget(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            // Needs the same Code on both sides and a First.FirstDate different from
            // Second.StartDate. Equal dates reject the pair even when the codes match.
            return pair.First.Code == pair.Second.Code && pair.First.FirstDate != pair.Second.StartDate;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultEta(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Note from entry 1828.
            result.Note = StringTable.GetString(1828);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordCount(ExtensionRecord extension)
        {
            // Sequence again, despite the name.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadTargetCount(TransferRecord transfer)
        {
            return transfer.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, TransferRecord> CreateTargetPairForLink(ExtensionRecord extension, TransferRecord transfer)
        {
            return new JoinedPair<ExtensionRecord, TransferRecord>(extension, transfer);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasActiveTargetLink(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            // The LastDate default check comes first, so rows still at Utils.DATE_FIN_DEFAUT are
            // rejected before Code is compared. The pair then passes when the codes are equal and
            // First.LastDate differs from Second.EndDate.
            return pair.First.LastDate != Utils.DATE_FIN_DEFAUT && pair.First.Code == pair.Second.Code && pair.First.LastDate != pair.Second.EndDate;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultTheta(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Note from entry 1840.
            result.Note = StringTable.GetString(1840);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordTotal(ExtensionRecord extension)
        {
            // Sequence again, matching ReadTargetTotal below.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadTargetTotal(TransferRecord transfer)
        {
            return transfer.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, TransferRecord> CreateTargetPairForOwner(ExtensionRecord extension, TransferRecord transfer)
        {
            return new JoinedPair<ExtensionRecord, TransferRecord>(extension, transfer);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Boolean HasChangedOwner(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            // Needs the same Code on both sides and First.Reference different from Second.Mode
            // under the != operator for their types. Equal codes with an equal Reference and Mode
            // give false.
            return pair.First.Code == pair.Second.Code && pair.First.Reference != pair.Second.Mode;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static ActRecord BuildResultIota(JoinedPair<ExtensionRecord, TransferRecord> pair)
        {
            var result = new ActRecord();
            result.Sequence = pair.First.Sequence;
            result.Rank = pair.First.Count;
            result.Code = pair.First.Code;
            result.Phase = pair.First.Label;
            // Note from entry 1852.
            result.Note = StringTable.GetString(1852);
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadRecordTag(ExtensionRecord extension)
        {
            // This group's readers also key on Sequence on both sides.
            return extension.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int ReadTargetTag(TransferRecord transfer)
        {
            return transfer.Sequence;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static JoinedPair<ExtensionRecord, TransferRecord> CreateTargetPairForTag(ExtensionRecord extension, TransferRecord transfer)
        {
            // Same body as CreateRecordTargetPair, giving a JoinedPair of ExtensionRecord and
            // TransferRecord.
            return new JoinedPair<ExtensionRecord, TransferRecord>(extension, transfer);
        }
    }
}
