namespace WelleTec.Tools.Performance
{
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Diagnostics;
    using System.Data;
    using WelleTec.Tools.Types;

    /// <summary>
    /// Provides a mechanism to gather performance information about some process.
    /// </summary>
    public class Profile : IDisposable
    {
        #region Members

        #region Static Data

        //
        // The ResultsCollection used for all profile results.
        //
        internal static ResultsCollection ms_resultsGlobal;

        /// <summary>
        /// Tracks the levels of nesting of profiles.  Each new profile bumps this count
        /// and each profile result subtracts from it.
        /// </summary>
        internal static int ms_iNestingLevel;
        #endregion

        /// <summary>
        /// Used to record an automatic add of the profile onto the collection as specified in the constructor.
        /// This value is set back to null as soon as the result is added.
        /// </summary>
        private ResultsCollection m_collAutoAdd;

        /// <summary>
        /// Used to determine if a profile has already been added to a particular ResultsCollection.
        /// </summary>
        private ResultsCollection m_collAlreadyAdded;

        /// <summary>
        /// Allows the profile to be recorded via some external record keeping store
        /// </summary>
        private EventHandler resultConsumer;

        /// <summary>
        /// The name of this profile.  Should be unique for each profile.
        /// </summary>
        private string m_strName;
        /// <summary>
        /// The time at which the profile was started.  If suspended this is just a counter
        /// </summary>
        private DateTime m_dtStarted = DateTime.MinValue;
        /// <summary>
        /// The number of suspend requests.  When 0 the profile is active.
        /// </summary>
        private long m_lSuspends;

        /// <summary>
        /// The amount of time this profile has been alive
        /// </summary>
        private Stopwatch timer = new Stopwatch();

        #endregion

