/*
 * Supplies small helpers that each read a key, pair two records, test a pair, project a pair into
 * a new record or parse a line, shaped to be passed as delegates to LINQ operators such as Join,
 * Where, Select and GroupBy. The helpers form chains: stay rows meet billing records through
 * PairStayWithMovement, MatchesSequence and ToHadRow; billing and diagnosis records flow through
 * PairMovementWithLine, MatchesEntryDate and ToWideRow; the wide row meets a summary record in
 * ToStayDetail; and header records are paired with stay or billing records for grouping and error
 * checks. The Create*Item methods emit header records keyed so they pair back with their own stay.
 * Only the two period checks read instance state, Period and Year.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        /// <summary>
        /// NoInlining asks the JIT to keep this method and every helper below as a separate method
        /// rather than folding its body into callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetStayNumber(HospitalStayRow<int, string, int, string, string, string, string, string> row)
        {
            // Returns NO_SEJ as an int key; comparing it with GetUnitCode's Quantity is how a stay
            // row and a billing record can be matched.
            return row.NO_SEJ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetUnitCode(Dossiers.BillingRecord movement)
        {
            return movement.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<HospitalStayRow<int, string, int, string, string, string, string, string>, Dossiers.BillingRecord> PairStayWithMovement(HospitalStayRow<int, string, int, string, string, string, string, string> row, Dossiers.BillingRecord movement)
        {
            // Keeps both records whole so MatchesSequence and ToHadRow can read fields from either
            // side.
            return new JoinedPair<HospitalStayRow<int, string, int, string, string, string, string, string>, Dossiers.BillingRecord>(row, movement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MatchesSequence(JoinedPair<HospitalStayRow<int, string, int, string, string, string, string, string>, Dossiers.BillingRecord> pair)
        {
            // Extra test beyond the key match: NO_SEQ_SOUSEQ must equal the billing Count, so 3
            // and 3 gives true while 3 and 4 gives false.
            return pair.First.NO_SEQ_SOUSEQ == pair.Second.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.Episode.EpisodeRecord ToHadRow(JoinedPair<HospitalStayRow<int, string, int, string, string, string, string, string>, Dossiers.BillingRecord> pair)
        {
            // Sets ten properties: eight from the stay row and only FirstDate and LastDate from
            // the billing record; any other property keeps whatever the constructor gives it.
            Records.Episode.EpisodeRecord episode = new Records.Episode.EpisodeRecord();
            episode.Sequence = pair.First.NO_SEJ;
            episode.Status = pair.First.NO_SEQ;
            episode.Count = pair.First.NO_SEQ_SOUSEQ;
            episode.AdmissionDate = pair.Second.FirstDate;
            episode.DischargeDate = pair.Second.LastDate;
            episode.Origin = pair.First.MPP;
            episode.Destination = pair.First.MPA;
            episode.Unit = pair.First.IK;
            episode.Mode = pair.First.AVQ;
            episode.Reason = pair.First.DP;
            return episode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetSubSequence(Procedures.DiagnosisRecord diagnosis)
        {
            // Returns the string LinkedCode, unlike the int keys around it.
            return diagnosis.LinkedCode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetMovementUnit(Dossiers.BillingRecord movement)
        {
            // Same value as GetUnitCode and GetMovementLevel; on this chain it is set against the
            // diagnosis Sequence from GetLineIndex.
            return movement.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLineIndex(Procedures.DiagnosisRecord diagnosis)
        {
            return diagnosis.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<Dossiers.BillingRecord, Procedures.DiagnosisRecord> PairMovementWithLine(Dossiers.BillingRecord movement, Procedures.DiagnosisRecord diagnosis)
        {
            return new JoinedPair<Dossiers.BillingRecord, Procedures.DiagnosisRecord>(movement, diagnosis);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MatchesEntryDate(JoinedPair<Dossiers.BillingRecord, Procedures.DiagnosisRecord> pair)
        {
            // Keeps a billing/diagnosis pair only when billing Count equals diagnosis Severity.
            return pair.First.Count == pair.Second.Severity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static OutcomeRow<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> ToWideRow(JoinedPair<Dossiers.BillingRecord, Procedures.DiagnosisRecord> pair)
        {
            // Argument order fixes all 22 type-argument positions of OutcomeRow, so swapping two
            // arguments of the same type still compiles but moves a value into another column. The
            // diagnosis side supplies Type (seventh) and the last five strings; every other value
            // comes from the billing record.
            return new OutcomeRow<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string>(pair.First.Key, pair.First.Quantity, pair.First.Code, pair.First.Unit, pair.First.Count, pair.First.Label, pair.Second.Type, pair.First.StartDate, pair.First.BeginDate, pair.First.Status, pair.First.FinalDate, pair.First.Mode, pair.First.FirstDate, pair.First.LastDate, pair.First.OpenDate, pair.First.CloseDate, pair.First.Flag, pair.Second.Month, pair.Second.Day, pair.Second.Period, pair.Second.Stamp, pair.Second.Tag);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetWideStayNumber(OutcomeRow<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> row)
        {
            // Int key from the wide row, set against the summary Sequence from GetTransferOrder.
            return row.NO_SEJ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetTransferOrder(Movements.SummaryRecord summary)
        {
            return summary.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Outcomes.StayRecord ToStayDetail(OutcomeRow<string, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> row, Movements.SummaryRecord summary)
        {
            Outcomes.StayRecord stay = new Outcomes.StayRecord();
            // Copies each OutcomeRow column into a StayRecord property in positional order.
            // Sequence receives NO_SEJ and Age receives NO_SEQ_SOUSEQ; GetDetailSequence,
            // MatchesDetailSequence and the Create*Item methods all rely on those two properties.
            stay.Finess = row.NO_SEJ_HAD;
            stay.Sequence = row.NO_SEJ;
            stay.Establishment = row.NO_SEQ;
            stay.Number = row.NO_SOUS_SEQ;
            stay.Age = row.NO_SEQ_SOUSEQ;
            stay.Sex = row.IPP;
            stay.PostalCode = row.SEXE;
            stay.BirthDate = row.DAT_NAISS;
            stay.EntryDate = row.DAT_ENT;
            stay.EntryMode = row.MODENT_PROV;
            stay.ExitDate = row.DAT_SOR;
            stay.ExitMode = row.MODSOR_DEST;
            stay.StartDate = row.DAT_DEB_SEQ;
            stay.EndDate = row.DAT_FIN_SEQ;
            stay.ActStartDate = row.DAT_DEB_SOUS_SEQ;
            stay.ActEndDate = row.DAT_FIN_SOUS_SEQ;
            stay.Category = row.DER_SOUS_SEQ;
            stay.MainDiagnosis = row.MPP;
            stay.LinkedDiagnosis = row.MPA;
            stay.Procedure = row.IK;
            stay.ProcedureCode = row.AVQ;
            stay.Weight = row.DP;
            // Gestation, Rank and Remainder are the only properties fed from the summary record.
            stay.Gestation = summary.Reference;
            stay.Rank = summary.Index;
            stay.Remainder = summary.Code;
            return stay;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetStayDetailNumber(Outcomes.StayRecord stay)
        {
            return stay.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailSequence(Outcomes.StayRecord stay)
        {
            // Age carries the value copied from NO_SEQ_SOUSEQ in ToStayDetail, which is what
            // MatchesDetailSequence compares with a header's Version.
            return stay.Age;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FileLine<string, string[]> SplitKeyValues(string line)
        {
            // Splits the line three times: the text before the first separator from lookup 564
            // becomes the key, and the second piece after splitting on lookup 570 is split again
            // on lookup 576 into the values. ToCharArray makes every character of each looked-up
            // string a separator. A line without a 570 separator yields a one-element array, so
            // index [1] throws IndexOutOfRangeException; a null line throws
            // NullReferenceException.
            return new FileLine<string, string[]>(line.Split(LocalizedText.CodeMapper.GetString(564).ToCharArray())[0], line.Split(LocalizedText.CodeMapper.GetString(570).ToCharArray())[1].Split(LocalizedText.CodeMapper.GetString(576).ToCharArray()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dossiers.BillingRecord ParseTraLine(string line)
        {
            // This wrapper adds no checks of its own; whatever BillingRecord.Parse does with a
            // malformed line applies here unchanged.
            return Dossiers.BillingRecord.Parse(line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Movements.SummaryRecord ParseAnoLine(string line)
        {
            return Movements.SummaryRecord.Parse(line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Procedures.DiagnosisRecord ParseRapssLine(string line)
        {
            return Procedures.DiagnosisRecord.Parse(line);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetGroupNumber(Records.HeaderRecord item)
        {
            // Kind is the header value compared against a stay's Sequence; the Create*Item methods
            // set it from that same Sequence.
            return item.Kind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailIdentifier(Outcomes.StayRecord stay)
        {
            return stay.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<Records.HeaderRecord, Outcomes.StayRecord> PairGroupWithDetail(Records.HeaderRecord item, Outcomes.StayRecord stay)
        {
            return new JoinedPair<Records.HeaderRecord, Outcomes.StayRecord>(item, stay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool MatchesDetailSequence(JoinedPair<Records.HeaderRecord, Outcomes.StayRecord> pair)
        {
            // Keeps a header/stay pair when Version equals the stay's Age. Since the Create*Item
            // methods copy Sequence into Kind and Age into Version, a header they produce passes
            // this test against the stay it was built from.
            return pair.First.Version == pair.Second.Age;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static GroupKey3<int, int, string, string, string> ToGroupKey(JoinedPair<Records.HeaderRecord, Outcomes.StayRecord> pair)
        {
            // Builds the grouping key from five values: header Kind and Version plus the stay's
            // Finess, Establishment and Number.
            return new GroupKey3<int, int, string, string, string>(pair.First.Kind, pair.First.Version, pair.Second.Finess, pair.Second.Establishment, pair.Second.Number);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.HeaderRecord GetGroupItem(JoinedPair<Records.HeaderRecord, Outcomes.StayRecord> pair)
        {
            // Element selector: each group holds only the header side, not the stay.
            return pair.First;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IGrouping<GroupKey3<int, int, string, string, string>, Records.HeaderRecord> IdentityGroup(IGrouping<GroupKey3<int, int, string, string, string>, Records.HeaderRecord> group)
        {
            // Returns the group unchanged, so a result selector can pass groups through as they
            // are.
            return group;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetGroupKeyNumber(IGrouping<GroupKey3<int, int, string, string, string>, Records.HeaderRecord> group)
        {
            // Reads NO_SEJ from the key; which of the five ToGroupKey values lands there is
            // decided by GroupKey3's constructor.
            return group.Key.NO_SEJ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetGroupKeySequence(IGrouping<GroupKey3<int, int, string, string, string>, Records.HeaderRecord> group)
        {
            return group.Key.NO_SEQ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetGroupKeySubSequence(IGrouping<GroupKey3<int, int, string, string, string>, Records.HeaderRecord> group)
        {
            return group.Key.NO_SOUS_SEQ;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetGroupItemCode(Records.HeaderRecord item)
        {
            return item.Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetItemLabel(Records.HeaderRecord item)
        {
            // Returns Title, the same value GetGroupItemCode returns.
            return item.Title;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ErrorBox<string> ToErrorBox(Records.HeaderRecord item)
        {
            // Wraps Title so that GetErrorCode can read it back through CODE_ERR.
            return new ErrorBox<string>(item.Title);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetErrorCode(ErrorBox<string> box)
        {
            return box.CODE_ERR;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetItemNumber(Records.HeaderRecord item)
        {
            return item.Kind;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetMovementLevel(Dossiers.BillingRecord movement)
        {
            return movement.Quantity;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<Records.HeaderRecord, Dossiers.BillingRecord> PairItemWithMovement(Records.HeaderRecord item, Dossiers.BillingRecord movement)
        {
            // Keeps the header and billing record together for IsRecentItem and ToLineCheck.
            return new JoinedPair<Records.HeaderRecord, Dossiers.BillingRecord>(item, movement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsRecentItem(JoinedPair<Records.HeaderRecord, Dossiers.BillingRecord> pair)
        {
            // Joins three conditions with &&, evaluated left to right and stopping at the first
            // false: Version must equal billing Count; CloseDate must be strictly later than a
            // date parsed from lookup 582 with DATE_FORMAT and DATE_PROVIDER; and Title must start
            // with one of three looked-up prefixes. The date is parsed again on every call, and
            // ParseExact throws FormatException if the lookup value does not fit DATE_FORMAT.
            // StartsWith(string) compares culture-sensitively.
            return pair.First.Version == pair.Second.Count && pair.Second.CloseDate > System.DateTime.ParseExact(LocalizedText.CodeMapper.GetString(582), QUATEVIA.API.PP.COMMUN.Utils.DATE_FORMAT, (IFormatProvider)QUATEVIA.API.PP.COMMUN.Utils.DATE_PROVIDER) && (pair.First.Title.StartsWith(LocalizedText.CodeMapper.GetString(606)) || pair.First.Title.StartsWith(LocalizedText.CodeMapper.GetString(612)) || pair.First.Title.StartsWith(LocalizedText.CodeMapper.GetString(618)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static KeyedText<int, string> ToLineCheck(JoinedPair<Records.HeaderRecord, Dossiers.BillingRecord> pair)
        {
            // Reduces the pair to the billing record's Sequence and the header's Title, dropping
            // every other field.
            return new KeyedText<int, string>(pair.Second.Sequence, pair.First.Title);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsNotBlockingError(KeyedText<int, string> check)
        {
            // True when CODE_ERR is absent from LOF_ERR_NON_BLOQ, so a filter using it drops every
            // code listed there.
            return !QUATEVIA.API.PP.HAD.PAPRICA.PapricaSeqErrCodes.LOF_ERR_NON_BLOQ.Contains(check.CODE_ERR);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Counter<int> ToLineNumber(KeyedText<int, string> check)
        {
            // Keeps only NO_LIG, wrapped in a Counter that GetLineNumber unwraps.
            return new Counter<int>(check.NO_LIG);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetLineNumber(Counter<int> counter)
        {
            return counter.NO_LIG;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsExitAfterPeriod(Outcomes.StayRecord stay)
        {
            // Instance method because LastDayOfPeriod needs this object's Period and Year. A stay
            // whose ExitDate equals DATE_FIN_DEFAUT is never flagged; otherwise it is flagged only
            // when strictly later than the returned date, so an ExitDate equal to it gives false.
            return stay.ExitDate != QUATEVIA.API.PP.COMMUN.Utils.DATE_FIN_DEFAUT && stay.ExitDate > QUATEVIA.API.PP.COMMUN.Utils.LastDayOfPeriod(Period, Year);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.HeaderRecord CreateExitItem(Outcomes.StayRecord stay)
        {
            Records.HeaderRecord item = new Records.HeaderRecord();
            // Kind and Version copy Sequence and Age so the item pairs back with its own stay
            // under GetGroupNumber and MatchesDetailSequence; Title holds the value of lookup 624.
            item.Kind = stay.Sequence;
            item.Version = stay.Age;
            item.Title = LocalizedText.CodeMapper.GetString(624);
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDischargeAfterPeriod(Outcomes.StayRecord stay)
        {
            // Same test as IsExitAfterPeriod, applied to EndDate instead of ExitDate.
            return stay.EndDate != QUATEVIA.API.PP.COMMUN.Utils.DATE_FIN_DEFAUT && stay.EndDate > QUATEVIA.API.PP.COMMUN.Utils.LastDayOfPeriod(Period, Year);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.HeaderRecord CreateDischargeItem(Outcomes.StayRecord stay)
        {
            Records.HeaderRecord item = new Records.HeaderRecord();
            item.Kind = stay.Sequence;
            item.Version = stay.Age;
            // Same shape as CreateExitItem; only the lookup used for Title differs.
            item.Title = LocalizedText.CodeMapper.GetString(636);
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailOrder(Outcomes.StayRecord stay)
        {
            // Stay Sequence and, below, program Sequence are the two int keys that
            // PairDetailWithProgram brings together.
            return stay.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetProgramOrder(Records.UnitStay.UnitStayRecord program)
        {
            return program.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> PairDetailWithProgram(Outcomes.StayRecord stay, Records.UnitStay.UnitStayRecord program)
        {
            return new JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord>(stay, program);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool DiffersFromProgram(JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> pair)
        {
            // Flags the pair when the stay's Sex differs from the program Code; string != compares
            // by value, and two nulls count as equal.
            return pair.First.Sex != pair.Second.Code;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.HeaderRecord CreateItemFromProgram(JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> pair)
        {
            Records.HeaderRecord item = new Records.HeaderRecord();
            item.Kind = pair.First.Sequence;
            item.Version = pair.First.Age;
            // Same keying as CreateExitItem, so the item returns to its stay; Title comes from
            // lookup 648.
            item.Title = LocalizedText.CodeMapper.GetString(648);
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailPosition(Outcomes.StayRecord stay)
        {
            return stay.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetProgramPosition(Records.UnitStay.UnitStayRecord program)
        {
            return program.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> PairDetailWithProgramLink(Outcomes.StayRecord stay, Records.UnitStay.UnitStayRecord program)
        {
            return new JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord>(stay, program);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool DiffersInUnit(JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> pair)
        {
            // Flags the pair when BirthDate and StartDate differ; DateTime equality compares ticks
            // only, so equal instants with different Kind count as equal.
            return pair.First.BirthDate != pair.Second.StartDate;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Records.HeaderRecord CreateItemFromDetailPair(JoinedPair<Outcomes.StayRecord, Records.UnitStay.UnitStayRecord> pair)
        {
            Records.HeaderRecord item = new Records.HeaderRecord();
            item.Kind = pair.First.Sequence;
            item.Version = pair.First.Age;
            // Built like CreateItemFromProgram; the only difference is that Title comes from
            // lookup 660.
            item.Title = LocalizedText.CodeMapper.GetString(660);
            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetDetailLocation(Outcomes.StayRecord stay)
        {
            // Sequence is the key on both sides again, as in GetDetailOrder and GetProgramOrder.
            return stay.Sequence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int GetProgramLocation(Records.UnitStay.UnitStayRecord program)
        {
            return program.Sequence;
        }
    }
}
