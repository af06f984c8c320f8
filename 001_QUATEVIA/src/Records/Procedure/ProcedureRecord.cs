/*
 * Parses a fixed-width line of at least 142 characters into a ProcedureRecord, or returns null
 * when the line is shorter. Sequence and Count are read from offsets 21 and 26 with no fallback,
 * so non-numeric text there makes Parse throw.
 */
using System;
using LocalizedText;

namespace Records.Procedure
{
	internal class ProcedureRecord
	{
		public int Sequence;

		public int Count;

		public string Code;

		public string Modifier;

		public int Severity;

		public string Phase;

		public string Unit;

		public string Rank;

		public string Mode;

		public string Date;

		public string Tail;

		public static ProcedureRecord Parse(string line)
		{
			if (line.Length >= 142)
			{
				int combined = -1;
				try
				{
					// Code and Modifier are trimmed, zero-padded to four characters and merged
					// through the CodeMapper format string. Any failure leaves Severity at -1.
					combined = Convert.ToInt32(string.Format(CodeMapper.NTJjhhbc7(40), line.Substring(69, 4).Trim().PadLeft(4, '0'), line.Substring(119, 4).Trim().PadLeft(4, '0')));
				}
				catch
				{
					combined = -1;
				}
				ProcedureRecord record = new ProcedureRecord();
				record.Sequence = Convert.ToInt32(line.Substring(21, 5));
				record.Count = Convert.ToInt32(line.Substring(26, 5));
				record.Code = line.Substring(69, 4);
				record.Modifier = line.Substring(119, 4);
				record.Severity = combined;
				record.Phase = line.Substring(39, 1);
				record.Unit = line.Substring(88, 2);
				record.Rank = line.Substring(90, 2);
				record.Mode = line.Substring(102, 3);
				record.Date = line.Substring(113, 6);
				record.Tail = line.Substring(105, 6);
				return record;
			}
			return null;
		}
	}
}
