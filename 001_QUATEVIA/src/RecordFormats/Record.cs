/*
 * Turns one fixed-width text line into a Record, yielding null unless the line is exactly 220
 * characters.
 */
using System;
using RecordSummaries;
using WorkItems;

namespace RecordFormats
{
    class Record
    {
        public int Sequence;
        public string Reference;
        public int Code;
        public string Identifier;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Record Parse(string a)
        {
            int val = -999;
            try
            {
                // Code comes from columns 56–60; non-numeric text or a short line falls back to
                // -999.
                val = Convert.ToInt32(a.Substring(56, 5));
            }
            catch { val = -999; }
            if (a.Length == 220)
            {
                Record aTmp = new Record();
                // Sequence, from columns 61–65, is unguarded: non-numeric text there throws out of
                // Parse.
                aTmp.Sequence = Convert.ToInt32(a.Substring(61, 5));
                aTmp.Reference = a.Substring(39, 17);
                aTmp.Code = val;;
                aTmp.Identifier = a.Substring(30, 9);
                return aTmp;
            }
            return null;
        }
    }
}
