/*
 * ProcessFile copies the RAPSS file line by line into a new file with the same path plus "2".
 * Lines whose 1-based numbers come out of a LINQ join of error segments with records are written
 * cut short and prefixed with "#". Every other line is written unchanged. The static helpers below
 * are shaped as LINQ key selectors, result selectors, group builders and Where predicates. They
 * key on int members such as Amount, Sequence and Total, pair both sides into JoinedPair, keep
 * pairs whose sequence fields match, and project them into flat record types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using QUATEVIA.API.PP.COMMUN;
using Records.Act;
using Records.Reimbursement;
using Records.Procedure;
using Records.Supplement;
using Records.Transfer;
using Records.Extension;
using Movements;

namespace QUATEVIA.API.Joins
{
    /// <summary>
    /// Génération du fichier RAPSS en cohérence entre partenaire EXOQN
    /// et hébergeur (avec prise en compte des séquences).
    /// </summary>
    public partial class HadController : IHadController
    {
        #region traitement fichier RAPSS

        /// <summary>
        /// Traitement du fichier RAPSS EXOQN pour correspondance avec les
        /// créations de RUM sur la base de l'hébergeur.
        /// </summary>
        private void ProcessFile()
        {
            // These counts are read again from fixed columns of each flagged line, so nothing
            // carries over from one line to the next.
            int nbControlErreurs, nbIndicateurs, nbSeqER;
            // Both streams are declared outside the try so the finally block can close whichever
            // ones were opened.
            StreamReader readerRAPSS = null;
            StreamWriter writerRAPSS = null;

            try
            {
                // ouverture des fichiers en lecture / ecriture
                readerRAPSS = new StreamReader(this.RapssFile, Encoding.Default);
                // on met le résultat dans le même répertoire
                writerRAPSS = new StreamWriter(String.Format("{0}2", this.RapssFile), false, Encoding.Default);   // false : overwrite file;

                // numéros des lignes RAPSS à tronquer
                List<int> lst_no_sejours = this.errorSegments
                    .Join(this.traRecords, GetRecordEntitySequenceLast, GetRowNumber, PairRecordWithRow)
                    .Where(IsValidDatedRecord)
                    .Select(CreateLigatureError)
                    .Where(IsBlockingErrorCode)
                    .Select(WrapLigatureNumber)
                    .Select(GetLigatureNumber)
                    .ToList();

                // lecture lignes fichier RAPSS en lecture seule
                string ligneLue = String.Empty;
                // Counts lines from 1 so it can be compared with the line numbers in
                // lst_no_sejours.
                int cpt = 0;
                while ((ligneLue = readerRAPSS.ReadLine()) != null)
                {

                    #region control erreurs

                    // Incremented before the lookup, so the first line read is number 1.
                    cpt++;

                    // IndexOf scans the whole list once per line; a number listed twice still
                    // flags its line only once.
                    if (lst_no_sejours.IndexOf(cpt) > -1)
                    {
                        // controle erreurs
                        nbControlErreurs = Utils.SafeConvert<int>(ligneLue.Substring(111, 2), 0);
                        // indicateurs
                        nbIndicateurs = Utils.SafeConvert<int>(ligneLue.Substring(139, 3), 0);

                        // seq
                        nbSeqER = Utils.SafeConvert<int>(
                            ligneLue.Substring(
                                142 + nbControlErreurs * 6 + nbIndicateurs * 17 + 12,
                                1), 0);

                        // The kept length is 142 + 6 per error control + 17 per indicator + 12 + 1
                        // seq digit + 5 per sequence + 2. With 2 controls, 1 indicator and seq
                        // digit 3, the digit sits at offset 183 and 201 characters are kept.
                        // Substring throws ArgumentOutOfRangeException when a flagged line is
                        // shorter than any offset it uses, beginning with 113 characters for the
                        // first read.
                        writerRAPSS.WriteLine("#" +
                            ligneLue.Substring(0,
                                142 +
                                nbControlErreurs * 6 + nbIndicateurs * 17 + 12 + 1
                                + nbSeqER * 5 + 2));
                    }
                    else
                    {
                        // ReadLine strips the line ending and WriteLine appends
                        // Environment.NewLine, so every line ends with the platform newline in the
                        // output.
                        writerRAPSS.WriteLine(ligneLue);
                    }

                    #endregion
                }
            }
            catch
            {
                // Rethrows the same exception with its stack intact; the finally block below still
                // closes both streams, leaving any partial output on disk.
                throw;
            }
            finally
            {
                // The reader is null only if opening the input failed.
                if (readerRAPSS != null)
                {
                    readerRAPSS.Close();
                }
                // Closing the writer flushes its buffered lines; without it the end of the output
                // file could be lost.
                if (writerRAPSS != null)
                {
                    writerRAPSS.Close();
                }
            }
        }

        #endregion

        /// <summary>
        /// Amount is the key shared by every join on reimbursement records. ReadGroupKey,
        /// ReadItemAmount and ReadAmountKey read the same member.
        /// </summary>
        private static int ReadPrimaryKey(ReimbursementRecord record)
        {
            return record.Amount;
        }

        /// <summary>
        /// Builds one GroupMax per group from its int key and the largest Total found by
        /// ReadSousSeqEnd. Groups produced by GroupBy are never empty, so Max does not throw here.
        /// </summary>
        private static GroupMax<int, int> BuildGroupMax(IGrouping<int, ReimbursementRecord> group)
        {
            return new GroupMax<int, int>(group.Key, group.Max(ReadSousSeqEnd));
        }

        /// <summary>
        /// Returns Amount, the same member ReadPrimaryKey reads, so grouping with it gathers
        /// records that have equal Amount.
        /// </summary>
        private static int ReadGroupKey(ReimbursementRecord record)
        {
            return record.Amount;
        }

        /// <summary>
        /// Key for the GroupMax side of a join; it returns that object's NO_SEQ_ENT.
        /// </summary>
        private static int ReadGroupMax(GroupMax<int, int> groupMax)
        {
            return groupMax.NO_SEQ_ENT;
        }

        /// <summary>
        /// Result selector that keeps both joined objects so later predicates can compare fields
        /// from each side.
        /// </summary>
        private static JoinedPair<ReimbursementRecord, GroupMax<int, int>> PairWithSequence(ReimbursementRecord a, GroupMax<int, int> b)
        {
            return new JoinedPair<ReimbursementRecord, GroupMax<int, int>>(a, b);
        }

        /// <summary>
        /// Keeps a pair only when the record's Total equals NO_SEQ_SOUSEQ_MAX. Records that share
        /// that Total all pass, so ties yield several pairs.
        /// </summary>
        private static bool IsSequenceEnd(JoinedPair<ReimbursementRecord, GroupMax<int, int>> pair)
        {
            return pair.a.Total == pair.b.NO_SEQ_SOUSEQ_MAX;
        }

        /// <summary>
        /// Copies twelve fields from the record side only and drops the GroupMax. Argument order
        /// decides which generic slot, and so which named member, each value lands in.
        /// </summary>
        private static ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> ToSummary(JoinedPair<ReimbursementRecord, GroupMax<int, int>> pair)
        {
            return new ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>(
                pair.a.Key, pair.a.Code, pair.a.Amount, pair.a.Quantity, pair.a.Total, pair.a.Note,
                pair.a.StartDate, pair.a.EndDate, pair.a.Mode, pair.a.FirstDate, pair.a.Status, pair.a.Flag);
        }

        /// <summary>
        /// Join key for the summary side, read from its NO_SEQ_ENT.
        /// </summary>
        private static int ReadSummaryId(ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> record)
        {
            return record.NO_SEQ_ENT;
        }

        /// <summary>
        /// Join key for the procedure side; ReadEntrySequenceKey and ReadProcedureSequence read the
        /// same Sequence member.
        /// </summary>
        private static int ReadEntrySequence(ProcedureRecord record)
        {
            return record.Sequence;
        }

        private static JoinedPair<ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ProcedureRecord> PairWithEntry(ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string> a, ProcedureRecord b)
        {
            return new JoinedPair<ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ProcedureRecord>(a, b);
        }

        /// <summary>
        /// Keeps the pair when the summary's NO_SEQ_SOUSEQ equals the procedure's Severity.
        /// </summary>
        private static bool IsSequenceOfSub(JoinedPair<ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ProcedureRecord> pair)
        {
            return pair.a.NO_SEQ_SOUSEQ == pair.b.Severity;
        }

        /// <summary>
        /// Fills every field of the SupplementRecord from the summary side except Label, which is
        /// taken from the procedure's Phase.
        /// </summary>
        private static SupplementRecord BuildSequenceRecord(JoinedPair<ExtendedRecord<string, string, int, int, int, string, DateTime, DateTime, string, DateTime, string, string>, ProcedureRecord> pair)
        {
            SupplementRecord record = new SupplementRecord();
            record.Finess = pair.a.NO_ENTREE;
            record.Category = pair.a.NO_FACT;
            record.Sequence = pair.a.NO_SEQ_ENT;
            record.Count = pair.a.NO_SEQ_FACT;
            record.Amount = pair.a.NO_SEQ_SOUSEQ;
            record.Code = pair.a.IPP;
            record.Label = pair.b.Phase;
            record.StartDate = pair.a.DAT_NAISS;
            record.EndDate = pair.a.DAT_ENT;
            record.Mode = pair.a.MODENT_PROV;
            record.ExitDate = pair.a.DAT_SOR;
            record.Unit = pair.a.MODSOR_DEST;
            record.Status = pair.a.DER_SOUS_SEQ;
            return record;
        }

        /// <summary>
        /// Supplies the value that BuildGroupMax maximises within each group.
        /// </summary>
        private static int ReadSousSeqEnd(ReimbursementRecord record)
        {
            return record.Total;
        }

        /// <summary>
        /// Composite grouping key made of Sequence and Code, so each (Sequence, Code) combination
        /// forms its own group.
        /// </summary>
        private static CodeLabel<int, string> EntryKeyPair(ProcedureRecord record)
        {
            return new CodeLabel<int, string>(record.Sequence, record.Code);
        }

        /// <summary>
        /// Keeps the group's Sequence and Code with the largest Modifier under the default string
        /// comparer; for "A", "C" and "B" it keeps "C". Enumerable.Max skips null strings and
        /// returns null only if every Modifier is null.
        /// </summary>
        private static CodeGroup<int, string, string> BuildCodeGroup(IGrouping<CodeLabel<int, string>, ProcedureRecord> group)
        {
            int noSeqEnt = group.Key.NO_SEQ_ENT;
            string noSeq = group.Key.NO_SEQ;
            return new CodeGroup<int, string, string>(noSeqEnt, noSeq, group.Max<ProcedureRecord, string>(ReadModifierKey));
        }

        private static int ReadEntrySequenceKey(ProcedureRecord record)
        {
            return record.Sequence;
        }

        /// <summary>
        /// Join key for the code-group side, read from its NO_SEQ_ENT.
        /// </summary>
        private static int ReadNameGroupEnt(CodeGroup<int, string, string> group)
        {
            return group.NO_SEQ_ENT;
        }

        /// <summary>
        /// Result selector pairing a procedure with its code group.
        /// </summary>
        private static JoinedPair<ProcedureRecord, CodeGroup<int, string, string>> PairWithNameGroup(ProcedureRecord a, CodeGroup<int, string, string> b)
        {
            return new JoinedPair<ProcedureRecord, CodeGroup<int, string, string>>(a, b);
        }

        /// <summary>
        /// Keeps only the procedure whose Code and Modifier both equal the group's values, which
        /// selects the one holding the largest Modifier. The == operator compares strings by
        /// ordinal value.
        /// </summary>
        private static bool IsNameGroupMatch(JoinedPair<ProcedureRecord, CodeGroup<int, string, string>> pair)
        {
            return pair.a.Code == pair.b.NO_SEQ && pair.a.Modifier == pair.b.SOUSEQ_MAX;
        }

        /// <summary>
        /// Copies eight procedure fields into a FlatRecord and drops the code group.
        /// </summary>
        private static FlatRecord<int, string, int, string, string, string, string, string> ToFlatRecord(JoinedPair<ProcedureRecord, CodeGroup<int, string, string>> pair)
        {
            return new FlatRecord<int, string, int, string, string, string, string, string>(
                pair.a.Sequence, pair.a.Code, pair.a.Severity, pair.a.Unit, pair.a.Rank, pair.a.Mode, pair.a.Date, pair.a.Tail);
        }

        /// <summary>
        /// Join key for the flat side, read from its NO_SEQ_ENT.
        /// </summary>
        private static int ReadFlatEnt(FlatRecord<int, string, int, string, string, string, string, string> record)
        {
            return record.NO_SEQ_ENT;
        }

        /// <summary>
        /// Reimbursement-side key, again Amount.
        /// </summary>
        private static int ReadItemAmount(ReimbursementRecord record)
        {
            return record.Amount;
        }

        /// <summary>
        /// Result selector pairing a flat record with a reimbursement record.
        /// </summary>
        private static JoinedPair<FlatRecord<int, string, int, string, string, string, string, string>, ReimbursementRecord> PairWithFlat(FlatRecord<int, string, int, string, string, string, string, string> a, ReimbursementRecord b)
        {
            return new JoinedPair<FlatRecord<int, string, int, string, string, string, string, string>, ReimbursementRecord>(a, b);
        }

        /// <summary>
        /// Keeps the pair when the flat record's NO_SEQ_SOUSEQ equals the reimbursement record's
        /// Total.
        /// </summary>
        private static bool IsFlatSousSeqMatch(JoinedPair<FlatRecord<int, string, int, string, string, string, string, string>, ReimbursementRecord> pair)
        {
            return pair.a.NO_SEQ_SOUSEQ == pair.b.Total;
        }

        /// <summary>
        /// The first six fields come from the reimbursement side and the last five from the flat
        /// side.
        /// </summary>
        private static TransferRecord BuildResultRecord(JoinedPair<FlatRecord<int, string, int, string, string, string, string, string>, ReimbursementRecord> pair)
        {
            TransferRecord record = new TransferRecord();
            record.Sequence = pair.b.Amount;
            record.Rank = pair.b.Quantity;
            record.Code = pair.b.Unit;
            record.Count = pair.b.Total;
            record.StartDate = pair.b.OpenDate;
            record.EndDate = pair.b.CloseDate;
            record.Mode = pair.a.MPP;
            record.Unit = pair.a.MPA;
            record.Destination = pair.a.IK;
            record.Reason = pair.a.AVQ;
            record.Tag = pair.a.DP;
            return record;
        }

        /// <summary>
        /// Selector that BuildCodeGroup passes to Max.
        /// </summary>
        private static string ReadModifierKey(ProcedureRecord record)
        {
            return record.Modifier;
        }

        /// <summary>
        /// Yet another reader of Amount, so any join that uses it matches on Amount.
        /// </summary>
        private static int ReadAmountKey(ReimbursementRecord record)
        {
            return record.Amount;
        }

        private static int ReadProcedureSequence(ProcedureRecord record)
        {
            return record.Sequence;
        }

        /// <summary>
        /// Result selector pairing a reimbursement record with a procedure.
        /// </summary>
        private static JoinedPair<ReimbursementRecord, ProcedureRecord> PairWithProcedure(ReimbursementRecord a, ProcedureRecord b)
        {
            return new JoinedPair<ReimbursementRecord, ProcedureRecord>(a, b);
        }

        /// <summary>
        /// Keeps the pair when the reimbursement record's Total equals the procedure's Severity.
        /// </summary>
        private static bool IsTotalSeverityMatch(JoinedPair<ReimbursementRecord, ProcedureRecord> pair)
        {
            return pair.a.Total == pair.b.Severity;
        }

        /// <summary>
        /// Interleaves both sides: the procedure's Phase takes the ninth slot and its last five
        /// fields take the final slots. Every other slot comes from the reimbursement record.
        /// </summary>
        private static CombinedRecord<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> BuildCombinedRecord(JoinedPair<ReimbursementRecord, ProcedureRecord> pair)
        {
            return new CombinedRecord<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string>(
                pair.a.Key, pair.a.Code, pair.a.Amount, pair.a.Quantity, pair.a.Unit, pair.a.Label, pair.a.Total, pair.a.Note,
                pair.b.Phase, pair.a.StartDate, pair.a.EndDate, pair.a.Mode, pair.a.FirstDate, pair.a.Status,
                pair.a.OpenDate, pair.a.CloseDate, pair.a.ReviewDate, pair.a.ClosingDate, pair.a.Flag,
                pair.b.Unit, pair.b.Rank, pair.b.Mode, pair.b.Date, pair.b.Tail);
        }

        /// <summary>
        /// Join key for the combined side, read from its NO_SEQ_ENT.
        /// </summary>
        private static int ReadCombinedEnt(CombinedRecord<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> record)
        {
            return record.NO_SEQ_ENT;
        }

        /// <summary>
        /// Join key for the summary side, read from its Sequence.
        /// </summary>
        private static int ReadSummarySequence(SummaryRecord record)
        {
            return record.Sequence;
        }

        /// <summary>
        /// Takes both objects directly, which fits a Join result selector. It copies the combined
        /// fields in order and adds three summary fields (Reference, Index and Code) into Tail,
        /// Rank and Suffix.
        /// </summary>
        private static ExtensionRecord BuildOutputRecord(CombinedRecord<string, string, int, int, string, string, int, string, string, DateTime, DateTime, string, DateTime, string, DateTime, DateTime, DateTime, DateTime, string, string, string, string, string, string> combined, SummaryRecord summary)
        {
            ExtensionRecord record = new ExtensionRecord();
            record.Finess = combined.NO_ENTREE;
            record.Category = combined.NO_FACT;
            record.Sequence = combined.NO_SEQ_ENT;
            record.Count = combined.NO_SEQ_FACT;
            record.Code = combined.NO_SEQ;
            record.Label = combined.NO_SOUS_SEQ;
            record.Amount = combined.NO_SEQ_SOUSEQ;
            record.Unit = combined.IPP;
            record.Mode = combined.SEXE;
            record.StartDate = combined.DAT_NAISS;
            record.EndDate = combined.DAT_ENT;
            record.Status = combined.MODENT_PROV;
            record.OpenDate = combined.DAT_SOR;
            record.Flag = combined.MODSOR_DEST;
            record.FirstDate = combined.DAT_DEB_SEQ;
            record.LastDate = combined.DAT_FIN_SEQ;
            record.ClosingDate = combined.DAT_DEB_SOUS_SEQ;
            record.ReviewDate = combined.DAT_FIN_SOUS_SEQ;
            record.Note = combined.DER_SOUS_SEQ;
            record.Reference = combined.MPP;
            record.Kind = combined.MPA;
            record.Version = combined.IK;
            record.Remark = combined.AVQ;
            record.Comment = combined.DP;
            record.Tail = summary.Reference;
            record.Rank = summary.Index;
            record.Suffix = summary.Code;
            return record;
        }

        /// <summary>
        /// Output records can be keyed by Sequence here or by Amount below.
        /// </summary>
        private static int ReadOutputSequence(ExtensionRecord record)
        {
            return record.Sequence;
        }

        private static int ReadOutputAmount(ExtensionRecord record)
        {
            return record.Amount;
        }

        /// <summary>
        /// The first part of one split becomes the key, and the second part of another split is
        /// split again into an array. Both splits use separators built from StringTable entries. A
        /// line without the second separator has no element [1], so an IndexOutOfRangeException is
        /// thrown.
        /// </summary>
        private static FileLine<string, string[]> SplitLine(string line)
        {
            return new FileLine<string, string[]>(
                line.Split(StringTable.NTJjhhbc7(1588).ToCharArray())[0],
                line.Split(StringTable.NTJjhhbc7(1594).ToCharArray())[1].Split(StringTable.NTJjhhbc7(1600).ToCharArray()));
        }
    }
}
