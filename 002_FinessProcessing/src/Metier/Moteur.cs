using System.Collections;

namespace Quatevia.Pmsi.Paprica.Dgf.Metier
{
  /// <summary>
  /// Paths and tables shared by the FINESS steps of one run.
  /// </summary>
  public static class Moteur
  {
    public static string FichierRPSSFiltreTrie;
    public static string FichierRPSSFiltreTrieESMS;
    public static string FichierRAPSS;
    public static Hashtable FinessEHPAPaprica;
    public static Hashtable FinessESMSEtab;
    public static bool BoolPresenceFinessESMS;
    public static string ChaineListeFinessESMS = string.Empty;
  }
}
