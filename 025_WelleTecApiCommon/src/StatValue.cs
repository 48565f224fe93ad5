using System;

namespace WelleTec.Api.Common
{
	/// <summary>
	/// Summary description for StatValue.
	/// </summary>
	[Serializable]
	public class StatValue
	{
		public string Indexer;
		public string Data;
		/// <summary>
		/// DateTime.MinValue marks a value with no recorded time.
		/// </summary>
		public DateTime Recorded = DateTime.MinValue;

		public StatValue()
		{
		}
	}
}
