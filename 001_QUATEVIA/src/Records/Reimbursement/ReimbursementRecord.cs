/*
 * Converts one fixed-width line of exactly 117 characters into a ReimbursementRecord, or returns
 * null for any other length. Sequence is not read from the line. Instead, a static counter numbers
 * lines in the order they are passed in; Reset clears it, and every Parse call increments it,
 * including calls for rejected lines. Amount and Quantity are parsed with no fallback, so
 * non-numeric text there makes Parse throw.
 */
using System;
using QUATEVIA.API.PP.COMMUN;
using LocalizedText;

namespace Records.Reimbursement
{
	internal class ReimbursementRecord
	{
		private static int counter;

		public int Sequence;

		public string Key;

		public string Code;

		public int Amount;

		public int Quantity;

		public string Unit;

		public string Label;

		public int Total;

		public string Note;

		public DateTime StartDate;

		public DateTime EndDate;

		public string Mode;

		public DateTime FirstDate;

		public string Status;

		public DateTime OpenDate;

		public DateTime CloseDate;

		public DateTime ReviewDate;

		public DateTime ClosingDate;

		public string Flag;

		public static void Reset()
		{
			counter = 0;
		}

		public static ReimbursementRecord Parse(string line)
		{
			counter++;
			if (line.Length == 117)
			{
				int combined = -1;
				try
				{
					// Unit and Label are each trimmed and left-padded with zeros to four
					// characters, then merged through the CodeMapper format string into Total. A
					// failure leaves -1.
					combined = Convert.ToInt32(string.Format(CodeMapper.NTJjhhbc7(56), line.Substring(28, 4).Trim().PadLeft(4, '0'), line.Substring(32, 4).Trim().PadLeft(4, '0')));
				}
				catch
				{
					combined = -1;
				}
				ReimbursementRecord record = new ReimbursementRecord();
				record.Sequence = counter;
				record.Key = line.Substring(0, 9);
				record.Code = line.Substring(9, 9);
				record.Amount = Convert.ToInt32(line.Substring(18, 5));
				record.Quantity = Convert.ToInt32(line.Substring(23, 5));
				record.Unit = line.Substring(28, 4);
				record.Label = line.Substring(32, 4);
				record.Total = combined;
				record.Note = line.Substring(36, 20);
				record.StartDate = Utils.Parse2DateTimeOrDefault(line.Substring(56, 8), Utils.DATE_DEB_DEFAUT);
				record.EndDate = Utils.Parse2DateTimeOrDefault(line.Substring(64, 8), Utils.DATE_DEB_DEFAUT);
				record.Mode = line.Substring(72, 2);
				record.FirstDate = Utils.Parse2DateTimeOrDefault(line.Substring(74, 8), Utils.DATE_FIN_DEFAUT);
				// Status keeps its two characters unless they equal the CodeMapper value; in that
				// case Utils.MODSOR_DEST_DEFAUT replaces them.
				record.Status = ((line.Substring(82, 2) != CodeMapper.NTJjhhbc7(72)) ? line.Substring(82, 2) : Utils.MODSOR_DEST_DEFAUT);
				record.OpenDate = Utils.Parse2DateTimeOrDefault(line.Substring(84, 8), Utils.DATE_DEB_DEFAUT);
				record.CloseDate = Utils.Parse2DateTimeOrDefault(line.Substring(92, 8), Utils.DATE_FIN_DEFAUT);
				record.ReviewDate = Utils.Parse2DateTimeOrDefault(line.Substring(100, 8), Utils.DATE_DEB_DEFAUT);
				record.ClosingDate = Utils.Parse2DateTimeOrDefault(line.Substring(108, 8), Utils.DATE_FIN_DEFAUT);
				record.Flag = line.Substring(116, 1);
				return record;
			}
			return null;
		}
	}
}
