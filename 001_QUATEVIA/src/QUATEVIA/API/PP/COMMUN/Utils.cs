/*
 * Shared helpers for dates and sampling: fixed date formats, fallback start and end dates, a
 * picker of distinct random indices, and lenient converters. Each converter returns a default
 * instead of throwing, and LastDayOfPeriod falls back to DATE_FIN_DEFAUT.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUATEVIA.API.PP.COMMUN
{
    public static class Utils
    {
        public static string DATE_FORMAT
           = "ddMMyyyy";

        public static string DATE_FORMAT_4_TEXTFILE
          = "yyyyMMdd";

        /// <summary>
        /// These two dates span the full range DateTime allows, from 1 January of year 1 to 31
        /// December 9999.
        /// </summary>
        public static System.DateTime DATE_DEB_DEFAUT
          = System.DateTime.ParseExact("01010001", Utils.DATE_FORMAT, Utils.DATE_PROVIDER);

        public static System.DateTime DATE_FIN_DEFAUT
          = System.DateTime.ParseExact("31129999", Utils.DATE_FORMAT, Utils.DATE_PROVIDER);

        public static string MODSOR_DEST_DEFAUT
          = "9";


        public static System.Globalization.CultureInfo DATE_PROVIDER
           = System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// One generator is shared by every call and is seeded from the current millisecond.
        /// </summary>
        private static Random rnd
           = new Random(DateTime.Now.Millisecond);

        public static IEnumerable<int> RandomDistinctIndices(int TailleEchan, int TaillePopu)
        {
            List<int> LOF_Rnd2Extract
                = new List<int>();

            int rapport = TailleEchan;
            IEnumerable<int> NumEchan = null;

            // When the population is not larger than the sample, every index from 0 to
            // TaillePopu-1 is returned in order. With TailleEchan 0 and a larger population, the
            // loop never runs and null is returned.
            if (TaillePopu > TailleEchan)
            {
                while (rapport != 0)
                {
                    // Each pass draws only the shortfall, and earlier draws stay in the list.
                    for (int i = 0; i < rapport; i++)
                    {
                        LOF_Rnd2Extract.Add(rnd.Next(0, TaillePopu));
                    }

                    // découpage supplémentaire :
                    // si doublons perte du nombre d'échantillons en sortie
                    NumEchan
                        = LOF_Rnd2Extract
                            .Distinct()
                            .OrderBy(a => a);

                    // NumEchan is a deferred query over the list, so Count re-runs Distinct on
                    // everything drawn so far. For example, sampling 3 of 10 with draws 4, 7 and 4
                    // gives {4,7} and rapport 1. A further draw of 2 gives {2,4,7} and rapport 0,
                    // which ends the loop.
                    rapport = TailleEchan - NumEchan.Count();
                }
            }
            else
            {
                NumEchan = Enumerable.Range(0, TaillePopu);
            }

            return NumEchan;
        }


        /// <summary>
        /// The first eight characters are read as day, month and year in that order, and anything
        /// after them is ignored, so "15032021xyz" gives 15 March 2021. A null or shorter string,
        /// or an impossible date, yields default_datime.
        /// </summary>
        public static DateTime Parse2DateTimeOrDefault(string str2parse, DateTime default_datime)
        {
            try
            {
                return System.DateTime.ParseExact(String.Format("{0}{1}{2}", str2parse.Substring(0, 2), str2parse.Substring(2, 2), str2parse.Substring(4, 4)), Utils.DATE_FORMAT, Utils.DATE_PROVIDER);
            }
            catch
            {
                return default_datime;
            }
        }

        public static DateTime LastDayOfPeriod(int period
                                             , int year)
        {
            try
            {
                int nbDays = 31;
                int nbMonth = period;

                // Months 1 to 12 map to their last day, and February is checked for leap years, so
                // 2024 gives the 29th. Any other period takes the default branch, keeps nbDays at
                // 31 and switches to December, so period 13 gives 31 December.
                switch (period)
                {
                    case (1):
                    case (3):
                    case (5):
                    case (7):
                    case (8):
                    case (10):
                    case (12):
                        nbDays = 31;
                        break;
                    case (4):
                    case (6):
                    case (9):
                    case (11):
                        nbDays = 30;
                        break;
                    case (2):
                        if (System.DateTime.IsLeapYear(year))
                        {
                            nbDays = 29;
                        }
                        else
                        {
                            nbDays = 28;
                        }
                        break;
                    default:
                        nbMonth = 12;
                        break;
                }


                return new DateTime(year, nbMonth, nbDays);
            }
            catch
            {
                // A year outside 1 to 9999 makes the DateTime constructor throw, which lands here
                // and returns 31 December 9999.
                return Utils.DATE_FIN_DEFAUT;
            }
        }


        /// <summary>
        /// Null or empty input returns defaultValue without trying to convert. Convert.ChangeType
        /// uses the current culture, so reading "1.5" as a double depends on the machine's decimal
        /// separator. Any format, overflow or cast failure also returns defaultValue.
        /// </summary>
        public static T SafeConvert<T>(string s, T defaultValue)
        {
            if (string.IsNullOrEmpty(s))
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(s, typeof(T));
            }
            catch
            {
                return defaultValue;
            }
        }
    }
}
