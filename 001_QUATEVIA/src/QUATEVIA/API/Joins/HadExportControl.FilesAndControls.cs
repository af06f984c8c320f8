/*
 * Checks that the four input files exist, runs a chain of checks that append anomaly items to
 * errorSegments, and then writes reports from that list. WriteAnomalyFile joins errorSegments with
 * stayRecords and writes two parallel report files, one line per group. WriteRAPFile joins
 * errorSegments with traRecords to pick RAPSS line numbers, then copies the RAPSS file, cutting
 * short each picked line. Both writers only read errorSegments, so RunControls has to fill it
 * first. Each output path is its source path with "2" appended, and any existing file there is
 * overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using QUATEVIA.API.PP.COMMUN;
using Records;

namespace QUATEVIA.API.Joins
{
    /// <summary>
    /// Provide access to compute DGF file and produce : 
    /// -an anomaly report.
    /// -an updated rapss file.
    /// </summary>
    public partial class HadExportControl :  IHadController
    {
        private const string NO_EXIST = "File does not exist";
        /// <summary>
        /// Seven semicolon-separated fields, one for each of the seven arguments at each Write
        /// call; anomaly codes follow on the same line as extra ";code" fields through GUILLEMET.
        /// </summary>
        private const string LIGNE_RAPSS = "{0};{1};{2};{3};{4};{5};{6}";
        private const string LIGNE_PMSI = "{0};{1};{2};{3};{4};{5};{6}";
        private const string GUILLEMET = ";{0}";
        /// <summary>
        /// "{0}2" appends the digit to the whole path, so "result.csv" becomes "result.csv2", after
        /// the extension.
        /// </summary>
        private const string ANO_PMSI_FILE = "{0}2";
        private const string NEW_RAP_FILE = "{0}2";

        /// <summary>
        /// Check file exist !
        /// </summary>
        private void CheckFile()
        {
            try
            {
                // NO RAPSS
                if (string.IsNullOrEmpty(RapssFile) || !File.Exists(RapssFile))
                {
                    // The message ends in " : " and the path is carried in the exception's
                    // FileName property, not in the message text.
                    throw new FileNotFoundException(NO_EXIST + " : ", RapssFile);
                }

                if (string.IsNullOrEmpty(TraFile) || !File.Exists(TraFile) )
                {
                    throw new FileNotFoundException(NO_EXIST + " : ", TraFile);
                }

                if (string.IsNullOrEmpty(LegFile) || !File.Exists(LegFile))
                {
                    throw new FileNotFoundException(NO_EXIST + " : ", LegFile);
                }

                if (string.IsNullOrEmpty(AnoFile) || !File.Exists(AnoFile))
                {
                    throw new FileNotFoundException(NO_EXIST + " : ", AnoFile);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Write anomaly file !
        /// PMSI / RAPSS !
        /// </summary>
        private void WriteAnomalyFile()
        {
            StreamWriter srw = null;
            StreamWriter srwpmsi = null;
            try
            {
                // The false append argument truncates any previous report at this path.
                srw = new StreamWriter(ResultFile, false, Encoding.Default);
                srwpmsi = new StreamWriter(String.Format(ANO_PMSI_FILE, ResultFile), false, Encoding.Default);

                // Inner join: a segment whose group number matches no stay record is dropped, and
                // a segment matching several stay records yields one pair per match.
                var rJoin = from ssu in errorSegments
                            join ps in stayRecords
                            on GetGroupNumber(ssu) equals GetDetailIdentifier(ps)
                            select PairGroupWithDetail(ssu, ps);


                var rGP = from ssu in rJoin
                          where MatchesDetailSequence(ssu)
                          group GetGroupItem(ssu) by ToGroupKey(ssu) into ssugrp
                          select IdentityGroup(ssugrp);

                // Sorting by number, then sequence, then sub-sequence fixes the line order of both
                // reports, whatever order the checks appended in.
                var distinctOrders = rGP.Distinct().OrderBy(x => GetGroupKeyNumber(x)).ThenBy(x => GetGroupKeySequence(x)).ThenBy(x => GetGroupKeySubSequence(x));

                foreach (var rssgrp in distinctOrders)
                {
                    // The last value counts distinct codes in the group. Period 3 is printed as "03"
                    // and NO_SEJ 42 as "00042".
                    srw.Write(LIGNE_RAPSS, Finess, Period.ToString().PadLeft(2, '0'), Year, rssgrp.Key.NO_SEJ.ToString().PadLeft(5, '0'), rssgrp.Key.NO_SEQ, rssgrp.Key.NO_SOUS_SEQ, rssgrp.Select(x => GetGroupItemCode(x)).Distinct().Count());
                    // The PMSI line differs from the RAPSS line by using NO_SEJ_HAD without
                    // padding and by counting distinct labels instead of distinct codes.
                    srwpmsi.Write(LIGNE_PMSI, Finess, Period.ToString().PadLeft(2, '0'), Year, rssgrp.Key.NO_SEJ_HAD, rssgrp.Key.NO_SEQ, rssgrp.Key.NO_SOUS_SEQ, rssgrp.Select(x => GetItemLabel(x)).Distinct().Count());

                    var anogrp = (from rp in rssgrp select ToErrorBox(rp)).Distinct();

                    // Codes are appended in ascending GetErrorCode order, each with a leading
                    // semicolon, so one line holds seven fields plus one per code.
                    foreach (var anoerr in anogrp.OrderBy(x => GetErrorCode(x)))
                    {
                        srw.Write(GUILLEMET, anoerr.CODE_ERR);
                        srwpmsi.Write(GUILLEMET, anoerr.CODE_ERR);
                    }

                    srw.WriteLine();
                    srwpmsi.WriteLine();

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Both writers are closed here even when opening the second one or running the
                // query throws, which flushes what was already written.
                if (srw != null) srw.Close();
                if (srwpmsi != null) srwpmsi.Close();
            }

        }

        /// <summary>
        /// Write rapss file result !
        /// </summary>
        private void WriteRAPFile()
        {
            Int32 reste = 0;
            Int32 quotient = 0;
            Int32 nbCodeDgf = 0;
            Int32 secondCount = 0;
            Int32 firstCount = 0;

            StreamReader strd = null;
            StreamWriter strfile_w2 = null;
            try
            {
                strd = new StreamReader(RapssFile, Encoding.Default);
                strfile_w2 = new StreamWriter(string.Format(NEW_RAP_FILE, RapssFile), false, Encoding.Default);

                // Segments are matched to TRA records on item number against movement level; a
                // segment with no match produces no line number.
                var rGPP = from frg in errorSegments
                           join frd in traRecords
                           on GetItemNumber(frg) equals GetMovementLevel(frd)
                           select PairItemWithMovement(frg, frd);

                var rD = from rtq in rGPP
                         where IsRecentItem(rtq)
                         select ToLineCheck(rtq);

                // Only rows that pass both the recent-item and the not-blocking filters contribute
                // a line number.
                var ddlinesrap = from rd in rD
                                 where IsNotBlockingError(rd)
                                 select GetLineNumber(ToLineNumber(rd));

                // May hold the same line number more than once; a line is still written only once.
                var lineNumbers = ddlinesrap.ToList();

                

                string ligne = String.Empty;
                var lineCount = 0;

                while ((ligne = strd.ReadLine()) != null)
                {
                    lineCount++;

                    // A line is flagged when its 1-based position equals the Sequence of a billing
                    // record with a blocking anomaly, so TRA line n must describe RAPSS line n.
                    if ( lineNumbers.IndexOf(lineCount) > -1 )
                    {

                        // Four counts are read from fixed columns (one digit at 104, one at 105,
                        // two at 106, three at 134), each through SafeConvert with 0 as the
                        // fallback argument.
                        firstCount = QUATEVIA.API.PP.COMMUN.Utils.SafeConvert<int>(ligne.Substring(104, 1), 0);
                        secondCount = QUATEVIA.API.PP.COMMUN.Utils.SafeConvert<int>(ligne.Substring(105, 1), 0);
                        reste = QUATEVIA.API.PP.COMMUN.Utils.SafeConvert<int>(ligne.Substring(106, 2), 0);
                        quotient = QUATEVIA.API.PP.COMMUN.Utils.SafeConvert<int>(ligne.Substring(134, 3), 0);

                        // The digit read sits at 137 + 6 per first, second and reste count + 17
                        // per quotient + 12; with counts 1, 0, 2 and 1 that is 137 + 6 + 0 + 12 +
                        // 17 + 12 = 184.
                        nbCodeDgf = QUATEVIA.API.PP.COMMUN.Utils.SafeConvert<int>(ligne.Substring(137 + (firstCount * 6) + (secondCount * 6) + (reste * 6) + (quotient * 17) + 12, 1), 0);

                        // The kept prefix runs through that digit plus 5 characters per nbCodeDgf
                        // and 2 more, so with position 184 and nbCodeDgf 3 the first 184 + 1 + 15
                        // + 2 = 202 characters are written. A line shorter than a computed
                        // position throws ArgumentOutOfRangeException, and the finally block still
                        // closes both files.
                        strfile_w2.WriteLine(ligne.Substring(0, 137 + (firstCount * 6) + (secondCount * 6) + (reste * 6) + (quotient * 17) + 12 + 1 + (nbCodeDgf * 5) + 2));
                    }
                    else
                    {
                        strfile_w2.WriteLine(ligne);
                    }

                }
            }
            catch
            {
                throw;
            }
            finally
            {
                if (strd != null) strd.Close();
                if (strfile_w2 != null) strfile_w2.Close();
            }
        }
        /// <summary>
        /// Every check only appends to errorSegments. The writers read that list, so all checks have
        /// to run before them. Calling a check twice adds its anomalies twice.
        /// </summary>
        private void RunControls()
        {
            // An exception in any check stops the ones after it, leaving errorSegments with
            // whatever was appended up to then.
            try
            {
                AddProgramDifferences();

                AppendUnitDifferences();
                AppendPrimaryKeyChanges();
                AppendSecondaryKeyChanges();

                AppendTertiaryCodeChanges();

                AppendEndDateChanges();

                AppendDestinationChanges();

                AddGroupCountIssues();

                AddStartDateMismatches();

                AppendPendingOpenDates();

                AddSameDayTransfers();
                AddCompletedDateMatches();

                AddExitsAfterPeriod();

                AddDischargesAfterPeriod();

                AppendActiveDateMatches();

                AddAdmissionMismatches();

                AddDischargeMismatches();

                AddOriginMismatches();

                AddDestinationMismatches();

                AddUnitMismatches();

                AddModeMismatches();

                AddActStartMismatches();

                AddScheduleGapIssues();

                AddBlankLabelsOnDate();
            }
            catch
            {
                throw;
            }
        }                       
        private void AddExitsAfterPeriod()
        {
            try
            {
                // AddRange enumerates the query at once, so the rows are taken from stayRecords as
                // it is now. Each matching row gives one anomaly with the fixed DGF code.
                var anomalies = stayRecords.Where(IsExitAfterPeriod).Select(CreateExitItem);

                errorSegments.AddRange(anomalies);
            }
            catch
            {
                throw;
            }

        }
        private void AddDischargesAfterPeriod()
        {
            try
            {

                // Same pattern as AddExitsAfterPeriod: one item from CreateDischargeItem for each
                // stay record that IsDischargeAfterPeriod accepts.
                var anomalies = stayRecords.Where(IsDischargeAfterPeriod).Select(CreateDischargeItem);

                errorSegments.AddRange(anomalies);
            }
            catch
            {
                throw;
            }
        }
        private void AddProgramDifferences()
        {
            try
            {
                // One anomaly per joined pair, so several unit stay records for one stay give several
                // anomalies.
                var anomalies = from row in stayRecords
                              join stock in unitStayRecords on GetDetailOrder(row) equals GetProgramOrder(stock)
                              select PairDetailWithProgram(row, stock) into pair
                              where DiffersFromProgram(pair)
                              select CreateItemFromProgram(pair);

                errorSegments.AddRange(anomalies);
            }
            catch
            {
                throw;
            }
        }
    }
}
