using System.Collections.Generic;
using Dossiers;
using Movements;
using Outcomes;
using Procedures;
using Records;
using Records.Episode;
using w4xA6ZeqYEp1tLYRbw;

namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        private string pageTitle;

        private int pageCount;

        private int pageLimit;

        private string author;

        private string category;

        private string language;

        private string region;

        private string sourceUrl;

        private bool isPublished;

        /// <summary>
        /// Loaded record sets, one array per record type: billing, summary, diagnosis, episode,
        /// stock and stay.
        /// </summary>
        private BillingRecord[] pageRecords;

        private SummaryRecord[] itemRecords;

        private DiagnosisRecord[] orderLines;

        private EpisodeRecord[] shipmentItems;

        private StockRecord[] stockEntries;

        private StayRecord[] productRows;

        /// <summary>
        /// Result lines built from the loaded record sets for the export.
        /// </summary>
        private System.Collections.Generic.List<HeaderRecord> invoiceLines;

    }
}
