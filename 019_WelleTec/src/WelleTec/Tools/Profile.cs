/*
 * Times named code sections with a Stopwatch and aggregates the timings by name. A Profile starts
 * active unless created suspended, can be suspended and resumed in nested pairs, and on
 * RecordResult or Dispose stops and hands itself to a ResultsCollection, an EventHandler consumer,
 * or both. ResultsCollection keeps one Result per profile name, holding count, total, minimum and
 * maximum durations. It can merge other collections and render the data as a padded text table, a
 * DataTable or string rows. A static counter tracks open profiles, so each Result remembers the
 * nesting depth at which its name was first recorded.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using System.Data;

namespace WelleTec.Tools
{
    public class Profile : IDisposable
    {
        /// <summary>
        /// Dictionary from profile name to its accumulated Result, built with the default string
        /// comparer, so keys are case-sensitive.
        /// </summary>
        public class ResultsCollection : Dictionary<string, Result>
        {
            static private NameOrderComparer ms_defaultComparer = new NameOrderComparer();
            /// <summary>
            /// Default column set for the table, text and row outputs. Each entry must match a
            /// public property name on Result, because values are read by reflection.
            /// </summary>
            static private string[] ms_astrInterestingProperties = new string[] {
                "Name", "Count", "AverageResult", "MaxResult", "MaxResultStarted",
                "MinResult", "MinResultStarted", "TotalResult" };

            #region Construction

            //Initializes a new, empty instance of the ResultsCollection class.
            public ResultsCollection()
            {
            }

            #endregion

            #region Public properties

            public List<Result> AddOrderCollection
            {
                // Builds a new list on each call, ordered by descending AddOrder, so the most
                // recently added name comes first.
                get { return Sort(new AddOrderComparer()); }
            }

            #endregion
        
            #region Public methods

            public void Add(Profile profile)
            {
                // Only a stopped profile has a final Duration, so an active one is refused.
                if (profile.Status == State.Active)
                    throw new ApplicationException("Profile is active and cannot be used as a result");
                // m_collAlreadyAdded blocks a second Add of the same profile into this collection,
                // for instance a manual Add after Dispose already added it. Adding it to a
                // different collection is still allowed.
                if (profile.m_collAlreadyAdded == this)
                    throw new ApplicationException("Profile added to same collection more than once.  Was the profile added to the collection both automatically and manually?");

                Result result;
                if (!TryGetValue(profile.Name, out result))
                {
                    // A new name gets AddOrder equal to the entry count before insertion (0 for
                    // the first, 1 for the next) and the current nesting depth. When called from
                    // RecordResult the profile's own level is still counted, so a top-level
                    // profile gets 1.
                    this[profile.Name] = result = new Result(profile.Name, this.Count, Profile.ms_iNestingLevel);
                }
                result.AddProfile(profile);
                
                profile.m_collAlreadyAdded = this;
            }

            public void Add(ResultsCollection results)
            {
                // Merges by name. A matching entry absorbs the other's totals, while a new name
                // gets a copy that keeps its source AddOrder and nesting level, so entries copied
                // from different collections can share AddOrder values.
                foreach (Result result in results.Values)
                {
                    Result myResult;
                    if (TryGetValue(result.Name, out myResult))
                    {
                        myResult.AddResult(result);
                    }
                    else
                    {
                        this[result.Name] = new Result(result);
                    }
                }
            }

            public List<Result> Sort(IComparer<Result> comparer)
            {
                // Sorts a copy and leaves the dictionary untouched.
                List<Result> rgResults = new List<Result>(this.Values);
                rgResults.Sort(comparer);
                return rgResults;
            }

            public DataTable ToDataTable()
            {
                return ToDataTable(null, true);
            }

            public DataTable ToDataTable(string[] astrColumns, bool bSortByName)
            {
                ICollection<Result> values;
                // True takes the dictionary's own enumeration order of Values; false takes
                // AddOrderCollection.
                if (bSortByName)
                {
                    values = this.Values;
                }
                else
                {
                    values = this.AddOrderCollection;
                }
                if (astrColumns == null)
                    astrColumns = ms_astrInterestingProperties;

                DataTable dt = new DataTable("ProfileResults");
                foreach (string strProperty in astrColumns)
                {
                    // Column types come from Result's property types, so a name that is not a
                    // Result property fails here.
                    dt.Columns.Add(new DataColumn(strProperty, typeof(Result).GetProperty(strProperty).PropertyType));
                }

                foreach (Result result in values)
                {
                    DataRow row = dt.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        // Cells hold the raw values, unlike the text output, which formats them.
                        row[column] = Reflections.GetPropertyValue(column.ColumnName, result);
                    }
                    dt.Rows.Add(row);
                }

                return dt;
            }

            public ICollection<string> GetDataHeaders()
            {
                return ms_astrInterestingProperties;
            }

            /// <summary>
            /// Rows follow the dictionary's enumeration order and always use the default columns,
            /// with no elapsed or date formatting and no nesting indent.
            /// </summary>
            public ICollection<ICollection<string>> GetDataRows()
            {
                ICollection<string> headers = GetDataHeaders();
                List<ICollection<string>> rows = new List<ICollection<string>>();

                foreach (Result result in Values)
                {
                    List<string> row = new List<string>();

                    foreach (string strHeader in headers)
                    {
                        row.Add(GetPropertyValue(strHeader, result, null, null, false));
                    }

                    rows.Add(row);
                }

                return rows;
            }

            public override string ToString()
            {
                return ToString(" ");
            }

            public string ToString(string strDelimiter)
            {
                return ToString(strDelimiter, null, null, null, true, false);
            }

            public string ToString(string strDelimiter, string strElapsedFormat, string strDateTimeFormat, string[] astrColumns, bool bSortByName, bool bShowNesting)
            {
                ICollection<Result> values;
                if (bSortByName)
                {
                    values = this.Values;
                }
                else
                {
                    values = this.AddOrderCollection;
                }
                if (astrColumns == null)
                    astrColumns = ms_astrInterestingProperties;

                // Each width starts at its header length and grows to the longest formatted value.
                // For example, header Count (5) with values 3 and 12 stays 5, so 3 is padded with
                // four spaces before the delimiter.
                int[] aiWidths = new int[astrColumns.Length];

                int index = 0;
                foreach (string strProperty in astrColumns)
                {
                    if (aiWidths[index] < strProperty.Length)
                        aiWidths[index] = strProperty.Length;
                    index++;
                }

                foreach (Result result in values)
                {
                    for (int i = 0; i < astrColumns.Length; i++)
                    {
                        // Values are formatted here for measuring and again below for output, with
                        // the same arguments, so the widths match.
                        string strValue = GetPropertyValue(astrColumns[i], result, strElapsedFormat, strDateTimeFormat, bShowNesting);
                        if (aiWidths[i] < strValue.Length)
                            aiWidths[i] = strValue.Length;
                    }
                }

                string str = "";
                for (int i = 0; i < astrColumns.Length; i++)
                {
                    string strColumn = astrColumns[i];
                    str += strColumn;

                    // The delimiter follows every column, including the last.
                    str += new string(' ', aiWidths[i] - strColumn.Length) + strDelimiter;
                }
                str += '\n';

                foreach (Result result in values)
                {
                    string strRow = "";
                    for (int i = 0; i < astrColumns.Length; i++)
                    {
                        string strValue = GetPropertyValue(astrColumns[i], result, strElapsedFormat, strDateTimeFormat, bShowNesting);
                        strRow += strValue;
                        strRow += new string(' ', aiWidths[i] - strValue.Length) + strDelimiter;
                    }
                    str += strRow + '\n';
                }

                return str;
            }

            public void ToTrace()
            {
                // Writes the default text table, with " | " between columns, to the
                // System.Diagnostics.Trace listeners.
                Trace.WriteLine(ToString(" | "));
            }

            #endregion
        
            #region Private methods

            private string GetPropertyValue(string strPropertyName, Result res, string strElapsedFormat, string strDateTimeFormat, bool bShowNesting)
            {
                object value = Reflections.GetPropertyValue(strPropertyName, res);
                string strValue = string.Empty;
                if ((value is TimeSpan) && (strElapsedFormat != null) && (strElapsedFormat != string.Empty))
                    strValue = new DateTime((long)(((TimeSpan)value).TotalMilliseconds * 1e4)).ToString(strElapsedFormat);
                else if ((value is DateTime) && (strDateTimeFormat != null) && (strDateTimeFormat != string.Empty))
                    strValue = ((DateTime)value).ToString(strDateTimeFormat);
                else if ((strPropertyName.CompareTo("Name") == 0) && (bShowNesting != false))
                    strValue = new string(' ', (res.NestingLevel * 2) - 1) + "-" + value.ToString();
                else
                    strValue = value.ToString();
                return strValue;
            }

            #endregion

            #region Private comparer classes

            /// <summary>
            /// Comparer that sorts results alphabetically by profile name.
            /// </summary>
            class NameOrderComparer : IComparer<Result>
            {
                public int Compare(Result x, Result y)
                {
                    return string.Compare(x.Name, y.Name, true);
                }
            }

            /// <summary>
            /// Comparer that sorts results by descending add order.
            /// </summary>
            class AddOrderComparer : IComparer<Result>
            {
                public int Compare(Result x, Result y)
                {
                    // Arguments are swapped, so a larger AddOrder sorts first.
                    return y.AddOrder.CompareTo(x.AddOrder);
                }
            }

            #endregion
        }

        public class Result
        {
            #region Members

            string m_strName;
            /// <summary>
            /// Starting at the opposite extremes makes the first AddProfile replace both maximum
            /// and minimum; the started times stay DateTime.MinValue until then.
            /// </summary>
            TimeSpan m_tsMaxResult = TimeSpan.MinValue;
            DateTime m_dtMaxResultStarted = DateTime.MinValue;
            TimeSpan m_tsMinResult = TimeSpan.MaxValue;
            DateTime m_dtMinResultStarted = DateTime.MinValue;
            TimeSpan m_tsTotalResult = TimeSpan.Zero;
            long m_lResultsCount;
            int m_iAddOrder;
            int m_iNestingLevel;

            #endregion

            #region Private construction

            /// <summary>
            /// By specifying private construction (or no constructor at all) tells the compiler that the
            /// class can only be created from within itself.  This is important to promote proper API use.
            /// </summary>
            private Result()
            {
            }

            //Copy constructor
            internal Result(Result result)
            {
                // Copies every field, including AddOrder and NestingLevel from the source
                // collection.
                m_dtMaxResultStarted = result.m_dtMaxResultStarted;
                m_dtMinResultStarted = result.m_dtMinResultStarted;
                m_iAddOrder = result.m_iAddOrder;
                m_iNestingLevel = result.m_iNestingLevel;
                m_lResultsCount = result.m_lResultsCount;
                m_strName = result.m_strName;
                m_tsMaxResult = result.m_tsMaxResult;
                m_tsMinResult = result.m_tsMinResult;
                m_tsTotalResult = result.m_tsTotalResult;
            }

            internal Result(string strProfileName, int iAddOrder, int iNestingLevel)
            {
                m_strName = strProfileName;
                m_iAddOrder = iAddOrder;
                m_iNestingLevel = iNestingLevel;
            }

            #endregion

            #region Public properties
            /// <summary>
            /// Gets the name of the result.
            /// </summary>
            public string Name
            {
                get { return m_strName; }
            }
            /// <summary>
            /// Gets the maximum time the profile was active.
            /// </summary>
            public TimeSpan MaxResult
            {
                get { return this.m_tsMaxResult; }
            }
            /// <summary>
            /// Gets the time the active profile with longest duration was started
            /// </summary>
            public DateTime MaxResultStarted
            {
                get { return this.m_dtMaxResultStarted; }
            }
            /// <summary>
            /// Gets the minimum time the profile was active.
            /// </summary>
            public TimeSpan MinResult
            {
                get { return this.m_tsMinResult; }
            }
            /// <summary>
            /// Gets the time the active profile with the shortest duration was started
            /// </summary>
            public DateTime MinResultStarted
            {
                get { return this.m_dtMinResultStarted; }
            }
            /// <summary>
            /// Gets the average time the profile was active.
            /// </summary>
            public TimeSpan AverageResult
            {
                // Total ticks divided by Count using integer division. For example, 2 s and 5 s
                // give 70,000,000 / 2 = 35,000,000 ticks, which is 3.5 s.
                get { return new TimeSpan(this.m_tsTotalResult.Ticks / this.m_lResultsCount); }
            }
            /// <summary>
            /// Gets the total time the profile has been active.
            /// </summary>
            public TimeSpan TotalResult
            {
                get { return this.m_tsTotalResult; }
            }
            /// <summary>
            /// Gets the number of times the profile has been activated and suspended.
            /// </summary>
            public long Count
            {
                get { return this.m_lResultsCount; }
            }
            /// <summary>
            /// Gets or sets the index of the result in the ResultsCollection object to
            /// which it was originally added.
            /// </summary>
            public int AddOrder
            {
                get { return m_iAddOrder; }
                set { m_iAddOrder = value; }
            }
            public int NestingLevel
            {
                get { return m_iNestingLevel; }
                set { m_iNestingLevel = value; }
            }

            #endregion

            #region Public methods

            internal void AddProfile(Profile profile)
            {
                TimeSpan tsDuration = profile.Duration;
                // Strict comparisons keep the earlier start time when a later duration ties the
                // current maximum or minimum. For example, durations 2 s then 5 s give max 5 s,
                // min 2 s, count 2 and total 7 s.
                if (tsDuration.CompareTo(MaxResult) > 0)
                {
                    m_tsMaxResult = tsDuration;
                    m_dtMaxResultStarted = profile.Started;
                }
                if (tsDuration.CompareTo(MinResult) < 0)
                {
                    m_tsMinResult = tsDuration;
                    m_dtMinResultStarted = profile.Started; 
                }

                m_lResultsCount++;
                m_tsTotalResult = this.m_tsTotalResult.Add(tsDuration);
            }

            internal void AddResult(Result result)
            {
                // Only results with exactly the same name may be merged.
                if (result.Name != Name)
                {
                    throw new ArgumentException(string.Format("Result \"{0}\" cannot be added to result \"{1}\".", result.Name, Name), "result");
                }

                // Count and total add up, so AverageResult becomes the mean over both sets. Max
                // and min take the more extreme side together with its start time.
                this.m_tsTotalResult += result.TotalResult;
                this.m_lResultsCount += result.Count;
                if (this.MaxResult < result.MaxResult)
                {
                    m_tsMaxResult = result.MaxResult;
                    m_dtMaxResultStarted = result.MaxResultStarted;
                }
                if (this.MinResult > result.MinResult)
                {
                    m_tsMinResult = result.MinResult;
                    m_dtMinResultStarted = result.MinResultStarted;
                }
            }

            #endregion
        }

        #region Private members

        /// <summary>
        /// Created lazily by GlobalResults. The setter can replace it or reset it to null, after
        /// which the getter creates a fresh empty one.
        /// </summary>
        internal static ResultsCollection ms_resultsGlobal = null;
        /// <summary>
        /// Number of profiles constructed but not yet recorded, shared by all profiles.
        /// Constructors raise it and RecordResult lowers it.
        /// </summary>
        internal static int ms_iNestingLevel = 0;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets a global collection of result information.
        /// </summary>
        static public ResultsCollection GlobalResults
        {
            get
            {
                if (ms_resultsGlobal == null)
                {
                    ms_resultsGlobal = new ResultsCollection();
                }

                return ms_resultsGlobal;
            }
            set
            {
                ms_resultsGlobal = value;
            }
        }

        #endregion
        
        #region Members

        public enum State
        {
            Active = 0,
            Suspended = 1
        }

        private ResultsCollection m_collAutoAdd;
        private ResultsCollection m_collAlreadyAdded;
        private EventHandler resultConsumer;
        private string m_strName;
        private DateTime m_dtStarted = DateTime.MinValue;
        /// <summary>
        /// Suspend counter where 0 means active and anything higher means suspended. It starts at
        /// 1, so a new profile stays suspended until Resume brings it to 0. Each Suspend adds one
        /// and each Resume removes one, so two Suspends need two Resumes before timing continues.
        /// </summary>
        private long m_lSuspends;
        /// <summary>
        /// Accumulates only active time, so Duration excludes suspended intervals.
        /// </summary>
        private Stopwatch timer = new Stopwatch();

        #endregion

        #region Profile construction

        public Profile(string strName)
            : this(strName, State.Active, (ResultsCollection)null)
        {
        }

        public Profile(string strName, ResultsCollection collAutoAdd)
            : this(strName, State.Active, collAutoAdd)
        {
        }

        public Profile(string strName, State stateInitial)
            : this(strName, stateInitial, (ResultsCollection)null)
        {
        }

        public Profile(string strName, State stateInitial, ResultsCollection collAutoAdd)
            : this(strName, stateInitial, collAutoAdd, (EventHandler)null)
        {
        }

        public Profile(string name, EventHandler resultConsumer)
            : this (name, State.Active, null, resultConsumer)
        {
        }

        public Profile(string strName, State stateInitial, ResultsCollection collAutoAdd, EventHandler resultConsumer)
        {
            m_strName = strName;
            m_lSuspends = 1;
            m_collAutoAdd = collAutoAdd;
            this.resultConsumer = resultConsumer;
            switch (stateInitial)
            {
                case Profile.State.Active:
                    // Active construction calls Resume, which starts the timer and records
                    // Started.
                    Resume();
                    break;

                case Profile.State.Suspended:
                    break;
            }
            // The count rises after Resume for every constructed profile, whatever its initial
            // state.
            ms_iNestingLevel++;
        }

        #endregion

        #region Public Profile API

        /// <summary>
        /// Gets the name of the results profile.
        /// </summary>
        public string Name
        {
            get { return m_strName; }
        }
        /// <summary>
        /// Gets a value indicating whether the profile is active or suspended.
        /// </summary>
        public State Status
        {
            // Active only when the counter is exactly 0.
            get { return ((m_lSuspends == 0) ? State.Active : State.Suspended); }
        }

        /// <summary>
        /// Gets when the profile was last started
        /// </summary>
        public DateTime Started
        {
            get { return m_dtStarted; }
        }

        /// <summary>
        /// Gets the amount of time the profile has been active between suspends.
        /// </summary>
        public TimeSpan Duration
        {
            // Elapsed active time so far; if read while the profile is active, it is still
            // growing.
            get { return timer.Elapsed; }
        }

        /// <summary>
        /// Suspends the active profile.
        /// </summary>
        public void Suspend()
        {
            // Stopping only on the active-to-suspended step keeps repeated Suspends from touching
            // an already stopped timer.
            if (Status == State.Active)
            {
                timer.Stop();
            }
            m_lSuspends++;
        }

        /// <summary>
        /// Resumes the profile from suspend state.
        /// </summary>
        public void Resume()
        {
            if (Status == State.Suspended)
            {
                // Timing restarts only when the last outstanding suspend is undone.
                if (--m_lSuspends == 0)
                {
                    // Started keeps the first activation time; later resumes do not move it.
                    if (m_dtStarted == DateTime.MinValue)
                    {
                        m_dtStarted = DateTime.Now;
                    }
                    timer.Start();
                }
            }
            else
            {
                // Resuming an active profile is an error rather than a no-op.
                throw new ApplicationException(string.Format("Profile {0} was resumed when not suspended", Name));
            }
        }

        public void RecordResult()
        {
            // Suspending first stops the timer, so the collection sees a final Duration and
            // accepts the profile as not active.
            Suspend();
            if ((m_collAutoAdd == null) && (resultConsumer == null))
            {
                throw new ApplicationException("Profile used with automatic result consumption but no collection or consumer was specified for automatic add.  This can also happen if multiple Dispose calls are made on the same instance");
            }
            if (m_collAutoAdd != null)
            {
                m_collAutoAdd.Add(this);
                // Clearing the collection makes later calls skip the add. With no consumer either,
                // a second RecordResult or Dispose reaches the exception above.
                m_collAutoAdd = null;
            }
            if (resultConsumer != null)
            {
                // The consumer receives the stopped profile as sender and an empty EventArgs.
                resultConsumer(this, new EventArgs());
            }
            // Decremented after the add, so the Result created above still counts this profile's
            // own level.
            ms_iNestingLevel--;
        }

        #endregion

        #region Overrides methods

        public override string ToString()
        {
            return string.Format ("{0} : {1}", Name, Status.ToString());
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            // Lets a using block time its body: leaving the block suspends the profile and records
            // it.
            RecordResult();
        }

        #endregion
    }
}
