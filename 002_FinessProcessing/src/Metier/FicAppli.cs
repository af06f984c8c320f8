namespace Quatevia.Pmsi.Paprica.Dgf.Metier
{
  /// <summary>
  /// Application files read or rewritten by the FINESS steps.
  /// </summary>
  public static class FicAppli
  {
    public static class FinessEHPA
    {
      public static string ficNoFinessEHPA;
    }

    public static class ConvEHPA
    {
      public static string ficConventionsATransmettre;
    }
  }
}
