/*
 * Holds one episode as public fields: two DateTime bounds, integer Sequence and Count, and six
 * strings.
 */
using System;

namespace Records.Episode
{
	internal class EpisodeRecord
	{
		public int Sequence;

		public string Status;

		public int Count;

		public DateTime AdmissionDate;

		public DateTime DischargeDate;

		public string Origin;

		public string Destination;

		public string Unit;

		public string Mode;

		public string Reason;
	}
}
