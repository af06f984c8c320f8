using System;
using System.IO;
using System.Security.Cryptography;

namespace Quatevia.Pmsi.Paprica.Dgf.Metier.Utilite
{
  public static class UtilPOP
  {
    public static class ControlIntegrite
    {
      /// <summary>
      /// MD5 digest, as hex, of the files' bytes read one after another in array order, so the
      /// same files in another order give another version. An unreadable file throws.
      /// </summary>
      public static string CalculVersion(string[] fichiers)
      {
        using (MD5 md5 = MD5.Create())
        {
          foreach (string fichier in fichiers)
          {
            byte[] contenu = File.ReadAllBytes(fichier);
            md5.TransformBlock(contenu, 0, contenu.Length, null, 0);
          }
          md5.TransformFinalBlock(new byte[0], 0, 0);
          return BitConverter.ToString(md5.Hash).Replace("-", string.Empty);
        }
      }
    }
  }
}
