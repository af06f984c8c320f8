/*
 * Holds one supplement as public fields: three integers, three DateTime values and seven strings,
 * with no parsing of its own.
 */
using System;

namespace Records.Supplement
{
	internal class SupplementRecord
	{
		public string Finess;

		public string Category;

		public int Sequence;

		public int Count;

		public int Amount;

		public string Code;

		public string Label;

		public DateTime StartDate;

		public DateTime EndDate;

		public string Mode;

		public DateTime ExitDate;

		public string Unit;

		public string Status;
	}
}
