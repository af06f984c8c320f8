/*
 * Holds one session record as a plain set of public mutable fields, with no constructor, methods
 * or checks, so callers set and read each field directly.
 */
using System;

namespace SessionRecords
{
    internal class SessionRecord
    {
        public String Text1;
        public Int32 Number1;
        public String Text2;
        public String Text3;
        public Int32 Number2;
        public String Text4;
        public String Text5;
        /// <summary>
        /// Any timestamp left unset stays at DateTime.MinValue, each unset string stays null, and
        /// each unset number stays zero.
        /// </summary>
        public DateTime Timestamp1;
        public DateTime Timestamp2;
        public String Text6;
        public DateTime Timestamp3;
        public String Text7;
        public DateTime Timestamp4;
        public DateTime Timestamp5;
        public DateTime Timestamp6;
        public DateTime Timestamp7;
        public String Text8;
        public String Text9;
        public String Text10;
        public String Text11;
        public String Text12;
        public String Text13;
        public String Text14;
        public Int32 Number3;
        public String Text15;
    }
}
