/*
 * Plain mutable data holder for a work item, with seven text fields, three integers and three
 * dates, and no validation or behaviour.
 */
using System;



namespace WorkItems
{
    class WorkItem
    {
        public string Label;
        public string Category;
        public int Quantity;
        public int Rank;
        public int Level;
        public string Note;
        public string Status;
        public DateTime OpenedOn;
        public DateTime DueOn;
        public string Owner;
        public DateTime ReviewedOn;
        public string Region;
        public string Remark;
    }
}
