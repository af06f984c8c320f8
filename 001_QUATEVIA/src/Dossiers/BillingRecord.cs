/*
 * Turns one fixed-width text line of exactly 114 characters into a BillingRecord by cutting it at
 * fixed offsets, or returns null for any other length. A static counter numbers every line passed
 * to Parse since the last Reset, so Reset is called before reading a new input and then Parse is
 * called for each line in order.
 */
using System;
using QUATEVIA.API.PP.COMMUN;
using LocalizedText;

namespace Dossiers
{
	internal class BillingRecord
	{
		/// <summary>
		/// Shared by all calls and incremented before the length check, so rejected lines also use
		/// up a number. Example: a valid line, a 113-character line, then a valid line give
		/// Sequences 1 and 3.
		/// </summary>
		private static int counter;

		public int Sequence;

		public string Key;

		public int Quantity;

		public string Code;

		public string Unit;

		public int Count;

		public string Label;

		public DateTime StartDate;

		public DateTime BeginDate;

		public string Status;

		public DateTime FinalDate;

		public string Mode;

		public DateTime FirstDate;

		public DateTime LastDate;

		public DateTime OpenDate;

		public DateTime CloseDate;

		public string Flag;

		public static void Reset()
		{
			counter = 0;
		}

		public static BillingRecord Parse(string line)
		{
			counter++;
			if (line.Length == 114)
			{
				int combined = -1;
				try
				{
					// Both 4-character fields are trimmed and left-padded with zeros (" 12 "
					// becomes "0012"), then merged through the CodeMapper format string. Any parse
					// or format failure leaves -1.
					combined = Convert.ToInt32(string.Format(CodeMapper.NTJjhhbc7(16), line.Substring(25, 4).Trim().PadLeft(4, '0'), line.Substring(29, 4).Trim().PadLeft(4, '0')));
				}
				catch
				{
					combined = -1;
				}
				BillingRecord record = new BillingRecord();
				record.Sequence = counter;
				record.Key = line.Substring(0, 20);
				record.Quantity = Convert.ToInt32(line.Substring(20, 5));
				record.Code = line.Substring(25, 4);
				record.Unit = line.Substring(29, 4);
				record.Count = combined;
				record.Label = line.Substring(33, 20);
				record.StartDate = Utils.Parse2DateTimeOrDefault(line.Substring(53, 8), Utils.DATE_DEB_DEFAUT);
				record.BeginDate = Utils.Parse2DateTimeOrDefault(line.Substring(61, 8), Utils.DATE_DEB_DEFAUT);
				record.Status = line.Substring(69, 2);
				record.FinalDate = Utils.Parse2DateTimeOrDefault(line.Substring(71, 8), Utils.DATE_FIN_DEFAUT);
				record.Mode = ((line.Substring(79, 2) != CodeMapper.NTJjhhbc7(32)) ? line.Substring(79, 2) : Utils.MODSOR_DEST_DEFAUT);
				record.FirstDate = Utils.Parse2DateTimeOrDefault(line.Substring(81, 8), Utils.DATE_DEB_DEFAUT);
				record.LastDate = Utils.Parse2DateTimeOrDefault(line.Substring(89, 8), Utils.DATE_FIN_DEFAUT);
				record.OpenDate = Utils.Parse2DateTimeOrDefault(line.Substring(97, 8), Utils.DATE_DEB_DEFAUT);
				record.CloseDate = Utils.Parse2DateTimeOrDefault(line.Substring(105, 8), Utils.DATE_FIN_DEFAUT);
				record.Flag = line.Substring(113, 1);
				return record;
			}
			return null;
		}
	}
}
