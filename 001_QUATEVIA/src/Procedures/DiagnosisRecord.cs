/*
 * Parses a fixed-width line of at least 137 characters into a DiagnosisRecord, or returns null
 * when the line is shorter. Sequence is read from offset 21, not from a counter. Severity merges
 * the 4-character codes at offsets 62 and 114 into one integer, or is -1 when that fails.
 */
using System;
using LocalizedText;

namespace Procedures
{
	internal class DiagnosisRecord
	{
		public int Sequence;

		public string MainCode;

		public string LinkedCode;

		public int Severity;

		public string Type;

		public string Month;

		public string Day;

		public string Period;

		public string Stamp;

		public string Tag;

		public static DiagnosisRecord Parse(string line)
		{
			if (line.Length >= 137)
			{
				int combined = -1;
				try
				{
					combined = Convert.ToInt32(string.Format(CodeMapper.NTJjhhbc7(0), line.Substring(62, 4).Trim().PadLeft(4, '0'), line.Substring(114, 4).Trim().PadLeft(4, '0')));
				}
				catch
				{
					combined = -1;
				}
				DiagnosisRecord record = new DiagnosisRecord();
				record.Sequence = Convert.ToInt32(line.Substring(21, 5));
				record.MainCode = line.Substring(62, 4);
				record.LinkedCode = line.Substring(114, 4);
				record.Severity = combined;
				record.Type = line.Substring(32, 1);
				record.Month = line.Substring(81, 2);
				record.Day = line.Substring(83, 2);
				record.Period = line.Substring(95, 3);
				record.Stamp = line.Substring(108, 6);
				// Tag takes up to six characters from offset 137. A 140-character line yields
				// three characters, and a line of exactly 137 yields an empty string.
				record.Tag = line.Length >= 143 ? line.Substring(137, 6) : line.Substring(137);
				return record;
			}
			return null;
		}
	}
}
