/*
 * Builds report rows by joining the main records against the transfer records on several different
 * keys, filtering the matched pairs, and appending the results to the shared errorSegments list.
 * One more pass groups the main records by a key instead of joining. RunReport loads the data,
 * validates the inputs, runs the builders, writes a summary or detailed report, and processes the
 * file. It then nulls every record list and errorSegments. Process chooses the summary form only
 * for Year 2010, Period 1 or 2.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace QUATEVIA.API.Joins
{
	public partial class HadController : IHadController
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildOwnerChangeRows()
		{
			try
			{
				// Join is an inner join, so a main record with no transfer record of equal key
				// yields no row. AddRange throws if errorSegments is null here.
				errorSegments.AddRange(mainRecords.Join(transferRecords, ReadRecordTotal, ReadTargetTotal, CreateTargetPairForOwner).Where(HasChangedOwner).Select(BuildResultIota));
			}
			catch
			{
				throw;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildPendingMatchRows()
		{
			try
			{
				errorSegments.AddRange(mainRecords.Join(transferRecords, ReadRecordTag, ReadTargetTag, CreateTargetPairForTag).Where(IsPendingMatch).Select(BuildMismatchRecord));
			}
			catch
			{
				throw;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildPendingStatusRows()
		{
			try
			{
				errorSegments.AddRange(mainRecords.Join(transferRecords, GetEntitySequence, GetTargetEntitySequence, CreateRecordPair).Where(IsPendingWithDifferentStatus).Select(BuildAlternateRecord));
			}
			catch
			{
				throw;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildEntityStatusRows()
		{
			try
			{
				errorSegments.AddRange(mainRecords.Join(transferRecords, GetEntitySequenceFallback, GetTargetEntitySequenceFallback, CreatePairOfRecords).Where(IsSameEntityWithDifferentStatus).Select(BuildThirdRecord));
			}
			catch
			{
				throw;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BuildGroupedRows()
		{
			try
			{
				errorSegments.AddRange(mainRecords.GroupBy(ToSequenceKey).Select(CountGroupMembers).Where(HasMultipleMembers).Select(CreateGroupRecord));
			}
			catch
			{
				throw;
			}
		}

		

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunReport(bool useSummary)
		{
			try
			{
				EnsureDataLoaded();
				ValidateInputFiles();
				RunAllRecordBuilders();
				if (useSummary)
				{
					WriteSummaryReport();
				}
				else
				{
					WriteDetailedReport();
				}
				ProcessFile();
			}
			catch
			{
				throw;
			}
			finally
			{
				// This runs in finally, so after every run, whether it succeeds or throws, these
				// fields stay null until they are loaded again.
				traRecords = null;
				anoRecords = null;
				rapssRecords = null;
				transferRecords = null;
				supplementRecords = null;
				mainRecords = null;
				errorSegments = null;
			}
		}

		

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Process()
		{
			if (Year == 2010)
			{
				if (Period == 1 || Period == 2)
				{
					// For example, Year 2010 with Period 2 gives the summary, while Period 3 falls
					// through to the detailed report.
					RunReport(true);
					return;
				}
			}
			RunReport(false);
		}
	}
}
