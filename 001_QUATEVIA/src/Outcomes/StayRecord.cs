/*
 * Holds one stay as public fields and has no parsing logic of its own. Age, Sequence and Rank are
 * integers, the seven date fields are DateTime values, and every other field is a string.
 */
using System;

namespace Outcomes
{
	internal class StayRecord
	{
		public string Finess;

		public int Sequence;

		public string Establishment;

		public string Number;

		public int Age;

		public string Sex;

		public string PostalCode;

		public DateTime BirthDate;

		public DateTime EntryDate;

		public string EntryMode;

		public DateTime ExitDate;

		public string ExitMode;

		public DateTime StartDate;

		public DateTime EndDate;

		public DateTime ActStartDate;

		public DateTime ActEndDate;

		public string Category;

		public string MainDiagnosis;

		public string LinkedDiagnosis;

		public string Procedure;

		public string ProcedureCode;

		public string Weight;

		public string Gestation;

		public int Rank;

		public string Remainder;
	}
}
