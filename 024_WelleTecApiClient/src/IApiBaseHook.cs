using System.Data;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Provide a provision to hook into specific points in the table
	/// object code.
	/// </summary>
	public interface IApiBaseHook
	{
		/// <summary>
		/// Called at the end of the table SELECT
		/// </summary>
		/// <param name="table">Select results</param>
		void OnSelect( System.Data.DataTable table );

		/// <summary>
		/// Called from the table update code just before
		/// commit column data is finalised
		/// </summary>
		/// <param name="row">Data row to be committed</param>
		void OnUpdate( System.Data.DataRow row );
	}

}
