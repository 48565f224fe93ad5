/*
 * Holds the date window and user list for one fax purge pass, and PurgeConfig keeps separate
 * instances for live and deleted faxes. DBPurger.PurgeFaxes copies StartDate, EndDate and Users
 * into the document filter. Both dates are nullable, and Users starts out null.
 */
using System;
using WelleTec.Api.Client;
using static WelleTec.Api.Common.RFApi32;

namespace DBPurger
{
    public class PurgeConfigFaxes
	{
		#region Members and Properties

		private bool		m_bUseStartDate;				//	time filter
		private bool		m_bUseEndDate;					//	time filter
		private bool		m_bPurgeForUsers;
		private DateTime?	m_dtStartDate;	//	filter start time
		private DateTime?	m_dtEndDate;	//	filter end time
		private string[]	m_astrUsers;

		public bool UseStartDate
		{
			get { return m_bUseStartDate; }
			set { m_bUseStartDate = value; }
		}

		public bool UseEndDate
		{
			get { return m_bUseEndDate; }
			set { m_bUseEndDate = value; }
		}

		public bool PurgeForUsers
		{
			get { return m_bPurgeForUsers; }
			set { m_bPurgeForUsers = value; }
		}

		public DateTime? StartDate
		{
			get { return m_dtStartDate; }
			set { m_dtStartDate = value; }
		}

		public DateTime? EndDate
		{
			get { return m_dtEndDate; }
			set { m_dtEndDate = value; }
		}

		public string[] Users
		{
			get { return m_astrUsers; }
			set { m_astrUsers = value; }
		}
		#endregion
	}
}
