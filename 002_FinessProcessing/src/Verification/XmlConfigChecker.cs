/*
 * Checks the installation before processing. One method compares a version attribute, read from an
 * XML file in the startup folder, with an expected value. The other confirms that a fixed list of
 * 51 files exists under a base path and computes a version from them. Both show a message box on
 * failure instead of throwing; the first returns false and the second an empty string, so callers
 * can test the result directly.
 */
using Quatevia.Pmsi.Paprica.Dgf.Metier.Utilite;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
namespace Verification
{
  internal class XmlConfigChecker
  {
    /// <summary>
    /// Returns true only when the read finishes and the attribute equals expectedVersion under
    /// ordinal, case-sensitive string comparison.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static bool VerifyConfigVersion(string expectedVersion)
    {
      string version = string.Empty;
      string filename;
      XmlTextReader xmlTextReader = null;
      try
      {
        filename = Application.StartupPath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28572);
        xmlTextReader = new XmlTextReader(filename);
        // With no resolver, external DTDs and entities are not fetched while the file is read.
        xmlTextReader.XmlResolver = null;
        // The whole document is scanned, and the attribute of the last matching element wins.
        // GetAttribute yields null when the attribute is missing, which never equals a non-null
        // expectedVersion, so that case fails. With no matching element, version keeps its initial
        // value.
        while (xmlTextReader.Read())
        {
          if (xmlTextReader.Name == NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28608) && xmlTextReader.NodeType == XmlNodeType.Element)
            version = xmlTextReader.GetAttribute(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28626));
        }
        if (version != expectedVersion)
        {
          // The message shows expectedVersion, the version that was required, not the one that was
          // found.
          MessageBox.Show(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28648) + expectedVersion, NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28852), MessageBoxButtons.OK, MessageBoxIcon.Hand);
          return false;
        }
      }
      catch (Exception ex)
      {
        // A missing or malformed file lands here, and the exception text is appended to the
        // message.
        MessageBox.Show(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(28934) + ex.Message, NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29236), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        return false;
      }
      finally
      {
        // This runs on every path, including the early false return, so the file handle is always
        // released.
        xmlTextReader?.Close();
      }
      return true;
    }

    /// <summary>
    /// Every listed file is tested, even after one is found missing, so the message names all
    /// absent files at once; CalculVersion runs only when all of them exist.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string CalculateInstallationVersion(string basePath)
    {
      bool allFilesPresent = true;
      string files = string.Empty;
      string[] filesToCheck = new string[51]
      {
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29318),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29346),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29426),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29460),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29528),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29566),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29636),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29670),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29720),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29752),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29792),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29838),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29868),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29910),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29940),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(29966),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30014),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30056),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30086),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30130),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30164),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30194),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30226),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30254),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30282),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30308),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30346),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30380),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30428),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30476),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30520),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30570),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30622),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30684),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30732),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30782),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30826),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30876),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30910),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(30954),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31006),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31058),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31110),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31162),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31214),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31266),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31318),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31370),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31422),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31474),
        basePath + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31526)
      };
      string version;
      try
      {
        foreach (string fichierAVerifier in filesToCheck)
        {
          if (!Util.ExisteFichier(fichierAVerifier))
          {
            // Each missing path is appended after a fixed marker, building the list shown to the
            // user.
            files = files + NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31578) + fichierAVerifier;
            allFilesPresent = false;
          }
        }
        if (allFilesPresent)
          return UtilPOP.ControlIntegrite.CalculVersion(filesToCheck);
        MessageBox.Show(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31584) + files, NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31680), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        // An empty string signals failure to the caller, the same value the catch block returns.
        version = string.Empty;
      }
      catch
      {
        // Any exception, including one thrown by CalculVersion, is reduced to a fixed message with
        // no exception detail and an empty result.
        MessageBox.Show(NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31710), NWisRbbWVFiKJvVlse.Ig8B3XYVnJXcG6tjv2.IeRRknThu(31922), MessageBoxButtons.OK, MessageBoxIcon.Hand);
        version = string.Empty;
      }
      return version;
    }
  }
}
