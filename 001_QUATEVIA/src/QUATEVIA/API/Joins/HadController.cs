/*
 * Declares the shared state of a partial controller class and holds no logic. It keeps run values,
 * file paths, an initialization flag, loaded record arrays and a list of ActRecord results. Its
 * delegate fields have signatures for reading integer keys, pairing an ExtensionRecord with a
 * SupplementRecord or TransferRecord, testing a pair, and building an ActRecord. Every reference
 * field starts as null.
 */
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
        /// <summary>
        /// File paths are plain strings, and nothing here opens or validates them.
        /// </summary>
        private string rapssFile;
        private string traFile;
        private string anoFile;
        private string legFile;
        private string resultFile;
        /// <summary>
        /// Defaults to false until code sets it.
        /// </summary>
        private bool isInitialized;
        private ReimbursementRecord[] traRecords;
        private SummaryRecord[] anoRecords;
        private ProcedureRecord[] rapssRecords;
        private TransferRecord[] transferRecords;
        private SupplementRecord[] supplementRecords;
        private ExtensionRecord[] mainRecords;
        /// <summary>
        /// Starts as null, so it must be created before any Add.
        /// </summary>
        private List<ActRecord> errorSegments;

        /// <summary>
        /// Delegates the lookup checks cache on first use, grouped by type.
        /// </summary>
        private Func<ExtensionRecord, int> readRecordCode, readRecordSlot, readRecordSerial, readRecordAmount, readRecordCount;
        /// <summary>
        /// Integer key readers for SupplementRecord.
        /// </summary>
        private Func<SupplementRecord, int> readReferenceCode, readReferenceSerial;
        private Func<TransferRecord, int> readTargetSlot, readTargetAmount, readTargetCount;
        private Func<ExtensionRecord, SupplementRecord, JoinedPair<ExtensionRecord, SupplementRecord>> createRecordPairForCheck, createRecordReferencePair;
        /// <summary>
        /// Predicates over an ExtensionRecord and SupplementRecord pair.
        /// </summary>
        private Func<JoinedPair<ExtensionRecord, SupplementRecord>, bool> hasOpenStatusMismatch, hasBlankComment;
        /// <summary>
        /// Builders that turn a pair into an ActRecord, the element type of errorSegments.
        /// </summary>
        private Func<JoinedPair<ExtensionRecord, SupplementRecord>, ActRecord> buildResultDelta, buildResultZeta;
        /// <summary>
        /// Same pairing, predicate and builder roles, for ExtensionRecord with TransferRecord.
        /// </summary>
        private Func<ExtensionRecord, TransferRecord, JoinedPair<ExtensionRecord, TransferRecord>> createRecordTargetPair, createTargetPairFromRecord, createTargetPairForLink;
        private Func<JoinedPair<ExtensionRecord, TransferRecord>, bool> hasClosingDateMismatch, hasLinkedTarget, hasActiveTargetLink;
        private Func<JoinedPair<ExtensionRecord, TransferRecord>, ActRecord> buildResultEpsilon, buildResultEta, buildResultTheta;
    }
}
