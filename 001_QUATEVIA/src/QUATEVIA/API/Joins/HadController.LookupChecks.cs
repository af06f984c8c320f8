/*
 * Checks the main extension records against the supplement and transfer records, and checks them
 * against each other for block and date continuity, adding one ActRecord to errorSegments for each
 * issue found. Five of the methods share one pattern: an inner join on integer keys, a filter over
 * the joined pairs, then a projection to ActRecord. FlagDateBoundaryIssues does not join; it walks
 * mainRecords in order and carries state from one record to the next. Every method only appends to
 * errorSegments and never clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using QUATEVIA.API.PP.COMMUN;
using LocalizedText;
using Records.Act;
using Records.Extension;
using Records.Supplement;
using Records.Transfer;

namespace QUATEVIA.API.Joins
{
	public partial class HadController : IHadController
	{
		/// <summary>
		/// Pairs each main record with every supplement record whose ReadReferenceCode key equals
		/// its ReadRecordCode key. It keeps the pairs HasOpenStatusMismatch accepts and adds one
		/// BuildResultDelta entry for each.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectPrimaryLookupIssues()
		{
			try
			{
				ExtensionRecord[] b = mainRecords;
				SupplementRecord[] g = supplementRecords;
				// The `field ?? (field = Method)` form creates each delegate once per instance and
				// reuses it on later calls; every join method here caches its delegates this way.
				Func<ExtensionRecord, int> k = readRecordCode ?? (readRecordCode = ReadRecordCode);
				Func<SupplementRecord, int> o = readReferenceCode ?? (readReferenceCode = ReadReferenceCode);
				Func<ExtensionRecord, SupplementRecord, JoinedPair<ExtensionRecord, SupplementRecord>> fst = createRecordPairForCheck ?? (createRecordPairForCheck = CreateRecordPairForCheck);
				// Enumerable.Join is an inner, deferred join. A main record with no matching key
				// gives nothing, and a key matched by several supplement records gives one pair
				// per match.
				IEnumerable<JoinedPair<ExtensionRecord, SupplementRecord>> source = Enumerable.Join(b, g, k, o, fst);
				Func<JoinedPair<ExtensionRecord, SupplementRecord>, bool> func = hasOpenStatusMismatch ?? (hasOpenStatusMismatch = HasOpenStatusMismatch);
				Func<JoinedPair<ExtensionRecord, SupplementRecord>, ActRecord> selector = buildResultDelta ?? (buildResultDelta = BuildResultDelta);
				IEnumerable<ActRecord> collection = Enumerable.Select(source.Where(func), selector);
				// Enumeration happens here, so the key readers, the filter and the builder all run
				// inside AddRange, and any exception they throw surfaces from this call.
				errorSegments.AddRange(collection);
			}
			catch
			{
				// The catch only rethrows with the original stack, so failures reach the caller
				// unchanged.
				throw;
			}
		}

		/// <summary>
		/// Same join pattern against transferRecords; records whose key has no transfer record are dropped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectSecondaryLookupIssues()
		{
			try
			{
				ExtensionRecord[] b = mainRecords;
				TransferRecord[] g = transferRecords;
				Func<ExtensionRecord, int> k = readRecordSlot ?? (readRecordSlot = ReadRecordSlot);
				Func<TransferRecord, int> o = readTargetSlot ?? (readTargetSlot = ReadTargetSlot);
				// Pairs whose HasClosingDateMismatch returns true become BuildResultEpsilon
				// entries.
				Func<ExtensionRecord, TransferRecord, JoinedPair<ExtensionRecord, TransferRecord>> fst = createRecordTargetPair ?? (createRecordTargetPair = CreateRecordTargetPair);
				IEnumerable<JoinedPair<ExtensionRecord, TransferRecord>> source = Enumerable.Join(b, g, k, o, fst);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, bool> func = hasClosingDateMismatch ?? (hasClosingDateMismatch = HasClosingDateMismatch);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, ActRecord> selector = buildResultEpsilon ?? (buildResultEpsilon = BuildResultEpsilon);
				IEnumerable<ActRecord> collection = Enumerable.Select(source.Where(func), selector);
				errorSegments.AddRange(collection);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Walks mainRecords group by group (one group per Sequence) and reports breaks in block
		/// numbering, position numbering and date continuity.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FlagDateBoundaryIssues()
		{
			// True only for the first record of a group, where there is no previous segment; it
			// suppresses the position and closing-date checks for that record.
			bool flag = true;
			try
			{
				// The -999 sentinel makes the first record open a group unless its Sequence is
				// itself -999; the other initial values are overwritten when that group opens.
				int currentSequence = -999;
				int currentBlock = -999;
				int previousCount = -999;
				DateTime blockStart = Utils.DATE_DEB_DEFAUT;
				DateTime blockEnd = Utils.DATE_FIN_DEFAUT;
				int position = -999;
				DateTime segmentStart = Utils.DATE_DEB_DEFAUT;
				DateTime segmentEnd = Utils.DATE_FIN_DEFAUT;
				ExtensionRecord[] b = mainRecords;
				foreach (ExtensionRecord record in b)
				{
					// A group's records must be contiguous; if a Sequence reappears later, its
					// state restarts as a new group.
					if (record.Sequence != currentSequence)
					{
						flag = true;
						currentSequence = record.Sequence;
						// Amount packs block and position: 20003 gives block 2, position 3.
						currentBlock = record.Amount / 10000;
						blockStart = record.FirstDate;
						blockEnd = record.LastDate;
						position = record.Amount % 10000;
						segmentStart = record.ClosingDate;
						segmentEnd = record.ReviewDate;
					}
					if (record.Amount / 10000 != currentBlock)
					{
						// segmentEnd is still the previous record's ReviewDate; if it differs from
						// the block's LastDate, the old block ended early, and the issue is ranked
						// with the previous record's Count.
						if (segmentEnd != blockEnd)
						{
							errorSegments.Add(new ActRecord
							{
								Sequence = record.Sequence,
								Rank = previousCount,
								Code = record.Code,
								Phase = record.Label,
								Note = CodeMapper.NTJjhhbc7(1126)
							});
						}
						// The expected block is one more than the current one. Going from block 1
						// to Amount 30001 makes currentBlock 2, and 3 != 2 is reported; because
						// currentBlock stays 2, the next block-3 record triggers another block
						// change.
						currentBlock++;
						position = 1;
						// blockEnd still holds the old block's LastDate, so the new block must
						// start the following day.
						blockStart = blockEnd.AddDays(1.0);
						// These checks are skipped when the incremented block is 1 or less, for
						// example when moving from block 0 to block 1.
						if (currentBlock > 1)
						{
							if (record.Amount / 10000 != currentBlock)
							{
								errorSegments.Add(new ActRecord
								{
									Sequence = record.Sequence,
									Rank = record.Count,
									Code = record.Code,
									Phase = record.Label,
									Note = CodeMapper.NTJjhhbc7(1138)
								});
							}
							if (record.FirstDate != blockStart)
							{
								errorSegments.Add(new ActRecord
								{
									Sequence = record.Sequence,
									Rank = record.Count,
									Code = record.Code,
									Phase = record.Label,
									Note = CodeMapper.NTJjhhbc7(1150)
								});
							}
						}
						// Taken from the record that opens the block and used at the next block
						// change.
						blockEnd = record.LastDate;
					}
					// The expected ClosingDate is the previous record's ReviewDate plus one day.
					segmentStart = segmentEnd.AddDays(1.0);
					// After a block change the expected position is 1; otherwise it is one more
					// than the previous record's position.
					if (!flag && record.Amount % 10000 != position)
					{
						errorSegments.Add(new ActRecord
						{
							Sequence = record.Sequence,
							Rank = record.Count,
							Code = record.Code,
							Phase = record.Label,
							Note = CodeMapper.NTJjhhbc7(1162)
						});
					}
					if (!flag && record.ClosingDate != segmentStart)
					{
						errorSegments.Add(new ActRecord
						{
							Sequence = record.Sequence,
							Rank = record.Count,
							Code = record.Code,
							Phase = record.Label,
							Note = CodeMapper.NTJjhhbc7(1174)
						});
					}
					// For 10001, 10002, 10004 the third record is compared with 3 and reported.
					position++;
					segmentEnd = record.ReviewDate;
					flag = false;
					// Kept for ranking the block-end issue at the next block change.
					previousCount = record.Count;
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Joins on ReadRecordSerial and ReadReferenceSerial, keeps pairs HasBlankComment accepts
		/// and adds BuildResultZeta entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectPrimaryLookupMismatches()
		{
			try
			{
				ExtensionRecord[] b = mainRecords;
				SupplementRecord[] g = supplementRecords;
				Func<ExtensionRecord, int> k = readRecordSerial ?? (readRecordSerial = ReadRecordSerial);
				Func<SupplementRecord, int> o = readReferenceSerial ?? (readReferenceSerial = ReadReferenceSerial);
				Func<ExtensionRecord, SupplementRecord, JoinedPair<ExtensionRecord, SupplementRecord>> fst = createRecordReferencePair ?? (createRecordReferencePair = CreateRecordReferencePair);
				IEnumerable<JoinedPair<ExtensionRecord, SupplementRecord>> source = Enumerable.Join(b, g, k, o, fst);
				Func<JoinedPair<ExtensionRecord, SupplementRecord>, bool> func = hasBlankComment ?? (hasBlankComment = HasBlankComment);
				Func<JoinedPair<ExtensionRecord, SupplementRecord>, ActRecord> selector = buildResultZeta ?? (buildResultZeta = BuildResultZeta);
				IEnumerable<ActRecord> collection = Enumerable.Select(source.Where(func), selector);
				errorSegments.AddRange(collection);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Joins on ReadRecordAmount and ReadTargetAmount, keeps pairs HasLinkedTarget accepts and
		/// adds BuildResultEta entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectSecondaryLookupMatches()
		{
			try
			{
				ExtensionRecord[] b = mainRecords;
				TransferRecord[] g = transferRecords;
				Func<ExtensionRecord, int> k = readRecordAmount ?? (readRecordAmount = ReadRecordAmount);
				Func<TransferRecord, int> o = readTargetAmount ?? (readTargetAmount = ReadTargetAmount);
				Func<ExtensionRecord, TransferRecord, JoinedPair<ExtensionRecord, TransferRecord>> fst = createTargetPairFromRecord ?? (createTargetPairFromRecord = CreateTargetPairFromRecord);
				IEnumerable<JoinedPair<ExtensionRecord, TransferRecord>> source = Enumerable.Join(b, g, k, o, fst);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, bool> func = hasLinkedTarget ?? (hasLinkedTarget = HasLinkedTarget);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, ActRecord> selector = buildResultEta ?? (buildResultEta = BuildResultEta);
				IEnumerable<ActRecord> collection = Enumerable.Select(source.Where(func), selector);
				errorSegments.AddRange(collection);
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Joins on ReadRecordCount and ReadTargetCount, keeps pairs HasActiveTargetLink accepts
		/// and adds BuildResultTheta entries.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CollectSecondaryLookupGaps()
		{
			try
			{
				ExtensionRecord[] b = mainRecords;
				TransferRecord[] g = transferRecords;
				Func<ExtensionRecord, int> k = readRecordCount ?? (readRecordCount = ReadRecordCount);
				Func<TransferRecord, int> o = readTargetCount ?? (readTargetCount = ReadTargetCount);
				Func<ExtensionRecord, TransferRecord, JoinedPair<ExtensionRecord, TransferRecord>> fst = createTargetPairForLink ?? (createTargetPairForLink = CreateTargetPairForLink);
				IEnumerable<JoinedPair<ExtensionRecord, TransferRecord>> source = Enumerable.Join(b, g, k, o, fst);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, bool> func = hasActiveTargetLink ?? (hasActiveTargetLink = HasActiveTargetLink);
				Func<JoinedPair<ExtensionRecord, TransferRecord>, ActRecord> selector = buildResultTheta ?? (buildResultTheta = BuildResultTheta);
				IEnumerable<ActRecord> collection = Enumerable.Select(source.Where(func), selector);
				errorSegments.AddRange(collection);
			}
			catch
			{
				throw;
			}
		}
	}
}
