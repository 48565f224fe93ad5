using WelleTec.Tools.Database;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// SQL scripts split into the batches that are sent one by one.
	/// </summary>
	public class DbHelperTests
	{
		[Fact]
		public void ScriptIsSplitAtGoLinesWithoutEmptyBatches()
		{
			string[] batches = DbHelper.ParseSqlScript("GO\nSELECT 1\ngo\n\nGO\nSELECT 2");
			Assert.Equal(new[] { "SELECT 1", "SELECT 2" }, batches);
		}
	}
}
