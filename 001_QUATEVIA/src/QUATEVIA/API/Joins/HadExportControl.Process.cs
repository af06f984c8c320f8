/*
 * Finds stays whose joined episode disagrees on origin, destination, unit, mode or act start, and
 * appends each such pair as a HeaderRecord to errorSegments. Each check joins stayRecords to
 * episodeRecords with delegates kept in instance fields, which are created on first use and reused
 * afterwards. Process runs loading, file checking, the controls and the two writers in a fixed
 * order, then releases every record collection. The static helpers supply key selectors, pairers,
 * filters and projections for further joins over billing and diagnosis records.
 */
#pragma warning disable CS0078,CS0219,CS0414,CS1591,CS0114,CS0108
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Outcomes;
using Records;
using Records.Episode;
using Dossiers;
using Procedures;

namespace QUATEVIA.API.Joins {
	using b=System.Boolean;
	using i32=System.Int32;
	using S=System.String;
	using DT=System.DateTime;

    public partial class HadExportControl : IHadController {    
			/// <summary>
			/// Runs one stay/episode join and appends its matches to errorSegments. Each call adds
			/// rows again, so calling it twice duplicates output.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void AddOriginMismatches() {
			try{
				// Each delegate field is filled only while it is null, so the method group is
				// turned into a delegate once per instance; a delegate already placed in the field
				// is kept and used instead.
				if (productRowShipmentTotal == null) {
					productRowShipmentTotal = StayKeyForOrigin;
				}
				if (shipmentItemTotal == null) {
					shipmentItemTotal = EpisodeKeyForOrigin;
				}
				if (productShipmentJoinThree == null) {
					productShipmentJoinThree = PairForOrigin;
				}
				if (productShipmentJoinFilterThree == null) {
					productShipmentJoinFilterThree = HasOriginMismatch;
				}
				if (productShipmentJoinProjectionThree == null) {
					productShipmentJoinProjectionThree = BuildOriginHeader;
				}
				// Join is an inner join on equal keys: a stay with no episode of the same key
				// yields nothing, and duplicate keys yield every pairing, so 2 stays and 3
				// episodes sharing a key give 6 pairs before the filter runs.
				IEnumerable<HeaderRecord> t = stayRecords
					.Join(episodeRecords, productRowShipmentTotal, shipmentItemTotal, productShipmentJoinThree)
					.Where(productShipmentJoinFilterThree)
					.Select(productShipmentJoinProjectionThree);
				// The query is deferred, so the join, filter and projection all run here while
				// AddRange enumerates it; an exception from any delegate surfaces at this line.
				errorSegments.AddRange(t);
			} catch {
				// A bare throw rethrows the same exception with its stack trace unchanged.
				throw;
			}    
			}
        
