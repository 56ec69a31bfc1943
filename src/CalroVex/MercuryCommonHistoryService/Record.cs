/*
 * Holds one history entry built from a row of search-index text fields, and filters entries
 * against user patterns and a date range. The list constructor reads fields by fixed position and
 * turns the pan-number columns into nullable ints. It fills Datetime from a ticks column or, if
 * that fails, from a date string tried against a fixed set of layouts. Match checks the optional
 * date range first, then requires each regular expression to hit at least one text field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading;

using CalroVex.InstrumentSupport;

namespace CalroVex.MercuryCommonHistoryService
{
    public class Record
    {
        public Record() { }

        /// <summary>
        /// Needs at least 22 entries in the column order built by HistoryService; uint.Parse throws
        /// when index 1 is null or not numeric.
        /// </summary>
        public Record(List<string> ls)
        {
            // Splits at the first colon, so "file:C:/x.tri" gives protocol "file:" and path
            // "C:/x.tri". With no colon, cs is -1, the protocol is empty and the path is the whole
            // string.
            int cs = ls[0].IndexOf(":");

            this.ItemProtocol = ls[0].Substring(0, cs + 1);
            this.ItemPath = ls[0].Substring(cs + 1);

            this.WorkId = uint.Parse(ls[1]);
            this.Filename = ls[2];
            this.InstrumentType = ls[4];

            this.ProjectName = ls[5];
            this.Comments = ls[6];
            this.Operator = ls[7];
            this.SampleName = ls[8];
            this.ProcedureName = ls[9];
            this.Mode = ls[10];
            this.TestType = ls[11];
            this.PanType = ls[12];

            try
            {
                this.SamplePanNumber = null;
                // Null or empty text leaves the number null, but text that does not parse, such as
                // "abc", still stores TryParse's 0.
                if ((ls[13] != null) && (ls[13].Length > 0))
                {
                    int val;
                    int.TryParse(ls[13], out val);
                    this.SamplePanNumber = val;
                }
            }
            catch (Exception)
            {
                this.SamplePanNumber = null;
            }

            this.InstrumentSerial = ls[14];
            this.InstrumentName = ls[15];
            this.Segments = ls[16];
            this.RheologyGeometery = ls[17];

            // Ticks at index 18 take priority over the date text at index 3.
            DateTime dt;
            this.Datetime = null;
            // If neither ticks nor date parse, Datetime stays null.
            if (this.GetDateTime(ls[18], ls[3], out dt)) this.Datetime = dt;

            this.Probe = ls[19];

            try
            {
                this.SamplePanNumberB = null;
                // Same rule as SamplePanNumber: empty text gives null, unparsable text gives 0.
                if ((ls[20] != null) && (ls[20].Length > 0))
                {
                    int val;
                    int.TryParse(ls[20], out val);
                    this.SamplePanNumberB = val;
                }
            }
            catch (Exception)
            {
                this.SamplePanNumberB = null;
            }

            try
            {
                this.SamplePanNumberC = null;
                if ((ls[21] != null) && (ls[21].Length > 0))
                {
                    int val;
                    int.TryParse(ls[21], out val);
                    this.SamplePanNumberC = val;
                }
            }
            catch (Exception)
            {
                this.SamplePanNumberC = null;
            }
        }

        private bool FromTicksString(string s, out DateTime dt)
        {
            dt = default(DateTime);

            long ticks;
            // Any long is accepted and read as UTC ticks; a negative value, or one above
            // DateTime.MaxValue.Ticks, makes the DateTime constructor throw.
            bool isTick = long.TryParse(s, out ticks);
            if (!isTick)
            {
                return isTick;
            }

            dt = new DateTime(ticks, DateTimeKind.Utc);
            return isTick;
        }

        private bool FromDateString(string s, string culture, out DateTime dt)
        {
            CultureInfo cultureInfo =
                (string.IsNullOrEmpty(culture))
                    ? Thread.CurrentThread.CurrentUICulture ?? Thread.CurrentThread.CurrentCulture
                    : new CultureInfo(culture);

            return DateTime.TryParse(s, cultureInfo, DateTimeStyles.None, out dt);
        }

        private bool FromDateString(string s, out DateTime dt)
        {
            string[] formats = new string[]
            {
                "M/d/yyyy",
                "M/d/yy",
                "MM/dd/yy",
                "MM/dd/yyyy",
                "yy/MM/dd",
                "yyy-MM-dd",
                "dd-MMM-yy",
                "yyyy/MM/dd",
                "dd/MM/yyyy",
                "dd/MM/yy",
                "d/M/yy",
                "d.M.yy",
                "yyyy-MM-dd",
                "dd.MM.yy",
                "dddd, MMMM d, yyyy",
                "MMMM d, yyyy",
                "dddd, d MMMM, yyyy",
                "d MMMM, yyyy",
                "dd MMMM yyyy",
                "d MMMM yyyy",
                "dddd, d MMMM yyyy",
                "dddd, dd MMMM yyyy",
                "dd.MM.yyyy"
            };
            // TryParseExact with an array needs the whole string to fit one pattern under the
            // invariant culture. A day-first string that also fits M/d/yyyy is read month first.
            return DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
        }

        private bool GetDateTime(string ticksString, string dateString, out DateTime dt)
        {
            // Returns as soon as the ticks parse; otherwise dt comes only from the date string.
            bool result = this.FromTicksString(ticksString, out dt);
            if (result) return result;

            result = this.FromDateString(dateString, out dt);
            return result;
        }

        private bool GetDateTime(string dateString, out DateTime dt)
        {
            return this.FromDateString(dateString, out dt);
        }

        public uint WorkId { get; set; }
        public string ItemProtocol { get; set; }
        public string ItemPath { get; set; }
        public string Filename { get; set; }
        public DateTime? Datetime { get; set; }
        public string DatetimeString
        {
            // Null for records whose date failed to parse.
            get { return this.Datetime?.Date.ToString("d"); }
        }
        public string InstrumentType { get; set; }
        public string ProjectName { get; set; }
        public string Comments { get; set; }
        public string Operator { get; set; }
        public string SampleName { get; set; }
        public string ProcedureName { get; set; }
        public string Mode { get; set; }
        public string TestType { get; set; }
        public string PanType { get; set; }
        public int? SamplePanNumber { get; set; }
        public string InstrumentSerial { get; set; }
        public string InstrumentName { get; set; }
        public string Segments { get; set; }
        public string RheologyGeometery { get; set; }
        public string Probe { get; set; }
        public int? SamplePanNumberB { get; set; }
        public int? SamplePanNumberC { get; set; }

        // all patterns must match
        protected bool Match(string[] patterns)
        {
            // Starts at the number of patterns and counts down once for each pattern that hits any
            // field, so an empty array matches every record.
            int matchCount = patterns.Length;

            // for each pattern
            foreach (string pattern in patterns)
            {
                // Patterns are regular expressions rather than plain text, so an invalid one
                // throws ArgumentException here.
                Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);

                // for each property
                string[] properties =
                {
                    this.Filename,
                    this.ProjectName,
                    this.Comments,
                    this.Operator,
                    this.SampleName,
                    this.ProcedureName,
                    this.Mode,
                    this.TestType,
                    this.PanType,
                    this.SamplePanNumber.ToString(),
                    this.InstrumentSerial,
                    this.InstrumentType,
                    this.InstrumentName,
                    this.Segments,
                    this.RheologyGeometery,
                    this.Probe,
                    this.SamplePanNumberB.ToString(),
                    this.SamplePanNumberC.ToString()
                };
                foreach (string property in properties)
                {
                    // Null string fields are skipped, but a null pan number turns into an empty
                    // string through ToString, so a pattern that matches empty text, like ^$, hits
                    // it.
                    if ((property != null) && regex.Matches(property).Count > 0)
                    {
                        --matchCount;
                        break;
                    }
                }
            }

            return (matchCount <= 0);
        }

        public bool Match(
            string[] patterns, bool filterDates, DateTime dateTimeStart, DateTime dateTimeEnd)
        {
            if (filterDates)
            {
                // Bounds are inclusive and compare the full date and time. A null Datetime makes
                // the lifted comparison false, so undated records are dropped whenever date
                // filtering is on.
                if (!(Datetime >= dateTimeStart && Datetime <= dateTimeEnd))
                {
                    return false;
                }
            }

            return Match(patterns);
        }
    }
}
