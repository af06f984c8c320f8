/*
 * Runs consistency checks over the stay rows and appends each finding to errorSegments as a
 * HeaderRecord. Six checks inner-join stayRecords with unitStayRecords or episodeRecords on an int
 * key, keep the pairs a predicate accepts, and turn each kept pair into a finding. One check
 * groups stay rows by a composite key and reports the groups the filter keeps. Another walks the
 * rows in order, tracking group, index and date continuity. Key, filter and projection delegates
 * are created on first use and kept in instance fields, so later calls on the same instance reuse
 * them.
 */
using QUATEVIA.API.PP.COMMUN;
using Outcomes;
using Records;
using Records.Episode;
using System;
using System.Collections.Generic;
using System.Linq;
using Records.UnitStay;

namespace QUATEVIA.API.Joins
{
    partial class HadExportControl
    {
	    /// <summary>
	    /// Pairs each stay row with every unit stay record that has an equal key. A row with no matching
	    /// entry yields nothing, and a row matching several entries yields several pairs.
	    /// </summary>
	    private void AddSameDayTransfers()
	    {
		    // The catch rethrows the original exception, stack trace included, so a failure in a
		    // key, filter or projection method reaches the caller.
		    try
		    {
			    // Both lists are captured here but only read when AddRange enumerates the query. A
			    // null list makes Join throw ArgumentNullException before anything is added.
			    var rows = this.stayRecords;
			    var entries = this.unitStayRecords;
			    // Each delegate field is filled only while it is null, so each method-group
			    // delegate is allocated once per instance rather than on every call.
			    if (this.productRowStockCountNine == null)
			    {
				    this.productRowStockCountNine = new Func<StayRecord, int>(GetSequenceForActiveDate);
			    }
			    if (this.stockEntryCountNine == null)
			    {
				    this.stockEntryCountNine = new Func<UnitStayRecord, int>(GetQuantityForActiveDate);
			    }
			    if (this.productStockJoinTen == null)
			    {
				    this.productStockJoinTen = new Func<StayRecord, UnitStayRecord, JoinedPair<StayRecord, UnitStayRecord>>(CreateSameDayPair);
			    }
			    // Join builds a lookup over unitStayRecords when enumeration starts and then
			    // streams stayRecords. Pairs therefore come out in stay-row order, and for one row
			    // in unitStayRecords order. The int keys are compared by value.
			    var joined = System.Linq.Enumerable.Join(rows, entries, this.productRowStockCountNine, this.stockEntryCountNine, this.productStockJoinTen);
			    if (this.productStockJoinFilterTen == null)
			    {
				    this.productStockJoinFilterTen = new Func<JoinedPair<StayRecord, UnitStayRecord>, bool>(IsSameDayTransfer);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productStockJoinFilterTen);
			    if (this.productStockJoinProjectionTen == null)
			    {
				    this.productStockJoinProjectionTen = new Func<JoinedPair<StayRecord, UnitStayRecord>, HeaderRecord>(BuildSameDayRecord);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productStockJoinProjectionTen);
			    // The join, filter and projection are lazy and only run here. The lists are read
			    // at this point, and findings added before an exception stay in errorSegments.
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Reports stay rows that share a composite key. Groups are counted, HasMultipleItems
	    /// decides which groups to keep, and each kept group becomes one finding rather than one
	    /// per row.
	    /// </summary>
	    private void AddGroupCountIssues()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    if (this.productStockGroupKey == null)
			    {
				    // Keys are CompositeKey<int, int> values compared with the default equality
				    // comparer, so which rows share a group depends on how that type defines
				    // Equals and GetHashCode.
				    this.productStockGroupKey = new Func<StayRecord, CompositeKey<int, int>>(BuildGroupKey);
			    }
			    // Groups come out in order of their key's first occurrence in stayRecords.
			    var groups = System.Linq.Enumerable.GroupBy(rows, this.productStockGroupKey);
			    if (this.productStockGroupProjection == null)
			    {
				    this.productStockGroupProjection = new Func<System.Linq.IGrouping<CompositeKey<int, int>, StayRecord>, GroupCount<System.Linq.IGrouping<CompositeKey<int, int>, StayRecord>, int>>(BuildGroupWithCount);
			    }
			    // Each group is wrapped together with an int count, so the filter and the title
			    // builder both read the group and its count.
			    var counted = System.Linq.Enumerable.Select(groups, this.productStockGroupProjection);
			    if (this.productStockGroupFilter == null)
			    {
				    this.productStockGroupFilter = new Func<GroupCount<System.Linq.IGrouping<CompositeKey<int, int>, StayRecord>, int>, bool>(HasMultipleItems);
			    }
			    var duplicates = System.Linq.Enumerable.Where(counted, this.productStockGroupFilter);
			    if (this.productStockGroupTitle == null)
			    {
				    this.productStockGroupTitle = new Func<GroupCount<System.Linq.IGrouping<CompositeKey<int, int>, StayRecord>, int>, HeaderRecord>(BuildGroupedItemRecord);
			    }
			    var records = System.Linq.Enumerable.Select(duplicates, this.productStockGroupTitle);
			    // GroupBy reads all of stayRecords the first time the query is enumerated, which
			    // happens here inside AddRange.
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Follows the join, filter and projection pattern of AddSameDayTransfers but with its own
	    /// key selectors, so a row can pair with a different set of unit stay records than in that
	    /// check.
	    /// </summary>
	    private void AddCompletedDateMatches()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    var entries = this.unitStayRecords;
			    if (this.productRowGroupCount == null)
			    {
				    this.productRowGroupCount = new Func<StayRecord, int>(GetSequenceForSameDay);
			    }
			    if (this.stockEntryGroupCount == null)
			    {
				    this.stockEntryGroupCount = new Func<UnitStayRecord, int>(GetQuantityForSameDay);
			    }
			    if (this.productStockGroupJoin == null)
			    {
				    this.productStockGroupJoin = new Func<StayRecord, UnitStayRecord, JoinedPair<StayRecord, UnitStayRecord>>(CreateCompletedDatePair);
			    }
			    // Stay rows whose key matches no unit stay record drop out of the inner join and
			    // are never reported by this check.
			    var joined = System.Linq.Enumerable.Join(rows, entries, this.productRowGroupCount, this.stockEntryGroupCount, this.productStockGroupJoin);
			    if (this.productStockGroupJoinFilter == null)
			    {
				    this.productStockGroupJoinFilter = new Func<JoinedPair<StayRecord, UnitStayRecord>, bool>(IsCompletedWithMatchingDate);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productStockGroupJoinFilter);
			    if (this.productStockGroupJoinProjection == null)
			    {
				    this.productStockGroupJoinProjection = new Func<JoinedPair<StayRecord, UnitStayRecord>, HeaderRecord>(BuildCompletedDateRecord);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productStockGroupJoinProjection);
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Another unit stay join. Its key, filter and projection delegates sit in fields no other
	    /// check uses, so changing them leaves the other checks unaffected.
	    /// </summary>
	    private void AddBlankLabelsOnDate()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    var entries = this.unitStayRecords;
			    if (this.productRowGroupTotal == null)
			    {
				    this.productRowGroupTotal = new Func<StayRecord, int>(GetSequenceForCompleted);
			    }
			    if (this.stockEntryGroupTotal == null)
			    {
				    this.stockEntryGroupTotal = new Func<UnitStayRecord, int>(GetQuantityForCompleted);
			    }
			    if (this.productStockGroupJoinTwo == null)
			    {
				    this.productStockGroupJoinTwo = new Func<StayRecord, UnitStayRecord, JoinedPair<StayRecord, UnitStayRecord>>(CreateBlankLabelPair);
			    }
			    // A stay row that matches several unit stay records, and passes the filter for
			    // each, yields several findings.
			    var joined = System.Linq.Enumerable.Join(rows, entries, this.productRowGroupTotal, this.stockEntryGroupTotal, this.productStockGroupJoinTwo);
			    if (this.productStockGroupJoinFilterTwo == null)
			    {
				    this.productStockGroupJoinFilterTwo = new Func<JoinedPair<StayRecord, UnitStayRecord>, bool>(IsBlankLabelOnDate);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productStockGroupJoinFilterTwo);
			    if (this.productStockGroupJoinProjectionTwo == null)
			    {
				    this.productStockGroupJoinProjectionTwo = new Func<JoinedPair<StayRecord, UnitStayRecord>, HeaderRecord>(BuildBlankLabelRecord);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productStockGroupJoinProjectionTwo);
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Walks stayRecords in their stored order and checks each Sequence for continuity. Age
	    /// holds a group number (Age/10000) and an index inside the group (Age%10000), so Age 20003
	    /// is group 2, index 3. Each break in the chain adds one finding for that row.
	    /// </summary>
	    private void AddScheduleGapIssues()
	    {
		    // A true value makes the first row of each Sequence skip the index and act-date
		    // checks, because that row has no predecessor.
		    bool isFirstOfSequence = true;
		    try
		    {
			    // -999 serves as a sentinel, so a first row with any other Sequence takes the
			    // reset branch.
			    int currentSequence = -999, currentGroup = -999;
			    DateTime expectedStart = Utils.DATE_DEB_DEFAUT, groupEnd = Utils.DATE_FIN_DEFAUT;
			    int expectedIndex = -999;
			    DateTime expectedActStart = Utils.DATE_DEB_DEFAUT, previousActEnd = Utils.DATE_FIN_DEFAUT;
			    // Worked example for one Sequence. Age 10001 has act days 1 to 5 and EndDate day
			    // 10, Age 10002 has act days 6 to 10, and Age 20001 starts on day 11 with act
			    // start day 11. These rows pass every check. Changing the last Age to 20002 adds
			    // finding 540.
			    foreach (var row in this.stayRecords)
			    {
				    // A change of Sequence restarts all tracking from this row. If the rows of one
				    // Sequence are not contiguous, a later run of that Sequence is checked as a
				    // new sequence.
				    if(row.Sequence != currentSequence)
				    {
					    isFirstOfSequence=true;
					    currentSequence=row.Sequence;
					    currentGroup=row.Age/10000;
					    expectedStart=row.StartDate;
					    groupEnd=row.EndDate;
					    expectedIndex=row.Age%10000;
					    expectedActStart=row.ActStartDate;
					    previousActEnd=row.ActEndDate;
				    }
				    // This can only be true within a Sequence, because the reset branch has just
				    // set currentGroup from this same row. With rows 10001, 10002 and 20001, the
				    // branch is entered at 20001.
				    if(row.Age/10000!=currentGroup)
				    {
					    // groupEnd holds the EndDate of the group's first row. Finding 504 records
					    // that the previous row's act end did not land on that date.
					    if(previousActEnd!=groupEnd)
					    {
						    this.errorSegments.Add(new HeaderRecord { Kind=row.Sequence,Version=row.Age,Title=LocalizedText.CodeMapper.GetText(504)});
					    }
					    // Steps to the group number that should come next and derives what that
					    // group should look like. A group ending on day 10 expects the next group
					    // to start on day 11 at index 1.
					    currentGroup++;
					    expectedIndex=1;
					    expectedStart=groupEnd.AddDays(1);
					    // The next-group and start-date checks run only when the incremented group
					    // is above 1, so a move from group 0 to group 1 is not checked.
					    if(currentGroup > 1)
					    {
						    // A skipped or decreasing group number adds finding 516. Examples are
						    // 10005 followed by 30001, or 20001 followed by 10001.
						    if(row.Age/10000!=currentGroup)
						    {
							    this.errorSegments.Add(new HeaderRecord { Kind=row.Sequence,Version=row.Age,Title=LocalizedText.CodeMapper.GetText(516)});
						    }
						    if(row.StartDate!=expectedStart)
						    {
							    this.errorSegments.Add(new HeaderRecord { Kind=row.Sequence,Version=row.Age,Title=LocalizedText.CodeMapper.GetText(528)});
						    }
					    }
					    // Resyncs to the row's actual group and end date. One jump is then
					    // reported once, and later rows are compared against the group they are
					    // really in.
					    groupEnd=row.EndDate;
					    currentGroup=row.Age/10000;
				    }
				    // Act dates must chain across the whole Sequence, group borders included. A
				    // previous act end on day 5 means this row's act start must be day 6.
				    expectedActStart=previousActEnd.AddDays(1);
				    // Skipped for a Sequence's first row, whose expectedIndex was taken from its
				    // own Age and which has no earlier act end to follow.
				    if(!isFirstOfSequence)
				    {
					    if(row.Age%10000!=expectedIndex)
					    {
						    this.errorSegments.Add(new HeaderRecord { Kind=row.Sequence,Version=row.Age,Title=LocalizedText.CodeMapper.GetText(540)});
					    }
					    if(row.ActStartDate!=expectedActStart)
					    {
						    this.errorSegments.Add(new HeaderRecord { Kind=row.Sequence,Version=row.Age,Title=LocalizedText.CodeMapper.GetText(552)});
					    }
				    }
				    // Advances for every row. After a group change resets it to 1, the next row in
				    // that group must have index 2.
				    expectedIndex++;
				    previousActEnd=row.ActEndDate;
				    isFirstOfSequence=false;
			    }
		    }
		    catch { throw; }
	    }

	    private void AddStartDateMismatches()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    var entries = this.unitStayRecords;
			    if (this.productRowGroupSum == null)
			    {
				    this.productRowGroupSum = new Func<StayRecord, int>(GetSequenceForBlankLabel);
			    }
			    if (this.stockEntryGroupSum == null)
			    {
				    this.stockEntryGroupSum = new Func<UnitStayRecord, int>(GetQuantityForBlankLabel);
			    }
			    if (this.productStockGroupJoinThree == null)
			    {
				    this.productStockGroupJoinThree = new Func<StayRecord, UnitStayRecord, JoinedPair<StayRecord, UnitStayRecord>>(PairWithReference);
			    }
			    // Only pairs that HasStartDateMismatch accepts reach BuildStartDateHeader, and
			    // each accepted pair produces exactly one HeaderRecord.
			    var joined = System.Linq.Enumerable.Join(rows, entries, this.productRowGroupSum, this.stockEntryGroupSum, this.productStockGroupJoinThree);
			    if (this.productStockGroupJoinFilterThree == null)
			    {
				    this.productStockGroupJoinFilterThree = new Func<JoinedPair<StayRecord, UnitStayRecord>, bool>(HasStartDateMismatch);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productStockGroupJoinFilterThree);
			    if (this.productStockGroupJoinProjectionThree == null)
			    {
				    this.productStockGroupJoinProjectionThree = new Func<JoinedPair<StayRecord, UnitStayRecord>, HeaderRecord>(BuildStartDateHeader);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productStockGroupJoinProjectionThree);
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Same join pattern as the unit stay checks, but against the episode records in episodeRecords.
	    /// Stay rows whose key matches no episode are not reported here.
	    /// </summary>
	    private void AddAdmissionMismatches()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    var items = this.episodeRecords;
			    if (this.productRowGroupMax == null)
			    {
				    this.productRowGroupMax = new Func<StayRecord, int>(StayKeyForAdmission);
			    }
			    if (this.shipmentItemKeySelector == null)
			    {
				    this.shipmentItemKeySelector = new Func<EpisodeRecord, int>(EpisodeKeyForAdmission);
			    }
			    if (this.productShipmentJoinSelector == null)
			    {
				    this.productShipmentJoinSelector = new Func<StayRecord, EpisodeRecord, JoinedPair<StayRecord, EpisodeRecord>>(PairForAdmission);
			    }
			    // episodeRecords is matched on an int key from each stay row. An episode sharing
			    // its key with several rows is paired with each of them.
			    var joined = System.Linq.Enumerable.Join(rows, items, this.productRowGroupMax, this.shipmentItemKeySelector, this.productShipmentJoinSelector);
			    if (this.productShipmentJoinFilter == null)
			    {
				    this.productShipmentJoinFilter = new Func<JoinedPair<StayRecord, EpisodeRecord>, bool>(HasAdmissionMismatch);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productShipmentJoinFilter);
			    if (this.productShipmentJoinProjection == null)
			    {
				    this.productShipmentJoinProjection = new Func<JoinedPair<StayRecord, EpisodeRecord>, HeaderRecord>(BuildAdmissionHeader);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productShipmentJoinProjection);
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }

	    /// <summary>
	    /// Second episode join with its own key, filter and projection. A row can therefore be
	    /// reported both here and by AddAdmissionMismatches.
	    /// </summary>
	    private void AddDischargeMismatches()
	    {
		    try
		    {
			    var rows = this.stayRecords;
			    var items = this.episodeRecords;
			    if (this.productRowShipmentCount == null)
			    {
				    this.productRowShipmentCount = new Func<StayRecord, int>(StayKeyForDischarge);
			    }
			    if (this.shipmentItemKeySelectorTwo == null)
			    {
				    this.shipmentItemKeySelectorTwo = new Func<EpisodeRecord, int>(EpisodeKeyForDischarge);
			    }
			    if (this.productShipmentJoinTwo == null)
			    {
				    this.productShipmentJoinTwo = new Func<StayRecord, EpisodeRecord, JoinedPair<StayRecord, EpisodeRecord>>(PairForDischarge);
			    }
			    // Its delegates sit in fields separate from the admission join, so each check can
			    // be changed without affecting the other.
			    var joined = System.Linq.Enumerable.Join(rows, items, this.productRowShipmentCount, this.shipmentItemKeySelectorTwo, this.productShipmentJoinTwo);
			    if (this.productShipmentJoinFilterTwo == null)
			    {
				    this.productShipmentJoinFilterTwo = new Func<JoinedPair<StayRecord, EpisodeRecord>, bool>(HasDischargeMismatch);
			    }
			    var matches = System.Linq.Enumerable.Where(joined, this.productShipmentJoinFilterTwo);
			    if (this.productShipmentJoinProjectionTwo == null)
			    {
				    this.productShipmentJoinProjectionTwo = new Func<JoinedPair<StayRecord, EpisodeRecord>, HeaderRecord>(BuildDischargeHeader);
			    }
			    var records = System.Linq.Enumerable.Select(matches, this.productShipmentJoinProjectionTwo);
			    // Findings are appended after any already in errorSegments. Calling a check twice
			    // without clearing the list adds its findings twice.
			    this.errorSegments.AddRange(records);
		    }
		    catch { throw; }
	    }
    }
}
