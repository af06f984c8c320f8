/*
 * Static selectors, predicates and projections for LINQ joins and groupings in HadController,
 * which check extension records against transfer and reimbursement records and turn mismatches
 * into ActRecord entries with a localized Note. Three predicate/builder pairs each test an
 * ExtensionRecord–TransferRecord pair that shares Code for one differing field, and build an
 * ActRecord from the extension side. Other helpers group ExtensionRecords by a four-part key, keep
 * keys that occur more than once, and emit one ActRecord per such key. ActRecords are then paired
 * back with ExtensionRecords or ReimbursementRecords, regrouped under five- or six-part keys, and
 * reduced to error codes or line numbers. None of these methods keeps state of its own.
 */
using System;
using System.Linq;
using QUATEVIA.API.PP.COMMUN;
using QUATEVIA.API.PP.HAD.PAPRICA;
using Records.Act;
using Records.Extension;
using Records.Reimbursement;
using Records.Transfer;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {

        private static bool IsPendingMatch(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            // True only when both sides share Code and the extension's Kind differs from the
            // transfer's Unit. A pair with different Codes is rejected whatever Kind and Unit
            // hold.
            return a.a.Code == a.b.Code && a.a.Kind != a.b.Unit;
        }

        private static ActRecord BuildMismatchRecord(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            // Only extension fields are copied; nothing from the transfer side reaches the
            // ActRecord. The three builders here differ only in the CodeMapper argument used for
            // Note.
            ActRecord b = new ActRecord();
            b.Sequence = a.a.Sequence;
            b.Rank = a.a.Count;
            b.Code = a.a.Code;
            b.Phase = a.a.Label;
            b.Note = LocalizedText.CodeMapper.NTJjhhbc7(1864);
            return b;
        }

        private static int GetEntitySequence(ExtensionRecord a)
        {
            // Both join key selectors return Sequence, so a join using them pairs an extension and
            // a transfer whose Sequence values are equal.
            return a.Sequence;
        }

        private static int GetTargetEntitySequence(TransferRecord a)
        {
            return a.Sequence;
        }

        private static JoinedPair<ExtensionRecord, TransferRecord> CreateRecordPair(ExtensionRecord a, TransferRecord b)
        {
            return new JoinedPair<ExtensionRecord, TransferRecord>(a, b);
        }

        private static bool IsPendingWithDifferentStatus(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            // Same Code rule as IsPendingMatch, but the differing fields tested are Version
            // against Destination.
            return a.a.Code == a.b.Code && a.a.Version != a.b.Destination;
        }

        private static ActRecord BuildAlternateRecord(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            ActRecord b = new ActRecord();
            b.Sequence = a.a.Sequence;
            b.Rank = a.a.Count;
            b.Code = a.a.Code;
            b.Phase = a.a.Label;
            b.Note = LocalizedText.CodeMapper.NTJjhhbc7(1876);
            return b;
        }

        private static int GetEntitySequenceFallback(ExtensionRecord a)
        {
            // Returns the same key as GetEntitySequence.
            return a.Sequence;
        }

        private static int GetTargetEntitySequenceFallback(TransferRecord a)
        {
            return a.Sequence;
        }

        private static JoinedPair<ExtensionRecord, TransferRecord> CreatePairOfRecords(ExtensionRecord a, TransferRecord b)
        {
            return new JoinedPair<ExtensionRecord, TransferRecord>(a, b);
        }

        private static bool IsSameEntityWithDifferentStatus(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            // Third variant of the same test, comparing Remark with Reason.
            return a.a.Code == a.b.Code && a.a.Remark != a.b.Reason;
        }

        private static ActRecord BuildThirdRecord(JoinedPair<ExtensionRecord, TransferRecord> a)
        {
            ActRecord b = new ActRecord();
            b.Sequence = a.a.Sequence;
            b.Rank = a.a.Count;
            b.Code = a.a.Code;
            b.Phase = a.a.Label;
            b.Note = LocalizedText.CodeMapper.NTJjhhbc7(1888);
            return b;
        }

        //doublon
        private static GroupKey<int, int, string, string> ToSequenceKey(ExtensionRecord a)
        {
            // Key parts are Sequence, Count, Code and Label in that order; CreateGroupRecord reads
            // them back as NO_SEQ_ENT, NO_SEQ_FACT, NO_SEQ and NO_SOUS_SEQ, so the order must stay
            // aligned.
            return new GroupKey<int, int, string, string>(a.Sequence, a.Count, a.Code, a.Label);
        }

        private static GroupCount<IGrouping<GroupKey<int, int, string, string>, ExtensionRecord>, int> CountGroupMembers(IGrouping<GroupKey<int, int, string, string>, ExtensionRecord> g)
        {
            // Enumerates the group once and stores the count in nb, so the later filter reads a
            // number instead of walking the group again.
            return new GroupCount<IGrouping<GroupKey<int, int, string, string>, ExtensionRecord>, int>(g, g.Count());
        }

        private static bool HasMultipleMembers(GroupCount<IGrouping<GroupKey<int, int, string, string>, ExtensionRecord>, int> a)
        {
            // Strictly greater than one: a key held by a single extension passes no further, while
            // a key held by three extensions yields one ActRecord, not three.
            return a.nb > 1;
        }

        private static ActRecord CreateGroupRecord(GroupCount<IGrouping<GroupKey<int, int, string, string>, ExtensionRecord>, int> a)
        {
            ActRecord b = new ActRecord();
            // Fields come from the group key, not from any member, so every member of a duplicated
            // key maps to this single record.
            b.Sequence = a.g.Key.NO_SEQ_ENT;
            b.Rank = a.g.Key.NO_SEQ_FACT;
            b.Code = a.g.Key.NO_SEQ;
            b.Phase = a.g.Key.NO_SOUS_SEQ;
            b.Note = LocalizedText.CodeMapper.NTJjhhbc7(1900);
            return b;
        }

        private static int GetRecordEntitySequence(ActRecord a)
        {
            return a.Sequence;
        }

        /// <summary>
        /// Pairs with GetRecordEntitySequence to match ActRecord.Sequence against
        /// ExtensionRecord.Sequence.
        /// </summary>
        private static int ReadEntitySequenceForGroup(ExtensionRecord a)
        {
            return a.Sequence;
        }

        private static JoinedPair<ActRecord, ExtensionRecord> PairRecordWithSource(ActRecord a, ExtensionRecord b)
        {
            return new JoinedPair<ActRecord, ExtensionRecord>(a, b);
        }

        private static bool HasSameFactSequence(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            // Narrows the pairs to those where the ActRecord's Rank equals the extension's Count;
            // for example, an ActRecord with Sequence 5 and Rank 2 keeps only extensions with
            // Sequence 5 and Count 2.
            return a.a.Rank == a.b.Count;
        }

        private static GroupKeyFive<int, int, string, string, string> BuildFiveKeyTuple(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            // Mixes the ActRecord's Sequence and Rank with the extension's Finess, Code and Label;
            // the two getters below read the first two parts back as NO_SEQ_ENT and NO_SEQ_FACT.
            return new GroupKeyFive<int, int, string, string, string>(a.a.Sequence, a.a.Rank, a.b.Finess, a.b.Code, a.b.Label);
        }

        private static ActRecord GetFirstRecord(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            // Element selector: the group carries ActRecords, and the extension only contributes
            // to the key.
            return a.a;
        }

        private static IGrouping<GroupKeyFive<int, int, string, string, string>, ActRecord> PassThroughGroup(IGrouping<GroupKeyFive<int, int, string, string, string>, ActRecord> g)
        {
            // Identity projection that returns the group unchanged.
            return g;
        }

        private static int GetGroupEntitySequence(IGrouping<GroupKeyFive<int, int, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SEQ_ENT;
        }

        private static int GetGroupFactSequence(IGrouping<GroupKeyFive<int, int, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SEQ_FACT;
        }

        private static string GetRecordCode(ActRecord a)
        {
            // Returns Note, as does GetRecordMessage, so ordering or keying on either one works on
            // the Note text.
            return a.Note;
        }

        private static string GetRecordMessage(ActRecord a)
        {
            return a.Note;
        }

        private static ErrorBox<string> CreateErrorResult(ActRecord a)
        {
            // Wraps the Note so that GetErrorCode can read it back as CODE_ERR.
            return new ErrorBox<string>(a.Note);
        }

        private static string GetErrorCode(ErrorBox<string> k)
        {
            return k.CODE_ERR;
        }

        private static int ReadRecordEntitySequence(ActRecord a)
        {
            return a.Sequence;
        }

        private static int GetEntitySequenceForFinal(ExtensionRecord a)
        {
            return a.Sequence;
        }

        private static JoinedPair<ActRecord, ExtensionRecord> PairBySourceRecord(ActRecord a, ExtensionRecord b)
        {
            return new JoinedPair<ActRecord, ExtensionRecord>(a, b);
        }

        private static bool HasMatchingFactSequence(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            // Same Rank-equals-Count filter as HasSameFactSequence.
            return a.a.Rank == a.b.Count;
        }

        private static GroupKeySix<int, int, string, string, string, string> BuildSixKeyTuple(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            // Unlike the five-part key, this one takes Code and Phase from the ActRecord and adds
            // the extension's Finess and Category; the four getters below read back the first four
            // positions.
            return new GroupKeySix<int, int, string, string, string, string>(a.a.Sequence, a.a.Rank, a.a.Code, a.a.Phase, a.b.Finess, a.b.Category);
        }

        private static ActRecord GetPairedRecord(JoinedPair<ActRecord, ExtensionRecord> a)
        {
            return a.a;
        }

        private static IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> PassThroughGroupSix(IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> g)
        {
            return g;
        }

        private static int GetGroupEntitySequenceSix(IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SEQ_ENT;
        }

        private static int GetGroupFactSequenceSix(IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SEQ_FACT;
        }

        private static string GetGroupSequence(IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SEQ;
        }

        private static string GetGroupSousSequence(IGrouping<GroupKeySix<int, int, string, string, string, string>, ActRecord> k)
        {
            return k.Key.NO_SOUS_SEQ;
        }

        private static string GetRecordCodeFinal(ActRecord a)
        {
            return a.Note;
        }

        private static string GetRecordCodeOther(ActRecord a)
        {
            return a.Note;
        }

        private static ErrorBox<string> CreateErrorResultFromRecord(ActRecord a)
        {
            return new ErrorBox<string>(a.Note);
        }

        private static string GetErrorCodeFromResult(ErrorBox<string> k)
        {
            return k.CODE_ERR;
        }

        private static int GetRecordEntitySequenceLast(ActRecord a)
        {
            return a.Sequence;
        }

        private static int GetRowNumber(ReimbursementRecord a)
        {
            // The key is taken from Amount, not from Sequence.
            return a.Amount;
        }

        private static JoinedPair<ActRecord, ReimbursementRecord> PairRecordWithRow(ActRecord a, ReimbursementRecord b)
        {
            return new JoinedPair<ActRecord, ReimbursementRecord>(a, b);
        }

        private static bool IsValidDatedRecord(JoinedPair<ActRecord, ReimbursementRecord> a)
        {
            // All clauses must hold, and && stops at the first false one, so the date is parsed
            // only for pairs whose Rank, Code and Phase already match. ParseExact runs again for
            // each such pair and throws a FormatException if the mapped text does not fit
            // Utils.DATE_FORMAT. The ClosingDate comparison is strict, so a closing date equal to
            // the parsed one fails. Note must be non-null, because StartsWith is called on it
            // directly.
            return a.a.Rank == a.b.Quantity
                && a.a.Code == a.b.Unit
                && a.a.Phase == a.b.Label
                && a.b.ClosingDate > DateTime.ParseExact(LocalizedText.CodeMapper.NTJjhhbc7(1912), Utils.DATE_FORMAT, Utils.DATE_PROVIDER)
                && (a.a.Note.StartsWith(LocalizedText.CodeMapper.NTJjhhbc7(1936))
                    || a.a.Note.StartsWith(LocalizedText.CodeMapper.NTJjhhbc7(1942))
                    || a.a.Note.StartsWith(LocalizedText.CodeMapper.NTJjhhbc7(1948)));
        }

        private static KeyedText<int, string> CreateLigatureError(JoinedPair<ActRecord, ReimbursementRecord> a)
        {
            // Pairs the reimbursement's Sequence, exposed as NO_LIG, with the ActRecord's Note,
            // exposed as CODE_ERR.
            return new KeyedText<int, string>(a.b.Sequence, a.a.Note);
        }

        private static bool IsBlockingErrorCode(KeyedText<int, string> a)
        {
            // Any code absent from LOF_ERR_NON_BLOQ counts as blocking, so an unknown code is
            // blocking.
            return !PapricaSeqErrCodes.LOF_ERR_NON_BLOQ.Contains(a.CODE_ERR);
        }

        private static Counter<int> WrapLigatureNumber(KeyedText<int, string> a)
        {
            // Wraps the line number alone, dropping the error code that IsBlockingErrorCode has
            // already checked.
            return new Counter<int>(a.NO_LIG);
        }

        private static int GetLigatureNumber(Counter<int> o)
        {
            return o.NO_LIG;
        }

    }
}
