/*
 * Holds the three filter strings that DBPurger passes unchanged to both the billing code preview
 * load and the delete call; each starts as an empty string rather than null.
 */
using WelleTec.Api.Client;
using static WelleTec.Api.Common.RFApi32;
namespace DBPurger
{
    public class PurgeConfigBillCodes
	{
		#region Members and Properties
		private string m_strBillCode1Filter = string.Empty;
		private string m_strBillCode2Filter = string.Empty;
		private string m_strDescriptionFilter = string.Empty;
		public string BillCode1Filter
		{
			get { return m_strBillCode1Filter; }
			set { m_strBillCode1Filter = value; }
		}

		public string BillCode2Filter
		{
			get { return m_strBillCode2Filter; }
			set { m_strBillCode2Filter = value; }
		}

		public string DescriptionFilter
		{
			get { return m_strDescriptionFilter; }
			set { m_strDescriptionFilter = value; }
		}
		#endregion
	}
}
