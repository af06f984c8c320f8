namespace QUATEVIA.API.Joins
{
    /// <summary>
    /// What a caller sets on a HAD control before calling Process.
    /// </summary>
    public interface IHadController
    {
        string Finess { get; set; }
        int Period { get; set; }
        int Year { get; set; }
        bool IsInitialized { get; set; }
        string RapssFile { get; set; }
        string TraFile { get; set; }
        string AnoFile { get; set; }
        string LegFile { get; set; }
        string ResultFile { get; set; }

        void Process();
    }
}
