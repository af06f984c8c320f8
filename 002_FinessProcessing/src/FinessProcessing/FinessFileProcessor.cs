/*
 * Rewrites fixed-width text files so that some establishment identifiers get a recoded form in
 * several outputs. FilterEsmsFinessRecords loads a lookup table of known identifiers. It then
 * copies the sorted RPSS file line by line into its ESMS counterpart, recoding qualifying lines
 * and recording each recoded identifier in Moteur.FinessESMSEtab. ApplyEsmsFinessToOutputFiles
 * reads that table to patch the RAPSS and conventions files in place through temporary copies, and
 * to build Moteur.ChaineListeFinessESMS, so it must run after the first method succeeds. Both
 * methods report errors in a message box and return false instead of throwing.
 */
using Quatevia.Pmsi.Paprica.Dgf.Metier;
using Quatevia.Pmsi.Paprica.Dgf.Metier.Utilite;
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using FicAppli = Quatevia.Pmsi.Paprica.Dgf.Metier.FicAppli;

namespace FinessProcessing
{
  internal class FinessFileProcessor
  {
    /// <summary>
    /// Every line of the sorted RPSS file must be at least 178 characters long, because the date is
    /// read from indices 170 to 177; a shorter line throws, is caught, and leaves a partly written
    /// ESMS file with a false result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool FilterEsmsFinessRecords()
    {
      string outputLine = null;
      string line = null;
      string finessEhpa = null;
      string finess = null;
      DateTime entryDate;
      // Only lines whose entry date falls strictly before this cutoff can be recoded; an entry on
      // the cutoff day or later is copied unchanged.
      DateTime cutoffDate = new DateTime(2013, 3, 1);
      int lineNumber = 0;
      StreamReader streamReader = null;
      StreamWriter streamWriter = null;
      try
      {
        // The flag is cleared and the lookup table replaced on each call; the flag becomes true
        // only when at least one line is recoded below.
        Moteur.BoolPresenceFinessESMS = false;
        Moteur.FinessEHPAPaprica = new Hashtable();
        using (StreamReader ehpaReader = new StreamReader(FicAppli.FinessEHPA.ficNoFinessEHPA + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31994), Encoding.Default))
        {
          int ehpaLineNumber = 0;
          while ((line = ehpaReader.ReadLine()) != null)
          {
            ++ehpaLineNumber;
            // Only the first nine characters form the key; a duplicate keeps the line number of
            // its first occurrence, and a line shorter than nine characters throws.
            finessEhpa = line.Substring(0, 9);
            if (!Moteur.FinessEHPAPaprica.ContainsKey(finessEhpa))
              Moteur.FinessEHPAPaprica.Add(finessEhpa, ehpaLineNumber);
          }
        }
        // This runs only after the using block has disposed the reader above, once the lookup
        // table is fully built.
        File.Delete(FicAppli.FinessEHPA.ficNoFinessEHPA + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32014));
        streamReader = new StreamReader(Moteur.FichierRPSSFiltreTrie, Encoding.Default);
        streamWriter = new StreamWriter(Moteur.FichierRPSSFiltreTrieESMS, false, Encoding.Default);
        Moteur.FinessESMSEtab = new Hashtable();
        while ((line = streamReader.ReadLine()) != null)
        {
          ++lineNumber;
          string category = line.Substring(75, 1);
          finess = line.Substring(76, 9);
          // If the eight characters do not match the format, TryParseExact leaves entryDate at
          // DateTime.MinValue, which is earlier than the cutoff, so an unparsable date is treated
          // like an old one.
          DateTime.TryParseExact(line.Substring(170, 8), NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32034), CultureInfo.InvariantCulture, DateTimeStyles.None, out entryDate);
          if (entryDate < cutoffDate)
          {
            if (category == NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32054))
            {
              if (!Moteur.FinessEHPAPaprica.ContainsKey(finess))
              {
                Moteur.BoolPresenceFinessESMS = true;
                // The recoded identifier keeps indices 76-77 and 79-84 and swaps index 78 for a
                // fixed value; the output line also replaces the category character at index 75
                // and splices the new identifier in place of the old one.
                string esmsFiness = line.Substring(76, 2) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32060) + line.Substring(79, 6);
                outputLine = line.Substring(0, 75) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32066) + esmsFiness + line.Substring(85);
                // Only the first line number per recoded identifier is stored;
                // ApplyEsmsFinessToOutputFiles uses just the keys.
                if (!Moteur.FinessESMSEtab.ContainsKey(esmsFiness))
                  Moteur.FinessESMSEtab.Add(esmsFiness, lineNumber);
              }
              else
                outputLine = line;
            }
            else
              outputLine = line;
          }
          else
            outputLine = line;
          streamWriter.WriteLine(outputLine);
        }
        return true;
      }
      catch (Exception ex)
      {
        string header = NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32072);
        string message = header + Environment.NewLine + Environment.NewLine + ex.Message;
        MessageBox.Show(message, NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32254), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      finally
      {
        // Closing in finally also covers the successful return, so the ESMS file is flushed on
        // every path.
        streamReader?.Close();
        streamWriter?.Close();
      }
    }

    /// <summary>
    /// Must follow a successful FilterEsmsFinessRecords: if Moteur.FinessESMSEtab is still null,
    /// the first lookup throws and the method returns false before anything is replaced.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool ApplyEsmsFinessToOutputFiles()
    {
      string line = null;
      string outputLine = null;
      string cFINESS = null;
      string status = null;
      string tempRapssFile = null;
      string tempConventionsFile = null;
      StreamReader rapssReader = null;
      StreamWriter rapssWriter = null;
      StreamReader conventionsReader = null;
      StreamWriter conventionsWriter = null;
      try
      {
        rapssReader = new StreamReader(Moteur.FichierRAPSS, Encoding.Default);
        tempRapssFile = Moteur.FichierRAPSS + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32348);
        rapssWriter = new StreamWriter(tempRapssFile, false, Encoding.Default);
        while ((line = rapssReader.ReadLine()) != null)
        {
          cFINESS = line.Substring(39, 9);
          if (Moteur.FinessESMSEtab.ContainsKey(cFINESS))
          {
            // The key is read from indices 39-47, but the rewrite replaces the characters at
            // indices 38 and 41 with fixed values, keeping 39-40 and everything from 42 on.
            outputLine = line.Substring(0, 38) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32370);
            outputLine = outputLine + line.Substring(39, 2) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32376);
            outputLine += line.Substring(42);
          }
          else
            outputLine = line;
          rapssWriter.WriteLine(outputLine);
        }
        // Both streams are closed before the delete and rename, which would otherwise find the
        // files still open; the finally block closes them again, which StreamReader and
        // StreamWriter allow.
        rapssReader.Close();
        rapssWriter.Close();
        File.Delete(Moteur.FichierRAPSS);
        Util.Rename(tempRapssFile, Moteur.FichierRAPSS);
        conventionsReader = new StreamReader(FicAppli.ConvEHPA.ficConventionsATransmettre, Encoding.Default);
        tempConventionsFile = FicAppli.ConvEHPA.ficConventionsATransmettre + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32382);
        conventionsWriter = new StreamWriter(tempConventionsFile, false, Encoding.Default);
        while ((line = conventionsReader.ReadLine()) != null)
        {
          // The key is rebuilt the same way the first pass built recoded identifiers, with the
          // fixed character standing in for index 20, so a conventions line matches a recoded
          // identifier.
          cFINESS = line.Substring(18, 2) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32404) + line.Substring(21, 6);
          status = line.Substring(27, 1);
          if (Moteur.FinessESMSEtab.ContainsKey(cFINESS))
          {
            // Only the status character at index 27 is swapped, and only when it equals one
            // particular value; other statuses pass through unchanged.
            if (status == NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32410))
              outputLine = line.Substring(0, 27) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32416) + line.Substring(28);
            else
              outputLine = line;
          }
          else
            outputLine = line;
          conventionsWriter.WriteLine(outputLine);
        }
        // Each key contributes its first two characters, the digit 0, its remainder from index 3
        // and a separator. The string is appended to and never reset here, so a second call
        // extends the earlier list. Hashtable enumeration order is not defined, so the order of
        // the list can vary.
        foreach (string key in Moteur.FinessESMSEtab.Keys)
          Moteur.ChaineListeFinessESMS = Moteur.ChaineListeFinessESMS + key.Substring(0, 2) + 0 + key.Substring(3) + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32422);
        // This cuts the tail from the last marker onward. If the table was empty and the string
        // holds no marker, LastIndexOf gives -1 and Substring throws, so the catch returns false
        // after the RAPSS file has already been replaced.
        Moteur.ChaineListeFinessESMS = Moteur.ChaineListeFinessESMS.Substring(0, Moteur.ChaineListeFinessESMS.LastIndexOf(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32432)));
        conventionsReader.Close();
        conventionsWriter.Close();
        File.Delete(FicAppli.ConvEHPA.ficConventionsATransmettre);
        Util.Rename(tempConventionsFile, FicAppli.ConvEHPA.ficConventionsATransmettre);
        return true;
      }
      catch (Exception ex)
      {
        string header = NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32438);
        string message = header + Environment.NewLine + Environment.NewLine + ex.Message;
        MessageBox.Show(message, NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(32666), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return false;
      }
      finally
      {
        rapssReader?.Close();
        rapssWriter?.Close();
        conventionsReader?.Close();
        conventionsWriter?.Close();
      }
    }
  }
}
