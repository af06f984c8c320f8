/*
 * Carries one extension entry as public fields with no behaviour of its own. Sequence, Count,
 * Amount and Rank are integers, seven fields are DateTime values, and every other field is a
 * string.
 */
using System;

namespace Records.Extension
{
	internal class ExtensionRecord
	{
		public string Finess;

		public string Category;

		public int Sequence;

		public int Count;

		public string Code;

		public string Label;

		public int Amount;

		public string Unit;

		public string Mode;

		public DateTime StartDate;

		public DateTime EndDate;

		public string Status;

		public DateTime OpenDate;

		public string Flag;

		public DateTime FirstDate;

		public DateTime LastDate;

		public DateTime ClosingDate;

		public DateTime ReviewDate;

		public string Note;

		public string Reference;

		public string Kind;

		public string Version;

		public string Remark;

		public string Comment;

		public string Tail;

		public int Rank;

		public string Suffix;
	}
}
