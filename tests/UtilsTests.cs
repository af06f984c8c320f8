/*
 * Checks four Utils helpers against fixed values: period end dates, conversion with a fallback,
 * ddMMyyyy parsing with a default, and drawing distinct indices.
 */
using System;
using System.Linq;
using QUATEVIA.API.PP.COMMUN;
using Xunit;

namespace Tests
{
    public class UtilsTests
    {
        [Fact]
        public void LastDayOfPeriod_FollowsMonthsAndLeapYears()
        {
            Assert.Equal(new DateTime(2024, 2, 29), Utils.LastDayOfPeriod(2, 2024));
            Assert.Equal(new DateTime(2023, 2, 28), Utils.LastDayOfPeriod(2, 2023));
            Assert.Equal(new DateTime(2023, 4, 30), Utils.LastDayOfPeriod(4, 2023));
            // Period 13 ends on 31 December like period 12, and year 0 gives DATE_FIN_DEFAUT
            // instead of a date.
            Assert.Equal(new DateTime(2023, 12, 31), Utils.LastDayOfPeriod(13, 2023));
            Assert.Equal(Utils.DATE_FIN_DEFAUT, Utils.LastDayOfPeriod(1, 0));
        }

        [Fact]
        public void SafeConvert_FallsBackOnEmptyOrBadText()
        {
            Assert.Equal(42, Utils.SafeConvert<int>("42", 0));
            Assert.Equal(7, Utils.SafeConvert<int>(null, 7));
            Assert.Equal(7, Utils.SafeConvert<int>("", 7));
            // Text with a non-numeric character returns the fallback rather than throwing.
            Assert.Equal(7, Utils.SafeConvert<int>(" x", 7));
        }

        [Fact]
        public void Parse2DateTimeOrDefault_ReadsDayMonthYear()
        {
            Assert.Equal(new DateTime(2012, 3, 15), Utils.Parse2DateTimeOrDefault("15032012", Utils.DATE_DEB_DEFAUT));
            Assert.Equal(Utils.DATE_FIN_DEFAUT, Utils.Parse2DateTimeOrDefault("        ", Utils.DATE_FIN_DEFAUT));
            // Seven digits are not a full ddMMyyyy date, so the default comes back.
            Assert.Equal(Utils.DATE_DEB_DEFAUT, Utils.Parse2DateTimeOrDefault("3103201", Utils.DATE_DEB_DEFAUT));
            Assert.Equal(DateTime.MinValue, Utils.DATE_DEB_DEFAUT);
            Assert.Equal(new DateTime(9999, 12, 31), Utils.DATE_FIN_DEFAUT);
        }

        [Fact]
        public void RandomDistinctIndices_DrawsDistinctSortedIndices()
        {
            int[] drawn = Utils.RandomDistinctIndices(5, 8).ToArray();
            Assert.Equal(5, drawn.Length);
            Assert.Equal(drawn.Distinct().OrderBy(i => i), drawn);
            Assert.All(drawn, i => Assert.InRange(i, 0, 7));
            // Asking for more indices than exist returns all of them in order, and asking for none
            // returns null rather than an empty sequence.
            Assert.Equal(new[] { 0, 1, 2 }, Utils.RandomDistinctIndices(5, 3));
            Assert.Null(Utils.RandomDistinctIndices(0, 3));
        }
    }
}
