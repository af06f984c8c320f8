/*
 * Holds a header's integer Kind and Version plus its Title string.
 */
namespace Records
{
	internal class HeaderRecord
	{
		public int Kind;

		public int Version;

		public string Title;
	}
}
