/*
 * Holds one unit stay as public fields: integer Sequence and Rank, three DateTime values and six
 * strings, with no behaviour.
 */
using System;

namespace Records.UnitStay
{
	internal class UnitStayRecord
	{
		public string Finess;

		public int Sequence;

		public int Rank;

		public string Code;

		public string Unit;

		public DateTime StartDate;

		public DateTime EndDate;

		public string Mode;

		public DateTime ExitDate;

		public string Destination;

		public string Tag;
	}
}
