/*
 * Keeps one ProfileResult per profile name, merges timing samples into it as profilers finish, and
 * renders the set as sorted lists, a DataTable, string rows or a padded text table. A
 * ReaderWriterLockSlim guards the dictionary's keys and entries. Report methods work on
 * CreateSnapshot copies, which hold the same ProfileResult objects, so reports can run while other
 * threads add entries. Output values are read by property name through reflection, so every column
 * name must be a public instance property of ProfileResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using Fax.Statistics;
using Fax.Statistics.Sampling;
using Fax.Text;

namespace Fax.Metrics.Performance
{
	public class ProfileResultCollection : Dictionary<string, ProfileResult>
	{

	    /// <summary>
	    /// Prototype tracker: it is never fed samples here, only cloned, once for each new name and
	    /// once for each snapshot.
	    /// </summary>
	    public IPerformanceSampleTracker SampleTracker { get; set; }

		public ProfileResultCollection() : this(new LightPerformanceSampleTracker())
		{
		}

		/// <summary>
		/// Guards the dictionary only; samples are added to a ProfileResult after this lock has
		/// been released.
		/// </summary>
		readonly ReaderWriterLockSlim mutex = new ReaderWriterLockSlim();

		public ProfileResultCollection(IPerformanceSampleTracker sampleTracker)
		{
			this.SampleTracker = sampleTracker;
		}

		public List<ProfileResult> AddOrderCollection
		{
			// Rebuilt from a fresh snapshot on every read, so changing the returned list does not
			// touch the collection.
			get { return this.Sort(new AddOrderComparer()); }
		}

		private class AddOrderComparer : IComparer<ProfileResult>
		{
			public int Compare(ProfileResult x, ProfileResult y)
			{
				return x.AddOrder.CompareTo(y.AddOrder);
			}
		}

		public class NameOrderComparer : IComparer<ProfileResult>
		{
			public int Compare(ProfileResult x, ProfileResult y)
			{
				return string.Compare(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Add a profile to this collection.
		/// </summary>
		/// <param name="profile">Profile results to add.</param>
		/// <param name="callerStackDistance">How many stack frames up to look to see who's calling this method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Add(PerformanceProfiler profile, int callerStackDistance)
		{
			// A profiler must be stopped and not yet recorded; Recorded is set at the end of this
			// method, so a second Add of the same profiler fails at the next check.
			if (profile.Status == ProfileState.Active)
			{
				throw new InvalidOperationException("PerformanceProfiler is active and cannot be used as a result");
			}

			if (profile.Recorded)
			{
				throw new InvalidOperationException(
					"PerformanceProfiler added to same collection more than once.  Was the profile added to the collection both automatically and manually?");
			}

			ProfileResult summary;

			this.mutex.EnterReadLock();
			bool found;

			try
			{
				found = TryGetValue(profile.Name, out summary);
			}
			finally
			{
				this.mutex.ExitReadLock();
			}

			// Between releasing the read lock and taking the write lock another thread may insert
			// the same name, so the name is looked up again under the write lock.
			if (!found)
			{
				this.mutex.EnterWriteLock();
				try
				{
					// The dictionary Count at insertion becomes AddOrder, so the first name gets
					// 0, the second gets 1, and so on.
					if (!TryGetValue(profile.Name, out summary))
						this[profile.Name] = summary = new ProfileResult(profile.Name, Count, (ISampleTracker<TimeSpan>)this.SampleTracker.Clone());
				}
				finally
				{
					this.mutex.ExitWriteLock();
				}
			}

			// Each wrapper adds one frame, so the depth is raised here and again inside
			// AddProfile; NoInlining keeps these frames on the stack so the count still reaches
			// the real caller.
			summary.AddProfile(profile, callerStackDistance + 1);
			profile.Recorded = true;
		}

		/// <summary>
		/// Add a collection of profile results to this collection.
		/// </summary>
		/// <param name="results">Profile results to add.</param>		
		public void Add(ProfileResultCollection results)
		{
			// Iterates a snapshot so the source can keep changing during the merge; this
			// collection's own dictionary is written under its lock.
			foreach (ProfileResult result in results.CreateSnapshot().Values)
			{
				ProfileResult summary;

				this.mutex.EnterWriteLock();
				try
				{
					// A known name has the source samples copied into its existing tracker; a new
					// name uses the copy constructor, which keeps the source's AddOrder and shares
					// the source's tracker, so later samples in either collection show up in both.
					if (this.TryGetValue(result.Name, out summary))
					{
						summary.AddResult(result);
					}
					else
					{
						this[result.Name] = new ProfileResult(result);
					}
				}
				finally
				{
					this.mutex.ExitWriteLock();
				}
			}
		}

		public List<ProfileResult> Sort(IComparer<ProfileResult> comparer)
		{
			// Sorting a snapshot copy means the comparer runs without holding the lock.
			List<ProfileResult> results = new List<ProfileResult>(this.CreateSnapshot().Values);

			results.Sort(comparer);

			return results;
		}

		public DataTable ToDataTable()
		{
			return this.ToDataTable(null, true);
		}

		public DataTable ToDataTable(string[] astrColumns, bool bSortByName)
		{
			// True takes the snapshot values in dictionary enumeration order; false sorts them by
			// AddOrder.
			ICollection<ProfileResult> results = bSortByName
													? this.CreateSnapshot().Values
													: this.AddOrderCollection;

			if (astrColumns == null)
			{
				// A null column list means the default statistics columns.
				astrColumns = InterestingProperties;
			}

			DataTable dataTable = new DataTable("ProfileResults");

			foreach (string column in astrColumns)
			{
				// The column type comes from the property, so TimeSpan columns hold TimeSpan
				// values; a name that is not a public property makes GetProperty return null and
				// this line throw.
				dataTable.Columns.Add(new DataColumn(column, typeof(ProfileResult).GetProperty(column).PropertyType));
			}

			foreach (ProfileResult result in results)
			{
				DataRow row = dataTable.NewRow();
				foreach (DataColumn column in dataTable.Columns)
				{
					row[column] = GetPropertyValue(column.ColumnName, result);
				}

				dataTable.Rows.Add(row);
			}

			return dataTable;
		}

		static object GetPropertyValue(string col, ProfileResult res)
		{
			// Reads a public instance property by name, so every statistic is recomputed by the
			// Aggregator on each call.
			object value = res.GetType().InvokeMember(
				col, BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty, null, res, null);
			return value;
		}

		public ICollection<string> GetDataHeaders()
		{
			return InterestingProperties;
		}

		public ICollection<ICollection<string>> GetDataRows()
		{
			ICollection<ProfileResult> results = this.CreateSnapshot().Values;
			ICollection<string> headers = this.GetDataHeaders();
			List<ICollection<string>> rows = new List<ICollection<string>>();

			foreach (ProfileResult result in results)
			{
				List<string> row = new List<string>();

				foreach (string header in headers)
				{
					// Null formats send every value through plain ToString.
					row.Add(GetPropertyValue(header, result, null, null));
				}

				rows.Add(row);
			}

			return rows;
		}

		private static readonly string[] InterestingProperties = new[]
			{
				"Name",
				"Count",
				"AverageResult",
				"MedianResult",
				"ResultMidrange",
				"ResultRange",
				"ResultMode",
				"MaxResult",
				"MinResult",
				"StandardDeviation",
				"TotalResult"
			};

		public override string ToString()
		{
			return this.ToString(" ");
		}

		public string ToString(string strDelimiter)
		{
			// An empty but non-null elapsed format sends every TimeSpan through
			// TimeSpanFormatter.FormatMinimal instead of TimeSpan.ToString.
			return this.ToString(strDelimiter, "", null, null, true, false);
		}

		public string ToString(string strDelimiter, string strElapsedFormat, string strDateTimeFormat, string[] astrColumns, bool bSortByName, bool bShowNesting)
		{
			ICollection<ProfileResult> results = bSortByName
													? this.Sort(new NameOrderComparer())
													: this.AddOrderCollection;

			if (astrColumns == null)
			{
				astrColumns = InterestingProperties;
			}

			// Widths start at the header length and grow to the longest formatted value: a header
			// Count (5 characters) with values 3 and 12 gives width 5, so 12 is written followed
			// by three spaces and then the delimiter.
			int[] colLengths = new int[astrColumns.Length];

			for (int i = 0; i < astrColumns.Length; i++)
			{
				string name = astrColumns[i];

				if (colLengths[i] < name.Length)
				{
					colLengths[i] = name.Length;
				}
			}

			foreach (ProfileResult result in results)
			{
				for (int i = 0; i < astrColumns.Length; i++)
				{
					// Each value is formatted here to measure it and again below to write it.
					string value = GetPropertyValue(astrColumns[i], result, strElapsedFormat, strDateTimeFormat);

					if (colLengths[i] < value.Length)
					{
						colLengths[i] = value.Length;
					}
				}
			}

			string strList = "";

			for (int i = 0; i < astrColumns.Length; i++)
			{
				string name = astrColumns[i];
				strList += name;

				// The delimiter also follows the last column.
				strList += new string(' ', colLengths[i] - name.Length) + strDelimiter;
			}

			strList += Environment.NewLine;

			foreach (ProfileResult result in results)
			{
				string strLine = "";

				for (int i = 0; i < astrColumns.Length; i++)
				{
					string strValue = GetPropertyValue(astrColumns[i], result, strElapsedFormat, strDateTimeFormat);

					strLine += strValue;

					strLine += new string(' ', colLengths[i] - strValue.Length) + strDelimiter;
				}

				strList += strLine + Environment.NewLine;
			}

			return strList;
		}

		public void ToTrace()
		{
			Trace.WriteLine(this.ToString(" | "));
		}
		
		private static string GetPropertyValue(string strPropertyName, ProfileResult res, string strElapsedFormat, string strDateTimeFormat)
		{
			object objValue = GetPropertyValue(strPropertyName, res);

			string strValue;
			// TimeSpans use FormatMinimal only when an elapsed format is given, and DateTimes use
			// a custom format only when it is non-empty; everything else uses ToString.
			if (objValue is TimeSpan && strElapsedFormat != null)
			{
				strValue = TimeSpanFormatter.FormatMinimal((TimeSpan) objValue, strElapsedFormat);
			}
			else if (objValue is DateTime && !string.IsNullOrEmpty(strDateTimeFormat))
			{
				strValue = ((DateTime) objValue).ToString(strDateTimeFormat);
			}
			else
			{
				strValue = objValue.ToString();
			}
			return strValue;
		}

		public ProfileResultCollection CreateSnapshot()
		{
			// The copy gets its own cloned prototype tracker but holds the same ProfileResult
			// objects as this collection.
			ProfileResultCollection snapshot = new ProfileResultCollection((IPerformanceSampleTracker)this.SampleTracker.Clone());

			this.mutex.EnterReadLock();
			try
			{
				foreach (string key in Keys)
				{
					snapshot[key] = this[key];
				}
			}
			finally
			{
				this.mutex.ExitReadLock();
			}

			return snapshot;
		}
	}
}
