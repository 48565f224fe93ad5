using System;
using WelleTec.Api.Client;
using static WelleTec.Api.Common.RFApi32;

namespace DBPurger
{
	/// <summary>
	/// Bit flags: PreviewOnly combines with any of the purge types to count or list instead of
	/// deleting.
	/// </summary>
	[Flags]
	public enum PurgeTypes : uint
	{
		None						= 0,
		PreviewOnly					= 1,
		Faxes						= 2,
		DeletedFaxes				= 4,
		BillingCodes				= 8,
		WorkRequests				= 16,
		Orphans						= 32
	}

	/// <summary>
	/// Base purge configuration.
	/// </summary>
	public class PurgeConfig
	{
		#region Members and Properties

		private ConnectionInfo		m_CurCI;
		private PurgeTypes			m_ePurgeTypes;
		/// <summary>
		/// Faxes and deleted faxes each keep their own dates and users, so the two passes can be
		/// filtered differently.
		/// </summary>
		private PurgeConfigFaxes	m_FaxesConfig				= new PurgeConfigFaxes();
		private PurgeConfigFaxes	m_DeletedFaxesConfig		= new PurgeConfigFaxes();
		/// <summary>
		/// Only work requests of this type are loaded in preview or deleted.
		/// </summary>
		private REQUESTS			m_BaseRequestType;
		private PurgeConfigBillCodes m_BillCodesConfig			= new PurgeConfigBillCodes();
		private PurgeConfigOrphans	m_OrphansConfig				= new PurgeConfigOrphans();
		

		/// <summary>
		/// Server connection info like server uri, username and password.
		/// </summary>
		public ConnectionInfo CurCI
		{
			get { return m_CurCI;}
			set { m_CurCI = value; }
		}

		/// <summary>
		/// Decides which records will be deleted, faxes, work requests, biling codes, orphaned table records
		/// Bool conversion... Faxes = (PurgeTypes & PurgeTypes.Faxes) > 0
		/// </summary>
		public PurgeTypes PurgeTypes
		{
			get { return m_ePurgeTypes; }
			set { m_ePurgeTypes = value; }
		}

		/// <summary>
		/// Configuration for faxes.  Options: StartDate, EndDate, PurgeForUsers and Users
		/// </summary>
		public PurgeConfigFaxes FaxesConfig
		{
			get { return m_FaxesConfig; }
			set { m_FaxesConfig = value; }
		}

		/// <summary>
		/// Configuration for deleted faxes.  Options: StartDate, EndDate, PurgeForUsers and Users
		/// </summary>
		public PurgeConfigFaxes DeletedFaxesConfig
		{
			get { return m_DeletedFaxesConfig; }
			set { m_DeletedFaxesConfig = value; }
		}

		/// <summary>
		/// Base requests type for work requests
		/// </summary>
		public REQUESTS BaseRequestType
		{
			get { return m_BaseRequestType; }
			set { m_BaseRequestType = value; }
		}

		/// <summary>
		/// Filters for billing codes
		/// </summary>
		public PurgeConfigBillCodes BillCodesConfig
		{
			get { return m_BillCodesConfig; }
			set { m_BillCodesConfig = value; }
		}
	
		/// <summary>
		/// Determine which orphan tables will be purged.
		/// </summary>
		public PurgeConfigOrphans OrphansConfig
		{
			get { return m_OrphansConfig; }
			set { m_OrphansConfig = value; }
		}

		#endregion
	}
}
