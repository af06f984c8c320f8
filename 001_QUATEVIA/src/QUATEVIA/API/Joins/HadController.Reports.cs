/*
 * Writes two semicolon-separated reports of error segments: one to ResultFile and a companion to
 * the same path with "2" appended. Each method inner-joins errorSegments to mainRecords on
 * Sequence, keeps pairs whose segment Rank equals the record's Count, groups them, and writes one
 * line per group to each file. The first file identifies a group by zero-padded sequence and rank,
 * and the second by fields of the main record. The two methods write to the same two paths, so
 * each call replaces the files that any earlier call wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Records.Act;
using Records.Extension;


namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        /// <summary>
        /// Génère le fichier fonctionnel et technique
        /// Permet de lister les segments en erreurs
        /// </summary>
        private void WriteSummaryReport()
        {

            // Both writers are declared outside the try so the finally block can close whichever
            // one was opened. If the second constructor throws, the first writer is still closed.
            StreamWriter fcw = null;
            StreamWriter tcw = null;
            try
            {
                // Passing append false truncates an existing file. Encoding.Default uses the
                // platform's default encoding, not a fixed one.
                fcw = new StreamWriter(ResultFile, false, System.Text.Encoding.Default);
                tcw = new StreamWriter(String.Format("{0}2", ResultFile), false, System.Text.Encoding.Default);


                // Inner join, so an error segment with no main record of the same entry and
                // billing sequence gives no line. An error segment matching several main records
                // appears that many times in its group.
                var groups = from le_segment in errorSegments
                             join err_f in mainRecords on le_segment.Sequence equals err_f.Sequence
                             where le_segment.Rank == err_f.Count
                             group le_segment by new
                             {
                                 // Because the key also holds main-record fields, one sequence and
                                 // rank pair splits into separate groups when its matching records
                                 // differ in Finess, Code or Label.
                                 NO_SEQ_ENT = le_segment.Sequence,
                                 NO_SEQ_FACT = le_segment.Rank,
                                 NO_ENTREE = err_f.Finess,
                                 NO_SEQ = err_f.Code,
                                 NO_SOUS_SEQ = err_f.Label
                             } into gg
                             select gg;

                // OrderBy is stable, so groups that share a sequence and rank keep the order in
                // which grouping produced them.
                foreach (var g in groups.Distinct().OrderBy(s => s.Key.NO_SEQ_ENT).ThenBy(s => s.Key.NO_SEQ_FACT))
                {
                    // Functional line. For example, with Period 3, sequence 42 and rank 7, the
                    // line holds "03", "00042" and "00007". PadLeft does not truncate, so longer
                    // values are written in full.
                    fcw.Write("{0};{1};{2};{3};{4};{5}",
                        Finess,
                        Period.ToString().PadLeft(2, '0'),
                        Year,
                        g.Key.NO_SEQ_ENT.ToString().PadLeft(5, '0'),
                        g.Key.NO_SEQ_FACT.ToString().PadLeft(5, '0'),
                        g.Select(c => c.Note).Distinct().Count());



                    // The technical line carries the same count and codes but identifies the group
                    // by the main record's Finess, Code and Label instead of the padded sequence
                    // numbers.
                    tcw.Write("{0};{1};{2};{3};{4};{5};{6}",
                    Finess,
                    Period.ToString().PadLeft(2, '0'),
                    Year,
                    g.Key.NO_ENTREE,
                    g.Key.NO_SEQ,
                    g.Key.NO_SOUS_SEQ,
                    g.Select(c => c.Note).Distinct().Count());

                    // Each note is written once, in ascending order. Notes A, B, A give ";2;A;B"
                    // at the end of the line.
                    foreach (var err in g.Select(c => new { CODE_ERR = c.Note }).Distinct().OrderBy(o => o.CODE_ERR))
                    {
                        fcw.Write(";{0}", err.CODE_ERR);
                        tcw.Write(";{0}", err.CODE_ERR);

                    }

                    // Both lines end together, so line N of each file describes the same group.
                    fcw.WriteLine();
                    tcw.WriteLine();
                }
                            

            }

            catch
            {
                throw;
            }
            finally
            {
                // Close flushes buffered text. Without it, output could be lost.
                if (fcw != null)
                {
                    fcw.Close();
                }
                if (tcw != null)
                {
                    tcw.Close();
                }
            }
        }


        /// <summary>
        /// Génère le fichier fonctionnel et technique
        /// Permet de lister les segments en erreurs
        /// </summary>
        private void WriteDetailedReport()
        {

            StreamWriter fcw = null;
            StreamWriter tcw = null;
            try
            {
                fcw = new StreamWriter(ResultFile, false, System.Text.Encoding.Default);
                tcw = new StreamWriter(String.Format("{0}2", ResultFile), false, System.Text.Encoding.Default);


                // Same join and filter as the summary report, with a finer key.
                var groups = from le_segment in errorSegments
                             join err_f in mainRecords on le_segment.Sequence equals err_f.Sequence
                             where le_segment.Rank == err_f.Count
                             group le_segment by new
                             {
                                 // Here Code and Phase come from the error segment itself, and
                                 // Category from the main record. The result is one line per
                                 // segment code and phase, not one per main record.
                                 NO_SEQ_ENT = le_segment.Sequence,
                                 NO_SEQ_FACT = le_segment.Rank,
                                 NO_ENTREE = err_f.Finess,
                                 NO_FACT = err_f.Category,
                                 NO_SEQ = le_segment.Code,
                                 NO_SOUS_SEQ = le_segment.Phase
                             } into gg
                             select gg;

                // Sorting on NO_SEQ and NO_SOUS_SEQ as well makes the order of lines within one
                // sequence and rank deterministic.
                foreach (var g in groups.Distinct().OrderBy(s => s.Key.NO_SEQ_ENT).ThenBy(s => s.Key.NO_SEQ_FACT).ThenBy(s => s.Key.NO_SEQ).ThenBy(s => s.Key.NO_SOUS_SEQ))
                {
                    // Functional detailed line: eight fields, namely the padded sequence and rank,
                    // the segment code and phase, then the distinct note count.
                    fcw.Write("{0};{1};{2};{3};{4};{5};{6};{7}",
                        Finess,
                        Period.ToString().PadLeft(2, '0'),
                        Year,
                        g.Key.NO_SEQ_ENT.ToString().PadLeft(5, '0'),
                        g.Key.NO_SEQ_FACT.ToString().PadLeft(5, '0'),
                        g.Key.NO_SEQ,
                        g.Key.NO_SOUS_SEQ,
                        g.Select(c => c.Note).Distinct().Count());

                    // The technical line replaces the padded sequence and rank with the main
                    // record's Finess and Category.
                    tcw.Write("{0};{1};{2};{3};{4};{5};{6};{7}",
                    Finess,
                    Period.ToString().PadLeft(2, '0'),
                    Year,
                    g.Key.NO_ENTREE,
                    g.Key.NO_FACT,
                    g.Key.NO_SEQ,
                    g.Key.NO_SOUS_SEQ,
                    g.Select(c => c.Note).Distinct().Count());

                    // Deduplicates and sorts the notes exactly as the summary report does, keeping
                    // the count and the code list consistent.
                    foreach (var err in g.Select(c => new { CODE_ERR = c.Note }).Distinct().OrderBy(o => o.CODE_ERR))
                    {
                        fcw.Write(";{0}", err.CODE_ERR);
                        tcw.Write(";{0}", err.CODE_ERR);

                    }

                    fcw.WriteLine();
                    tcw.WriteLine();
                }


            }

            catch
            {
                throw;
            }
            finally
            {
                // Same cleanup as the summary report. Each writer is closed only if its
                // constructor succeeded.
                if (fcw != null)
                {
                    fcw.Close();
                }
                if (tcw != null)
                {
                    tcw.Close();
                }
            }
        }

    }
}
