/*
 * Reads a 220-character fixed-width line into a SummaryRecord and returns null for any other
 * length. Index falls back to -999 when its five characters are not numeric or the line is too
 * short to hold them.
 */
using System;

namespace Movements
{
	internal class SummaryRecord
	{
		public int Sequence;

		public string Reference;

		public int Index;

		public string Code;

		public static SummaryRecord Parse(string line)
		{
			int index = -999;
			try
			{
				index = Convert.ToInt32(line.Substring(56, 5));
			}
			catch
			{
				index = -999;
			}
			if (line.Length == 220)
			{
				SummaryRecord record = new SummaryRecord();
				record.Sequence = Convert.ToInt32(line.Substring(61, 5));
				record.Reference = line.Substring(39, 17);
				record.Index = index;
				record.Code = line.Substring(30, 9);
				return record;
			}
			return null;
		}
	}
}