        /// <summary>
        /// The results that are automatically created by all new Profiles unless otherwise sepecified.
        /// Use this by simply assigning a profile result collection, i.e.
        /// 
        ///     Profile.GlobalResults = yourResultsCollection;
        /// </summary>
        public static Profile.ResultsCollection GlobalResults
        {
            get
            {
                // Created on first read, so callers always get a collection. Assigning null makes
                // the next read create a fresh, empty one.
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


        #region Constructors
        /// <summary>
        /// Create a new profile with the given name.  Profiles are created
        /// in an "Active" state.
        /// </summary>
        /// <param name="strName">
        /// The name to be assigned to this profile.  
        /// </param>
        public Profile(string strName) : this (strName, State.Active, null)
        {
        }

        /// <summary>
        /// Create a new profile with the given name and the given result consumer.  
        /// Profiles are created in an "Active" state.
        /// </summary>
        /// <param name="strName">
        /// The name to be assigned to this profile.  
        /// </param>
        /// <param name="collAutoAdd">
        /// The ProfileResultsCollection to automatically add the profile information to
        /// when the profile is disposed.
        /// </param>
        public Profile(string strName, ResultsCollection collAutoAdd) : this(strName, State.Active, collAutoAdd)
        {
        }

        /// <summary>
        /// Create a new profile with the given name in the give state.  
        /// </summary>
        /// <param name="strName">
        /// The name to be assigned to this profile.  
        /// </param>
        /// <param name="stateInitial">
        /// The state in which to create the profile.
        /// State.Active should be used for primary results collection,
        /// State.Suspended should be used for cumulative profiles.
        /// </param>
        public Profile(string strName, State stateInitial) : this (strName, stateInitial, null)
        {
        }

        /// <summary>
        /// Create a new profile with the given name in the give state.  
        /// </summary>
        /// <param name="strName">
        /// The name to be assigned to this profile.  
        /// </param>
        /// <param name="stateInitial">
        /// The state in which to create the profile.
        /// State.Active should be used for primary results collection,
        /// State.Suspended should be used for cumulative profiles.
        /// </param>
        /// <param name="collAutoAdd">
        /// The ProfileResultsCollection to automatically add the profile information to
        /// when the profile is disposed.
        /// </param>
        public Profile(string strName, State stateInitial, ResultsCollection collAutoAdd) 
            : this (strName, stateInitial, collAutoAdd, null)
        {
        }

        /// <summary>
        /// Create a new profile with the given name in the given state.
        /// </summary>
        /// <param name="name">
        /// The name to be assigned to this profile.
        /// </param>
        /// <param name="resultConsumer">
        /// An event handler that receives a notification when the profile is disposed.  The sender 
        /// is the EventArg that can be casted to this profile
        /// </param>
        public Profile(string name, EventHandler resultConsumer) : this(name, State.Active, null, resultConsumer)
        {
        }

        /// <summary>
        /// Create a new profile with the given name in the give state.  
        /// </summary>
        /// <param name="strName">
        /// The name to be assigned to this profile.  
        /// </param>
        /// <param name="stateInitial">
        /// The state in which to create the profile.
        /// State.Active should be used for primary results collection,
        /// State.Suspended should be used for cumulative profiles.
        /// </param>
        /// <param name="collAutoAdd">
        /// The ProfileResultsCollection to automatically add the profile information to
        /// when the profile is disposed.
        /// </param>
        /// <param name="resultConsumer">
        /// Allows the profile to be recorded via some custom means.
        /// </param>
        public Profile(string strName, State stateInitial, 
                        ResultsCollection collAutoAdd, EventHandler resultConsumer)
        {
            m_strName = strName;

            // The constructors take our Status to Active from Suspended.
            // That is done by subracting one.  (The other one is not used
            // so we cleverly can use it now.)
            //
            m_lSuspends = 1;
            // When this is null and no consumer is given, Dispose throws. Such profiles must be
            // added to a collection by hand with ResultsCollection.Add.
            m_collAutoAdd = collAutoAdd;
            this.resultConsumer = resultConsumer;

            // Next get the profiler going
            switch(stateInitial)
            {
                case State.Active:
                    // Active profiles require an extra Resume
                    Resume();
                    break;
                // A suspended profile keeps one outstanding suspend, so neither the timer nor
                // Started moves until the caller's first Resume. Pairs of Resume and Suspend
                // around each piece of work sum the pieces into one Duration.
                case State.Suspended:
                    break;
            }

            // Keep track of how deep in the nesting of profilers we are
            ms_iNestingLevel++;
        }

        #endregion
        #region Accessors

        /// <summary>
        /// The name assigned to this profile
        /// </summary>
        public string Name
        {
            get
            {
                return m_strName;
            }
        }

        /// <summary>
        /// Indicates if this profile is currently active.
        /// </summary>
        public State Status
        {
            get
            {
                // Any positive count means suspended. Suspend and Resume calls must pair up: two
                // Suspends on an active profile need two Resumes before it is active again.
                if (m_lSuspends == 0)
                {
                    return State.Active;
                }
                else
                {
                    return State.Suspended;
                }
            }
        }

        /// <summary>
        /// Indicates when this profile was started
        /// </summary>
        public DateTime Started
        {
            get
            {
                // Set on the first transition to active only, and later resumes do not move it. It
                // stays DateTime.MinValue if the profile is never resumed.
                return m_dtStarted;
            }
        }

        /// <summary>
        /// Indicates how long the profile has lasted so far
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                // This is the sum of all active intervals, not the wall time since Started. Active
                // 2 s, suspended 5 s, then active 1 s gives 3 s.
                return timer.Elapsed;
            }
        }
        #endregion

        /// <summary>
        /// Suspends the profile
        /// </summary>
        public void Suspend()
        {
            // The timer stops only on the change from active to suspended. Further calls just
            // deepen the count.
            if (Status == State.Active)
            {
                timer.Stop();
            }
            m_lSuspends++;
        }

        /// <summary>
        /// Resumes a suspended profile
        /// </summary>
        public void Resume()
        {
            // Throws rather than letting the count go negative, since a count of zero is the only
            // active state.
            if (Status == State.Suspended)
            {
                // We know it is suspended meaning that the count of suspends is greater than zero.
                // Therefore we just decrement and if it is zero then set the date finally.
                m_lSuspends--;
                if (Status == State.Active)
                {
                    // Records the first activation only, so a cumulative profile reports when its
                    // first interval began.
                    if (m_dtStarted == DateTime.MinValue)
                    {
                        m_dtStarted = DateTime.Now;
                    }
                    timer.Start();
                }
            }
            else
            {
                throw new ApplicationException(string.Format("Profile {0} was resumed when not suspended", Name));
            }
        }

