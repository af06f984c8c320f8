/*
 * Holds one transfer as public fields: integer Sequence, Rank and Count, a DateTime start and end,
 * and six strings.
 */
using System;

namespace Records.Transfer
{
	internal class TransferRecord
	{
		public int Sequence;

		public int Rank;

		public string Code;

		public int Count;

		public DateTime StartDate;

		public DateTime EndDate;

		public string Mode;

		public string Unit;

		public string Destination;

		public string Reason;

		public string Tag;
	}
}
