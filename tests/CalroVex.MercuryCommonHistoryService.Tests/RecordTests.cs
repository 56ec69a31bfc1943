/*
 * Tests how Record turns a search result row into typed fields and how Match filters a record. A
 * helper builds a 22-column row whose ticks and date-text columns vary per test. The tests cover
 * ids, numbers and dates, the fallback from ticks to date text, a short row, and matching by text
 * patterns and date range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xunit;

using Record = CalroVex.MercuryCommonHistoryService.Record;

namespace CalroVex.MercuryCommonHistoryService.Tests
{
    public class RecordTests
    {
        /// <summary>
        /// Has Kind Unspecified while the parsed Datetime is Utc; the equality below still holds
        /// because DateTime equality compares ticks only.
        /// </summary>
        private static readonly DateTime TicksDate = new DateTime(2020, 5, 17, 8, 30, 0);

        /// <summary>
        /// A search result row: the item URL, then the columns in the order of
        /// HistoryService.BuildProperyList.
        /// </summary>
        private static List<string> Row(string ticks, string date)
        {
            // Index 13 holds a sample pan number that parses, index 18 the ticks, index 20 a
            // number that does not parse and index 21 an empty one.
            return new List<string>
            {
                "file:C:/Data/run1.tri", "42", "run1.tri", date, "DSC2500", "Polymers", "second heat",
                "Ann", "PET", "Ramp 10", "Standard", "Ramp", "Tzero", "7", "DSC1-0042", "DSC North",
                "3", "40 mm plate", ticks, "Probe A", "abc", ""
            };
        }

        [Fact]
        public void RowBecomesRecord()
        {
            Record record = new Record(Row(TicksDate.Ticks.ToString(), "12/31/2016"));

            Assert.Equal("file:", record.ItemProtocol);
            Assert.Equal("C:/Data/run1.tri", record.ItemPath);
            Assert.Equal(42u, record.WorkId);
            Assert.Equal(
                new[] { "run1.tri", "DSC2500", "Polymers", "second heat", "Ann", "PET", "Ramp 10", "Standard", "Ramp", "Tzero", "DSC1-0042", "DSC North", "3", "40 mm plate", "Probe A" },
                new[] { record.Filename, record.InstrumentType, record.ProjectName, record.Comments, record.Operator, record.SampleName, record.ProcedureName, record.Mode, record.TestType, record.PanType, record.InstrumentSerial, record.InstrumentName, record.Segments, record.RheologyGeometery, record.Probe });
            Assert.Equal(7, record.SamplePanNumber);
            // A value that does not parse gives 0, an empty one null.
            Assert.Equal(0, record.SamplePanNumberB);
            Assert.Null(record.SamplePanNumberC);
            // Ticks win over the date text.
            Assert.Equal(TicksDate, record.Datetime);
            Assert.Equal(DateTimeKind.Utc, record.Datetime.Value.Kind);
        }

        [Fact]
        public void DateTextIsTheFallbackForTicks()
        {
            // With the ticks column empty, the month-first text "12/31/2016" gives the date.
            Record record = new Record(Row("", "12/31/2016"));

            Assert.Equal(new DateTime(2016, 12, 31), record.Datetime);
            Assert.Equal("Probe A", record.Probe);
            // Year first, day first with a four-digit year, and day-month-name-year.
            foreach (string date in new[] { "2016/12/31", "31/12/2016", "31-Dec-16" })
            {
                Assert.Equal(new DateTime(2016, 12, 31), new Record(Row("", date)).Datetime);
            }
        }

        [Fact]
        public void RowWhoseDatesFailHasNoDateButKeepsTheRest()
        {
            // Neither "soon" as ticks nor "someday" as date text parses, yet the later columns are
            // still read.
            Record record = new Record(Row("soon", "someday"));

            Assert.Null(record.Datetime);
            Assert.Null(record.DatetimeString);
            Assert.Equal("Probe A", record.Probe);
            Assert.Equal(0, record.SamplePanNumberB);
            Assert.Equal("40 mm plate", record.RheologyGeometery);
        }

        [Fact]
        public void ShortRowThrows()
        {
            // Take(18) keeps indexes 0 to 17 and drops the ticks column and everything after it;
            // the test expects the constructor to throw ArgumentOutOfRangeException.
            List<string> row = Row(TicksDate.Ticks.ToString(), "12/31/2016").Take(18).ToList();

            Assert.Throws<ArgumentOutOfRangeException>(() => new Record(row));
        }

        [Fact]
        public void EveryPatternMustHitSomeFieldIgnoringCase()
        {
            Record record = new Record(Row(TicksDate.Ticks.ToString(), "12/31/2016"));

            // Each pattern is found in some field regardless of case: RUN1 in the file name, tzero
            // in the pan type, north in the instrument name.
            Assert.True(record.Match(new[] { "RUN1", "tzero", "north" }, false, DateTime.MinValue, DateTime.MaxValue));
            // run1 matches but TGA appears in no field, so the whole match fails.
            Assert.False(record.Match(new[] { "run1", "TGA" }, false, DateTime.MinValue, DateTime.MaxValue));
            // An empty pattern list places no condition on the text.
            Assert.True(record.Match(new string[0], false, DateTime.MinValue, DateTime.MaxValue));
        }

        [Fact]
        public void DateFilterDropsRecordsOutsideTheRangeOrWithoutDate()
        {
            Record dated = new Record(Row(TicksDate.Ticks.ToString(), "12/31/2016"));
            Record undated = new Record(Row("soon", "someday"));
            string[] all = new string[0];

            Assert.True(dated.Match(all, true, TicksDate.AddDays(-1), TicksDate.AddDays(1)));
            // The range starts a day after the record's date, so the date filter excludes it.
            Assert.False(dated.Match(all, true, TicksDate.AddDays(1), TicksDate.AddDays(2)));
            // With the filter on, a record without a date fails even the widest range; with it off
            // the bounds are ignored.
            Assert.False(undated.Match(all, true, DateTime.MinValue, DateTime.MaxValue));
            Assert.True(undated.Match(all, false, DateTime.MinValue, DateTime.MaxValue));
        }
    }
}
