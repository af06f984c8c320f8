/*
 * Plain data holder for one act: two integers and three strings.
 */
namespace Records.Act
{
	internal class ActRecord
	{
		public int Sequence;

		public int Rank;

		public string Code;

		public string Phase;

		public string Note;
	}
}
