/*
 * Holds the state of a partial class implementing IHadController: an identifier, a period and
 * year, five file-name strings, an initialization flag, one array per record type and a list of
 * HeaderRecord results. The delegate fields are typed as join, filter, projection and grouping
 * steps over these records. Every filter and projection ends in HeaderRecord, the element type of
 * errorSegments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dossiers;
using Movements;
using Outcomes;
using Procedures;
using Records;
using Records.Episode;
using Records.UnitStay;

namespace QUATEVIA.API.Joins
{
    public partial class HadExportControl : IHadController
    {
        /// <summary>
        /// Kept as a string, so any leading zeros it carries are not lost.
        /// </summary>
        private string finess;

        /// <summary>
        /// Both are plain ints with no range check here, and they start at 0 until assigned.
        /// </summary>
        private int period;

        private int year;

        /// <summary>
        /// The five names below are paths or names only; the record arrays hold the parsed content.
        /// </summary>
        private string rapssFile;

        private string traFile;

        private string anoFile;

        private string legFile;

        private string resultFile;

        /// <summary>
        /// Starts false, as any unassigned bool field does.
        /// </summary>
        private bool isInitialized;

        /// <summary>
        /// Loaded record sets, one array per record type: billing, summary, diagnosis, episode,
        /// unit stay and stay.
        /// </summary>
        private BillingRecord[] traRecords;

        private SummaryRecord[] anoRecords;

        private DiagnosisRecord[] rapssRecords;

        private EpisodeRecord[] episodeRecords;

        private UnitStayRecord[] unitStayRecords;

        private StayRecord[] stayRecords;

        /// <summary>
        /// Mutable list of HeaderRecord, the same type every filter and projection delegate below
        /// produces.
        /// </summary>
        private System.Collections.Generic.List<HeaderRecord> errorSegments;

        /// <summary>
        /// Delegates the checks cache on first use, grouped by type.
        /// </summary>
        private Func<StayRecord, int> productRowStockCountNine, productRowGroupCount, productRowGroupTotal, productRowGroupSum, productRowGroupMax, productRowShipmentCount, productRowShipmentTotal, productRowShipmentMax, productRowShipmentMin, productRowShipmentAverage, productRowShipmentSeven;
        /// <summary>
        /// Int key selectors on UnitStayRecord, matched against StayRecord keys when the two are
        /// joined.
        /// </summary>
        private Func<UnitStayRecord, int> stockEntryCountNine, stockEntryGroupCount, stockEntryGroupTotal, stockEntryGroupSum;
        /// <summary>
        /// Int key selectors on EpisodeRecord, used the same way for StayRecord and EpisodeRecord
        /// joins.
        /// </summary>
        private Func<EpisodeRecord, int> shipmentItemKeySelector, shipmentItemKeySelectorTwo, shipmentItemTotal, shipmentItemMax, shipmentItemMin, shipmentItemAverage, shipmentItemSeven;
        /// <summary>
        /// Each join result selector pairs a StayRecord with a matching UnitStayRecord, so the
        /// filters and projections on the next lines work on those pairs.
        /// </summary>
        private Func<StayRecord, UnitStayRecord, JoinedPair<StayRecord, UnitStayRecord>> productStockJoinTen, productStockGroupJoin, productStockGroupJoinTwo, productStockGroupJoinThree;
        private Func<JoinedPair<StayRecord, UnitStayRecord>, bool> productStockJoinFilterTen, productStockGroupJoinFilter, productStockGroupJoinFilterTwo, productStockGroupJoinFilterThree;
        private Func<JoinedPair<StayRecord, UnitStayRecord>, HeaderRecord> productStockJoinProjectionTen, productStockGroupJoinProjection, productStockGroupJoinProjectionTwo, productStockGroupJoinProjectionThree;
        private Func<StayRecord, EpisodeRecord, JoinedPair<StayRecord, EpisodeRecord>> productShipmentJoinSelector, productShipmentJoinTwo, productShipmentJoinThree, productShipmentJoinFour, productShipmentJoinFive, productShipmentJoinSix, productShipmentJoinSeven;
        private Func<JoinedPair<StayRecord, EpisodeRecord>, bool> productShipmentJoinFilter, productShipmentJoinFilterTwo, productShipmentJoinFilterThree, productShipmentJoinFilterFour, productShipmentJoinFilterFive, productShipmentJoinFilterSix, productShipmentJoinFilterSeven;
        private Func<JoinedPair<StayRecord, EpisodeRecord>, HeaderRecord> productShipmentJoinProjection, productShipmentJoinProjectionTwo, productShipmentJoinProjectionThree, productShipmentJoinProjectionFour, productShipmentJoinProjectionFive, productShipmentJoinProjectionSix, productShipmentJoinProjectionSeven;
        /// <summary>
        /// The grouping steps go key, then GroupCount projection, then filter, then a HeaderRecord
        /// title.
        /// </summary>
        private Func<StayRecord, CompositeKey<int, int>> productStockGroupKey;
        private Func<IGrouping<CompositeKey<int, int>, StayRecord>, GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int>> productStockGroupProjection;
        private Func<GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int>, bool> productStockGroupFilter;
        private Func<GroupCount<IGrouping<CompositeKey<int, int>, StayRecord>, int>, HeaderRecord> productStockGroupTitle;
        /// <summary>
        /// Static, so one value is shared by every instance, unlike the instance delegates above.
        /// </summary>
        private static Func<BillingRecord, int> pageRecordCodeSelector;
        private static Func<DiagnosisRecord, string> orderLineLabelSelector;

    }
}
