using System;

namespace WelleTec.Api.Client
{
	using static WelleTec.Api.Common.RFApi32;
	using static WelleTec.Api.Common.RFApi32Messages;
	
	/// <summary>
	/// The type of conjuntion with which to use filter criteria.
	/// </summary>
	public enum LogicalConjunction
	{
		/// <summary>
		/// The logical value OR to use with a filter criteria.
		/// </summary>
		OR, 
		/// <summary>
		/// The logical value AND to use with a filter criteria.
		/// </summary>
		AND
	}


	/// <summary>
	/// Describes a delegate used to signal the host of a table update
	/// </summary>
	public delegate void OnTableUpdate( object sender, EventArgs e );

}
