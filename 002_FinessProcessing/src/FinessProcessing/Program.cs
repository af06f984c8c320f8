using System;
using System.Windows.Forms;
using Quatevia.Pmsi.Paprica.Dgf.Metier;
using Verification;

namespace FinessProcessing
{
  internal static class Program
  {
    /// <summary>
    /// Arguments: sorted RPSS file, RPSS ESMS output, RAPSS file, EHPA list base path,
    /// conventions file. Exits with 0 when every step succeeds, else 1; a failing step has
    /// already shown its message.
    /// </summary>
    [STAThread]
    private static int Main(string[] args)
    {
      Moteur.FichierRPSSFiltreTrie = args[0];
      Moteur.FichierRPSSFiltreTrieESMS = args[1];
      Moteur.FichierRAPSS = args[2];
      FicAppli.FinessEHPA.ficNoFinessEHPA = args[3];
      FicAppli.ConvEHPA.ficConventionsATransmettre = args[4];
      string version = XmlConfigChecker.CalculateInstallationVersion(Application.StartupPath);
      if (version == string.Empty || !XmlConfigChecker.VerifyConfigVersion(version) || !FinessFileProcessor.FilterEsmsFinessRecords())
        return 1;
      if (Moteur.BoolPresenceFinessESMS && !FinessFileProcessor.ApplyEsmsFinessToOutputFiles())
        return 1;
      return 0;
    }
  }
}
