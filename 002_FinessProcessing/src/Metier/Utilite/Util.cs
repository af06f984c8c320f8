using System.IO;

namespace Quatevia.Pmsi.Paprica.Dgf.Metier.Utilite
{
  public static class Util
  {
    public static bool ExisteFichier(string fichier)
    {
      return File.Exists(fichier);
    }

    /// <summary>
    /// Moves the file; the target must not exist, so callers delete it first.
    /// </summary>
    public static void Rename(string source, string cible)
    {
      File.Move(source, cible);
    }
  }
}