        /// <summary>
        /// The Suspend leaves the profile suspended, which ResultsCollection.Add requires, and
        /// stops the timer so Duration is final. A second call throws when only a collection was
        /// given, because the collection is cleared after the first add. When a consumer was given,
        /// the consumer is notified again.
        /// </summary>
        public void RecordResult()
        {
            // Ensure we are suspended
            Suspend();

            // Consume our results
            if (m_collAutoAdd == null && resultConsumer == null)
            {
                throw new ApplicationException("Profile used with automatic result consumption but no collection or consumer was specified for automatic add.  This can also happen if multiple Dispose calls are made on the same instance");
            }

            if (m_collAutoAdd != null)
            {
                m_collAutoAdd.Add(this);
                // Cleared so a second Dispose cannot add the same duration twice. With no consumer
                // set, that second call throws above instead.
                m_collAutoAdd = null;
            }


            if (resultConsumer != null)
            {
                // The sender is this profile, and the EventArgs carries nothing.
                resultConsumer(this, new EventArgs());
            }
            
            // Pairs with the increment in the constructor. It runs after the add, so a result
            // created during the add records a level that includes this profile. An outermost
            // profile gets level 1, and one opened inside it gets 2.
            ms_iNestingLevel--;
        }


        /// <summary>
        /// Provides a string representation of the data in this profile
        /// </summary>
        /// <returns>
        /// "Name : State"
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0} : {1}", Name, Status);
        }



        #region IDisposable Members

        /// <summary>
        /// Lets a using block time its body. The profile must have been given a collection or a
        /// consumer.
        /// </summary>
        public void Dispose()
        {
            RecordResult();
        }

        #endregion

        #region Interesting Nested Classes

        /// <summary>
        /// The types of profiles
        /// </summary>
        public enum State
        {
#pragma warning disable 1591
            Active, Suspended
#pragma warning restore 1591
        }


        /// <summary>
        /// A group of ProfileResults organized by the name of the profile.  The results
        /// may be serialized to a string using the mechanisms of the Result object
        /// </summary>
        public class ResultsCollection : Dictionary<string, Result>
        {
            /// <summary>
            /// Simple constructor
            /// </summary>
            public ResultsCollection()
            {
            }

            /// <summary>
            /// In AddOrder
            /// </summary>
            public List<Profile.Result> AddOrderCollection
            {
                get
                {
                    // Newest first, because AddOrderComparer sorts AddOrder in descending order.
                    // The list is built fresh on each read.
                    return Sort( new AddOrderComparer() );
                }
            }

            #region Query/Adding Routines
            /// <summary>
            /// Adds the given profile to the results of this collection using the profile's name
            /// as the key.  Profile must be suspended.
            /// </summary>
            /// <param name="profile">
            /// Profile information to add
            /// </param>
            public void Add(Profile profile)
            {
                // Accepts only suspended profiles, so the Duration read below is no longer
                // growing. RecordResult guarantees this state.
                if (profile.Status == State.Active)
                {
                    throw new ApplicationException("Profile is active and cannot be used as a result");
                }

                // Another little check to avoid mistakes that will cause the profile time to be added twice
                if (profile.m_collAlreadyAdded == this)
                {
                    throw new ApplicationException("Profile added to same collection more than once.  Was the profile added to the collection both automatically and manually?");
                }

                Result res;
                if (!TryGetValue(profile.Name, out res))
                {
                    // The first profile with a name fixes the result's AddOrder and its nesting
                    // level. AddOrder is the count before insertion, so results get 0, 1, 2 and so
                    // on. Later profiles with the same name only add to the totals.
                    this[profile.Name] = res = new Result(profile.Name, Count, Profile.ms_iNestingLevel);
                }

                res.AddProfile(profile);

                // Only the last collection is remembered, so adding to A, then B, then A again is
                // not caught.
                profile.m_collAlreadyAdded = this;
            }


            /// <summary>
            /// Adds the given result collection to this results collection using the
            /// names as the key
            /// </summary>
            /// <param name="results">
            /// The results collection to merge
            /// </param>
            /// 
            public void Add(ResultsCollection results)
            {
                // For each of the results in the given collection, copy it 
                // to this collection.
                //
                foreach (Result res in results.Values)
                {
                    Result resOurs;
                    // A matching name is merged into our result. Other names are copied, so later
                    // adds here do not alter the source collection's results. Copies keep the
                    // source's AddOrder and nesting level, so AddOrder values can repeat after a
                    // merge.
                    if (TryGetValue(res.Name, out resOurs))
                    {
                        resOurs.AddResult(res);
                    }
                    else
                    {
                        this[res.Name] = new Result(res);
                    }
                }
            }
            #endregion

            #region Access Routines


            /// <summary>
            /// Gets a sorted collection for this profileresultscollection.
            /// Sorting is done based on the comparison operator.
            /// </summary>
            /// <param name="comparer">
            /// The comparison operator to use.
            /// </param>
            /// <returns>
            /// A sorted collection of this collection.
            /// </returns>
            public List<Result> Sort(IComparer<Result> comparer)
            {
                // Sorts a snapshot and leaves the dictionary itself unchanged.
                List<Result> collReturn = new List<Result>(Values);
                collReturn.Sort(comparer);
                return collReturn;
            }

            #endregion

            #region Conversion Routines

            /// <summary>
            /// Returns a reference to a Datatable for display.  
            /// Sorts by name.
            /// </summary>
            /// <returns>
            /// A datatable created from the profile collection
            /// </returns>
            public System.Data.DataTable ToDataTable()
            {
                return ToDataTable(null, true);
            }

            /// <summary>
            /// Returns a reference to a datatable for display.
            /// </summary>
            /// <param name="astrColumns">
            /// The columns to use and include.
            /// </param>
            /// <param name="bSortByName">
            /// True if results are to be sorted by name.
            /// </param>
            /// <returns>
            /// A new data table
            /// </returns>
            public System.Data.DataTable ToDataTable(string[] astrColumns, bool bSortByName)
            {
                ICollection<Profile.Result> resCollection;
                if (bSortByName)
                {
                    resCollection = Values;
                }
                else
                {
                    resCollection = AddOrderCollection;
                }

                // Null means the default column set in ms_astrInterestingProperties.
                if (astrColumns == null)
                {
                    astrColumns = ms_astrInterestingProperties;
                }

                // Create are table first
                System.Data.DataTable dt = new DataTable("ProfileResults");
                foreach (string str in astrColumns)
                {
                    // Each column name must match a public property of Result exactly, because
                    // GetProperty is case-sensitive. Otherwise PropertyType is read from null and
                    // throws. The column type follows the property, e.g. TimeSpan for
                    // AverageResult.
                    dt.Columns.Add(new DataColumn(str, typeof(Profile.Result).GetProperty(str).PropertyType));
                }


                // Add the columns we need
                foreach (Profile.Result res in resCollection)
                {
                    DataRow dr = dt.NewRow();
                    foreach (DataColumn col in dt.Columns)
                    {
                        dr[col] = Reflections.GetPropertyValue(col.ColumnName, res);
                    }

                    dt.Rows.Add(dr);
                }

                return dt;
            }

            public ICollection<string> GetDataHeaders()
            {
                return ms_astrInterestingProperties;
            }

            public ICollection<ICollection<string>> GetDataRows()
            {
                // Rows follow dictionary enumeration order. Each cell uses the value's own string
                // form, with no formatting and no nesting indent.
                ICollection<string> cols = GetDataHeaders();
                List<ICollection<string>> rows = new List<ICollection<string>>();
                
                foreach (Result res in Values)
                {
                    List<string> row = new List<string>();
                    foreach (string col in cols)
                    {
                        row.Add(GetPropertyValue(col, res, null, null, false));
                    }

                    rows.Add(row);
                }
                return rows;
            }

            /// <summary>
            /// Converts the collection to a string.  The results are 
            /// sorted by name.
            /// </summary>
            /// <returns>
            /// A string
            /// </returns>
            public override string ToString()
            {
                return ToString(" ");
            }

            /// <summary>
            /// Converts the collection to a string using the given delimiter.
            /// </summary>
            /// <param name="strDelimiter">
            /// The string to delimit each field in the string.  The resulting string
            /// will have cols delimited by the strDelimiter and each row delimited by
            /// a line feed.
            /// </param>
            /// <returns>
            /// A string suitable for tracing.
            /// </returns>
            public string ToString(string strDelimiter)
            {
                return ToString(strDelimiter, null, null, null, true, false);
            }

            /// <summary>
            /// Converts the collection to a string for display with rich information
            /// </summary>
            /// <param name="strDelimiter">
            /// The column delimiter to insert between each column value
            /// </param>
            /// <param name="strElapsedFormat">
            /// The DateTime format used to display elapsed timespans.  If this argument is
            /// null or empty the timespan's own string form is used.
            /// </param>
            /// <param name="strDateTimeFormat">
            /// The DateTime format to display all time values.  If this argument is 
            /// null or empty the value's own string form is used.
            /// </param>
            /// <param name="astrColumns">
            /// The columns to include in the string.  The columns are given in the order that
            /// they should appear in the string and have the name labels at the top.
            /// </param>
            /// <param name="bSortByName">
            /// If true then results are sorted by name otherwise they are sorted in add order.
            /// </param>
            /// <param name="bShowNesting">
            /// If true then profiles are nested by the names.
            /// </param>
            /// <returns>
            /// A string suitable for displaying the profile info
            /// in human readable form
            /// </returns>
            public string ToString(string strDelimiter, string strElapsedFormat,
                                   string strDateTimeFormat, string[] astrColumns,
                                   bool bSortByName, bool bShowNesting)
            {
                ICollection<Profile.Result> resCollection;
                if (bSortByName)
                {
                    resCollection = Values;
                }
                else
                {
                    resCollection = AddOrderCollection;
                }

                // Find the longest name and set i thte space alloted to anything
                // greater than or equal
                //
                if (astrColumns == null)
                {
                    astrColumns = ms_astrInterestingProperties;
                }
                // First pass: each column is as wide as its widest cell, header included. With
                // header "Count" and values "3" and "12", the width is 5.
                int[] aiSpaces = new int[astrColumns.Length];
                for (int i = 0; i < astrColumns.Length; i ++)
                {
                    string strHeaderName = astrColumns[i];
                    if (aiSpaces[i] < strHeaderName.Length)
                    {
                        aiSpaces[i] = strHeaderName.Length;
                    }
                }

                foreach (Profile.Result res in resCollection)
                {
                    for(int i = 0; i < astrColumns.Length; i++)
                    {
                        // Look up the column and convert it to a string if needed
                        string strVal = GetPropertyValue(astrColumns[i], res, strElapsedFormat, strDateTimeFormat, bShowNesting);

                        if (aiSpaces[i] < strVal.Length)
                        {
                            aiSpaces[i] = strVal.Length;
                        }
                    }
                }

                // Second pass: every cell is padded to its column width and followed by the
                // delimiter, the last column included. Each line then ends with "\n".
                string strReturn = string.Empty;
                // Add the headers
                for (int i = 0; i < astrColumns.Length; i ++)
                {
                    string strColumn = astrColumns[i];
                    strReturn += strColumn;
                    // Width minus length is never negative, because the first pass took the
                    // maximum over the header and all values.
                    strReturn += new string(' ', aiSpaces[i] - strColumn.Length) + strDelimiter;
                }
                strReturn += "\n";


                // After we have the table size, go through each row and add it
                //
                foreach (Profile.Result res in resCollection)
                {
                    string strRow = "";

                    for (int i = 0; i < astrColumns.Length; i ++)
                    {
                        // Look up the column and convert it to a string if needed
                        string strVal = GetPropertyValue(astrColumns[i], res, strElapsedFormat, strDateTimeFormat, bShowNesting);

                        strRow += strVal;
                        strRow += new string(' ', aiSpaces[i] - strVal.Length) + strDelimiter;
                    }

                    strReturn += strRow + "\n";
                }

                return strReturn;
            }

            public void ToTrace()
            {
                Trace.WriteLine(ToString(" | "));
            }
            #endregion

            /// <summary>
            /// Gets the property value from the result and converts it to a string using the format
            /// if it is a datetime or timespan
            /// </summary>
            /// <param name="strPropertyName"></param>
            /// <param name="res"></param>
            /// <param name="strElapsedFormat"></param>
            /// <param name="strDateTimeFormat"></param>
            /// <param name="bShowNesting"></param>
            /// <returns></returns>
            #region private and internal methods
            private string GetPropertyValue(string strPropertyName, Profile.Result res,
                                            string strElapsedFormat, string strDateTimeFormat,
                                            bool bShowNesting)
            {
                // Look up the column and convert it to a string if needed
                object objVal = Reflections.GetPropertyValue(strPropertyName, res);
                string strVal = string.Empty;

                if (objVal is TimeSpan && strElapsedFormat != null && strElapsedFormat != string.Empty)
                {
                    // Converts the span to ticks (1 ms is 10,000 ticks) and formats it as a time
                    // of day on the first day of year 1. For 1.5 s this gives 1,500 ms, then
                    // 15,000,000 ticks, and "HH:mm:ss.fff" shows "00:00:01.500". A span of a day
                    // or more carries into the day part, so time-only formats drop whole days. A
                    // negative span throws.
                    strVal = new DateTime((long)(((TimeSpan)objVal).TotalMilliseconds * 10000)).ToString(strElapsedFormat);
                }
                else if (objVal is DateTime && strDateTimeFormat != null && strDateTimeFormat != string.Empty)
                {
                    strVal = ((DateTime)objVal).ToString(strDateTimeFormat);
                }
                else if (strPropertyName.CompareTo("Name") == 0 && bShowNesting)
                {
                    // Indents a name by two spaces per level, less one, before a dash. Level 1
                    // gives " -Name" and level 3 gives "     -Name". The level must be at least 1,
                    // otherwise the space count is negative and the string constructor throws.
                    strVal = new string(' ', (res.NestingLevel * 2) - 1) + "-" + objVal.ToString();
                }
                else
                {
                    strVal = objVal.ToString();
                }

                return strVal;
            }

            #endregion // private and internal methods

            #region private and internal members
            private static NameOrderComparer ms_defaultComparer = new NameOrderComparer();
            /// <summary>
            /// Default columns, in display order. Each must name a public property of Result.
            /// </summary>
            private static string[] ms_astrInterestingProperties =
                new string[] { "Name", "Count", "AverageResult", "MaxResult", "MaxResultStarted",
                               "MinResult", "MinResultStarted", "TotalResult" };
            #endregion

            #region Nested Comparers
            /// <summary>
            /// Compares the names in an ascending order.
            /// </summary>
            private class NameOrderComparer : System.Collections.Generic.IComparer<Profile.Result>
            {
                #region IComparer Members

                public int Compare(Profile.Result x, Profile.Result y)
                {
                    // Case-insensitive, so "Load" and "load" sort together even though they are
                    // separate dictionary keys.
                    return string.Compare(x.Name, y.Name, true);
                }

                #endregion
            }

            /// <summary>
            /// Compares the add order in decending.
            /// </summary>
            private class AddOrderComparer : System.Collections.Generic.IComparer<Profile.Result>
            {
                #region IComparer Members

                public int Compare(Profile.Result x, Profile.Result y)
                {
                    // Arguments are swapped to sort in descending order, so the result added later
                    // comes first.
                    return y.AddOrder.CompareTo(x.AddOrder);
                }

                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Describes the results of one or more profiles for a given
        /// profile name.  Since a profile may be added to multiple 
        /// Result objects it can represent an arbitrary name in a
        /// given context, i.e. in the global consumer or child.
        /// </summary>
        public class Result
        {
            /// <summary>
            /// Private default constructor
            /// </summary>
            private Result()
            {
            }

            /// <summary>
            /// Copies every field, so the new result accumulates independently of the one it was
            /// made from.
            /// </summary>
            internal Result(Result result)
            {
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
            /// <summary>
            /// Sets the name of the profile for this profile result.
            /// </summary>
            /// <param name="strProfileName">
            /// The name of the profile.
            /// </param>
            /// <param name="iAddOrder">
            /// The ordinal index in which this result was added to its results collection.
            /// </param>
            /// <param name="iNestingLevel">
            /// The depth level within the profiles.
            /// </param>
            internal Result(string strProfileName, int iAddOrder, int iNestingLevel)
            {
                m_strName = strProfileName;
                m_iAddOrder = iAddOrder;
                m_iNestingLevel = iNestingLevel;
            }

            /// <summary>
            /// The name given to the profile
            /// </summary>
            public string Name
            {
                get
                {
                    return m_strName;
                }
            }

            /// <summary>
            /// The maximum profile length recorded with this name
            /// </summary>
            public TimeSpan MaxResult
            {
                get
                {
                    return m_tsMaxResult;
                }
            }

            /// <summary>
            /// The profile that generated the MaxResult
            /// </summary>
            public DateTime MaxResultStarted
            {
                get
                {
                    return m_dtMaxResultStarted;
                }
            }

            /// <summary>
            /// The minimum profile length recorded with this name
            /// </summary>
            public TimeSpan MinResult
            {
                get
                {
                    return m_tsMinResult;
                }
            }

            /// <summary>
            /// The profile that generated the MinResult
            /// </summary>
            public DateTime MinResultStarted
            {
                get
                {
                    return m_dtMinResultStarted;
                }
            }

            /// <summary>
            /// The average profile length of each profile with this name
            /// </summary>
            public TimeSpan AverageResult
            {
                get
                {
                    // Integer tick division truncates the mean: 10 ticks over 3 results gives 3
                    // ticks. Results created by ResultsCollection.Add always hold at least one
                    // profile, so the count is not zero for them.
                    return new TimeSpan(m_tsTotalResult.Ticks / m_lResultsCount);
                }
            }

            /// <summary>
            /// The total time of all of the profiles with this name.  
            /// </summary>
            /// <remarks>
            /// May lead to an overflow if either there are many results
            /// or the results are large.
            /// </remarks>
            public TimeSpan TotalResult
            {
                get
                {
                    return m_tsTotalResult;
                }
            }

            /// <summary>
            /// The number of results tabulated.
            /// </summary>
            public long Count
            {
                get
                {
                    return m_lResultsCount;
                }
            }

            /// <summary>
            /// Sets or gets the order in which this result was added to a collection.
            /// </summary>
            public int AddOrder
            {
                set
                {
                    m_iAddOrder = value;
                }
                get
                {
                    return m_iAddOrder;
                }
            }

            /// <summary>
            /// The nesting level of this profile
            /// </summary>
            public int NestingLevel
            {
                set
                {
                    m_iNestingLevel = value;
                }
                get
                {
                    return m_iNestingLevel;
                }
            }

            #region Operations
            internal void AddProfile(Profile profile)
            {
                    TimeSpan ts = profile.Duration;
                // Strict comparisons keep the first-added profile on ties. The starting values
                // MinValue and MaxValue make the first profile set both extremes.
                if (ts.CompareTo(MaxResult) > 0)
                {
                    m_tsMaxResult = ts;
                    m_dtMaxResultStarted = profile.Started;
                }

                if (ts.CompareTo(MinResult) < 0)
                {
                    m_tsMinResult = ts;
                    m_dtMinResultStarted = profile.Started;
                }

                m_lResultsCount++;
                // TimeSpan addition throws OverflowException if the total passes
                // TimeSpan.MaxValue.
                m_tsTotalResult += ts;
            }

            internal void AddResult(Result result)
            {
                // Only results with the same name may merge. The comparison is ordinal and
                // case-sensitive.
                if (result.Name != Name)
                {
                    throw new ArgumentException(string.Format("Result \"{0}\" cannot be added to result \"{1}\".", result.Name, Name), "result");
                }

                m_tsTotalResult += result.TotalResult;
                m_lResultsCount += result.Count;

                // Start times travel with the extreme they belong to, so MaxResultStarted and
                // MinResultStarted always describe MaxResult and MinResult.
                if (MaxResult < result.MaxResult)
                {
                    m_tsMaxResult = result.MaxResult;
                    m_dtMaxResultStarted = result.MaxResultStarted;
                }
                if (MinResult > result.MinResult)
                {
                    m_tsMinResult = result.MinResult;
                    m_dtMinResultStarted = result.MinResultStarted;
                }
            }
            #endregion
            #region Private Members
            private string    m_strName;
            /// <summary>
            /// Sentinel values chosen so that any real duration replaces them. Until a profile is
            /// added, MaxResult reports TimeSpan.MinValue and MinResult reports TimeSpan.MaxValue.
            /// </summary>
            private TimeSpan  m_tsMaxResult = TimeSpan.MinValue;
            private DateTime  m_dtMaxResultStarted = DateTime.MinValue;
            private TimeSpan  m_tsMinResult = TimeSpan.MaxValue;
            private DateTime  m_dtMinResultStarted = DateTime.MinValue;
            private TimeSpan  m_tsTotalResult = TimeSpan.Zero;
            private long      m_lResultsCount;
            private int       m_iAddOrder;
            private int       m_iNestingLevel;
            #endregion
        }
        #endregion
    }
}
