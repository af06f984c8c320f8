using System;
using System.Collections.Generic;
using Movements;
using Records.Act;
using Records.Extension;
using Records.Procedure;
using Records.Reimbursement;
using Records.Supplement;
using Records.Transfer;

namespace QUATEVIA.API.Joins
{
    public partial class HadController : IHadController
    {
        private string finess;
        private int period;
        private int year;
        private string rapssFile;
        private string traFile;
        private string anoFile;
        private string legFile;
        private string resultFile;
        private bool isInitialized;
        private ReimbursementRecord[] traRecords;
        private SummaryRecord[] anoRecords;
        private ProcedureRecord[] rapssRecords;
        private TransferRecord[] transferRecords;
        private SupplementRecord[] supplementRecords;
        private ExtensionRecord[] mainRecords;
        /// <summary>
        /// Act records go in a List so they can be appended as they are built; the loaded record
        /// arrays above have a fixed size.
        /// </summary>
        private List<ActRecord> errorSegments;

        /// <summary>
        /// Delegates the lookup checks cache on first use, grouped by type.
        /// </summary>
        private Func<ExtensionRecord, int> OrderKeySelector14, OrderKeySelector15, OrderKeySelector16, OrderKeySelector17, OrderKeySelector18;
        private Func<SupplementRecord, int> ReportKeySelector12, ReportKeySelector13;
        private Func<TransferRecord, int> FormKeySelector1, FormKeySelector2, FormKeySelector3;
        private Func<ExtensionRecord, SupplementRecord, JoinedPair<ExtensionRecord, SupplementRecord>> OrderReportJoinSelector12, OrderReportJoinSelector13;
        private Func<JoinedPair<ExtensionRecord, SupplementRecord>, bool> OrderReportFilter12, OrderReportFilter13;
        private Func<JoinedPair<ExtensionRecord, SupplementRecord>, ActRecord> OrderReportInvoiceSelector12, OrderReportInvoiceSelector13;
        private Func<ExtensionRecord, TransferRecord, JoinedPair<ExtensionRecord, TransferRecord>> OrderFormJoinSelector1, OrderFormJoinSelector2, OrderFormJoinSelector3;
        private Func<JoinedPair<ExtensionRecord, TransferRecord>, bool> OrderFormFilter1, OrderFormFilter2, OrderFormFilter3;
        private Func<JoinedPair<ExtensionRecord, TransferRecord>, ActRecord> OrderFormInvoiceSelector1, OrderFormInvoiceSelector2, OrderFormInvoiceSelector3;
    }
}