			/// <summary>
			/// Same steps as AddOriginMismatches, using the fourth set of key, pair, filter and
			/// projection delegates.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void AddDestinationMismatches() {
			try{
				if (productRowShipmentMax == null) {
					productRowShipmentMax = StayKeyForDestination;
				}
				if (shipmentItemMax == null) {
					shipmentItemMax = EpisodeKeyForDestination;
				}
				if (productShipmentJoinFour == null) {
					productShipmentJoinFour = PairForDestination;
				}
				if (productShipmentJoinFilterFour == null) {
					productShipmentJoinFilterFour = HasDestinationMismatch;
				}
				if (productShipmentJoinProjectionFour == null) {
					productShipmentJoinProjectionFour = BuildDestinationHeader;
				}
				IEnumerable<HeaderRecord> t = stayRecords
					.Join(episodeRecords, productRowShipmentMax, shipmentItemMax, productShipmentJoinFour)
					.Where(productShipmentJoinFilterFour)
					.Select(productShipmentJoinProjectionFour);
				errorSegments.AddRange(t);
			} catch {
				throw;
			}    
			}
        
			/// <summary>
			/// Same steps as AddOriginMismatches with the fifth set of delegates, keyed on unit.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void AddUnitMismatches() {
			try{
				if (productRowShipmentMin == null) {
					productRowShipmentMin = StayKeyForUnit;
				}
				if (shipmentItemMin == null) {
					shipmentItemMin = EpisodeKeyForUnit;
				}
				if (productShipmentJoinFive == null) {
					productShipmentJoinFive = PairForUnit;
				}
				if (productShipmentJoinFilterFive == null) {
					productShipmentJoinFilterFive = HasUnitMismatch;
				}
				if (productShipmentJoinProjectionFive == null) {
					productShipmentJoinProjectionFive = BuildUnitHeader;
				}
				IEnumerable<HeaderRecord> t = stayRecords
					.Join(episodeRecords, productRowShipmentMin, shipmentItemMin, productShipmentJoinFive)
					.Where(productShipmentJoinFilterFive)
					.Select(productShipmentJoinProjectionFive);
				errorSegments.AddRange(t);
			} catch {
				throw;
			}    
			}
        
			/// <summary>
			/// Same steps as AddOriginMismatches with the sixth set of delegates, keyed on mode.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void AddModeMismatches() {
			try{
				if (productRowShipmentAverage == null) {
					productRowShipmentAverage = StayKeyForMode;
				}
				if (shipmentItemAverage == null) {
					shipmentItemAverage = EpisodeKeyForMode;
				}
				if (productShipmentJoinSix == null) {
					productShipmentJoinSix = PairForMode;
				}
				if (productShipmentJoinFilterSix == null) {
					productShipmentJoinFilterSix = HasModeMismatch;
				}
				if (productShipmentJoinProjectionSix == null) {
					productShipmentJoinProjectionSix = BuildModeHeader;
				}
				IEnumerable<HeaderRecord> t = stayRecords
					.Join(episodeRecords, productRowShipmentAverage, shipmentItemAverage, productShipmentJoinSix)
					.Where(productShipmentJoinFilterSix)
					.Select(productShipmentJoinProjectionSix);
				errorSegments.AddRange(t);
			} catch {
				throw;
			}    
			}
        
			/// <summary>
			/// Same steps as AddOriginMismatches with the seventh set of delegates, keyed on act
			/// start.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void AddActStartMismatches() {
			try{
				if (productRowShipmentSeven == null) {
					productRowShipmentSeven = StayKeyForActStart;
				}
				if (shipmentItemSeven == null) {
					shipmentItemSeven = EpisodeKeyForActStart;
				}
				if (productShipmentJoinSeven == null) {
					productShipmentJoinSeven = PairForActStart;
				}
				if (productShipmentJoinFilterSeven == null) {
					productShipmentJoinFilterSeven = HasActStartMismatch;
				}
				if (productShipmentJoinProjectionSeven == null) {
					productShipmentJoinProjectionSeven = BuildActStartHeader;
				}
				IEnumerable<HeaderRecord> t = stayRecords
					.Join(episodeRecords, productRowShipmentSeven, shipmentItemSeven, productShipmentJoinSeven)
					.Where(productShipmentJoinFilterSeven)
					.Select(productShipmentJoinProjectionSeven);
				errorSegments.AddRange(t);
			} catch {
				throw;
			}    
			}
			#region Main
			/// <summary>
			/// Steps depend on order: sources must be loaded first, and every control must run
			/// before the writers that read its anomalies.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Process() {
				try {
                    Initialize();
					CheckFile();
					RunControls();
					WriteAnomalyFile();
					WriteRAPFile();
				} catch {
					throw;
				} finally {
					// The finally block nulls all seven collections whether the steps succeed or
					// throw, so nothing loaded by one run stays referenced once Process returns.
					traRecords   = null;
					anoRecords = null;
					rapssRecords  = null;
					episodeRecords        = null;
					unitStayRecords     = null;
					stayRecords    = null;
					errorSegments    = null;
				}
			}

			/// <summary>
			/// Only emits a trace line; all record collections are left unset until Process runs.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public HadExportControl() {
			   Tracer.Current.Line();
			}      
			#endregion
		/// <summary>
		/// Returns Quantity; SelectStayNumber returns the same field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 SelectStayOrder(BillingRecord a) {
			return a.Quantity;
		}    
		
		/// <summary>
		/// Reduces one group of billing records to its key and the largest Count in it, since
		/// SelectExitDate returns Count; for a group whose Counts are 1, 4 and 2 the maximum is 4.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Pair<i32, i32> MaxSequenceByGroup(IGrouping<i32, BillingRecord> g) {
			// The selector is a static field, so the delegate is made on the first call and then
			// shared by every instance.
			if (pageRecordCodeSelector == null) {
				pageRecordCodeSelector = SelectExitDate;
			}
			// Max throws on an empty sequence, but GroupBy never yields an empty group, so a group
			// from GroupBy always has a value here.
			return new Pair<i32, i32>(g.Key, g.Max(pageRecordCodeSelector));
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 SelectStayNumber(BillingRecord a) {
			return a.Quantity;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 GetSequenceMax(Pair<i32, i32> b) {
			return b.NO_SEJ;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JoinedPair<BillingRecord, Pair<i32, i32>> PairBillingWithMax(BillingRecord a, Pair<i32, i32> b) {
			return new JoinedPair<BillingRecord, Pair<i32, i32>>(a, b);
		}    
		
		/// <summary>
		/// Keeps only the billing row whose Count equals its group's maximum, so in the 1, 4, 2
		/// example only the row with 4 passes; rows tied at the maximum all pass.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static b MatchesSequenceMax(JoinedPair<BillingRecord, Pair<i32, i32>> a) {
			return a.a.Count == a.b.NO_SEQ_SOUSEQ_MAX;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S > ToStayRow(JoinedPair<BillingRecord, Pair<i32, i32>> a) {
			// Copies ten billing fields positionally into the row, so the order of arguments must
			// match the DossierRow constructor's parameter order.
			return new DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S >(a.a.Key, a.a.Quantity, a.a.Count, a.a.Label, a.a.StartDate, a.a.BeginDate, a.a.Status, a.a.FinalDate, a.a.Mode, a.a.Flag);
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 GetStayRowKey(DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S > a) {
			return a.NO_SEJ;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 SelectSubStayId(DiagnosisRecord a) {
			return a.Sequence;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JoinedPair<DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S >, DiagnosisRecord> PairStayRowWithDetail(DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S > a, DiagnosisRecord b) {
			return new JoinedPair<DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S >, DiagnosisRecord>(a, b);
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static b MatchesSubStay(JoinedPair<DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S >, DiagnosisRecord> a) {
			// Pairs are kept only where the row's NO_SEQ_SOUSEQ equals the diagnosis record's
			// Severity.
			return a.a.NO_SEQ_SOUSEQ == a.b.Severity;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Records.UnitStay.UnitStayRecord ToHadRecord(JoinedPair<DossierRow<S , i32, i32, S , DT, DT, S , DT, S , S >, DiagnosisRecord> a) {
			// Builds a new record from the joined pair: Unit comes from the diagnosis side and
			// every other field from the dossier row.
			Records.UnitStay.UnitStayRecord b = new Records.UnitStay.UnitStayRecord();
			b.Finess = a.a.NO_SEJ_HAD;
			b.Sequence    = a.a.NO_SEJ;
			b.Rank   = a.a.NO_SEQ_SOUSEQ;
			b.Code      = a.a.IPP;
			b.Unit     = a.b.Type;
			b.StartDate     = a.a.DAT_NAISS;
			b.EndDate      = a.a.DAT_ENT;
			b.Mode = a.a.MODENT_PROV;
			b.ExitDate      = a.a.DAT_SOR;
			b.Destination     = a.a.MODSOR_DEST;
			b.Tag      = a.a.DER_SOUS_SEQ;
			return b;
		}    
		
		/// <summary>
		/// Despite its name this returns Count, and MaxSequenceByGroup uses it as the value to
		/// maximise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 SelectExitDate(BillingRecord a) {
			return a.Count;
		}    
		
		/// <summary>
		/// Builds a composite grouping key from Sequence and MainCode, so two records fall into the
		/// same group only when both values are the same.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GroupKey2<i32, string> ToDetailKey(DiagnosisRecord a) {
			return new GroupKey2<i32, string>(a.Sequence, a.MainCode);
		}    
		
		/// <summary>
		/// Reduces one Sequence and MainCode group to its two key parts plus the largest value
		/// chosen by GetSubSequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static GroupMaxRow<i32, string, string> ToGroupMaxRow(IGrouping<GroupKey2<i32, string>, DiagnosisRecord> g) {
			// Cached in a static field on the first call, like pageRecordCodeSelector.
			if (orderLineLabelSelector == null) {
				orderLineLabelSelector = GetSubSequence;
			}
			return new GroupMaxRow<i32, string, string>(g.Key.NO_SEJ, g.Key.NO_SEQ, g.Max(orderLineLabelSelector));
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 SelectDetailId(DiagnosisRecord a) {
			return a.Sequence;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static i32 GetGroupNumber(GroupMaxRow<i32, string, string> b) {
			return b.NO_SEJ;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JoinedPair<DiagnosisRecord, GroupMaxRow<i32, string, string>> PairDetailWithGroup(DiagnosisRecord a, GroupMaxRow<i32, string, string> b) {
			return new JoinedPair<DiagnosisRecord, GroupMaxRow<i32, string, string>>(a, b);
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static b MatchesGroupKey(JoinedPair<DiagnosisRecord, GroupMaxRow<i32, string, string>> a) {
			// Keeps a diagnosis record only if its MainCode equals the group's NO_SEQ and its
			// LinkedCode equals the group maximum, so only rows carrying their group's top value
			// survive; both comparisons are ordinary string equality.
			return a.a.MainCode == a.b.NO_SEQ && a.a.LinkedCode == a.b.SOUSEQ_MAX;
		}    
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static HospitalStayRow<i32, S , i32, S , S , S , S , S > ToStaySummary(JoinedPair<DiagnosisRecord, GroupMaxRow<i32, string, string>> a) {
			// Copies eight diagnosis fields positionally into the row, so the argument order must
			// follow the HospitalStayRow constructor.
			return new HospitalStayRow<i32, S , i32, S , S , S , S , S >(a.a.Sequence, a.a.MainCode, a.a.Severity, a.a.Month, a.a.Day, a.a.Period, a.a.Stamp, a.a.Tag);
		}    
	}
}
