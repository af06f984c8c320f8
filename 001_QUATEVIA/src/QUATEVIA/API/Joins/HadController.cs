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
        private string labelText;
        private int pageIndex;
        private int pageSize;
        private string filter;
        private string sortKey;
        private string region;
        private string code;
        private string owner;
        private bool isActive;
        private ReimbursementRecord[] items;
        private SummaryRecord[] chargeRecords;
        private ProcedureRecord[] columns;
        private TransferRecord[] forms;
        private SupplementRecord[] diagnosisRecords;
        private ExtensionRecord[] mainRecords;
        /// <summary>
        /// Act records go in a List so they can be appended as they are built; the loaded record
        /// arrays above have a fixed size.
        /// </summary>
        private List<ActRecord> invoices;
    }
}
