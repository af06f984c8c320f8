/*
 * Plain data holder pairing a count with a sequence and reference.
 */
namespace RecordSummaries
{
    class RecordSummary
    {
        public int Count;
        public int Sequence;
        public string Reference; 
    }
}
