/*
 * Selects which orphan tables DBPurger previews or purges; Tables is a flag set, so DocFiles and
 * Notes can be combined.
 */
using System;
using WelleTec.Api.Client;
using static WelleTec.Api.Common.RFApi32;

namespace DBPurger
{
    public class PurgeConfigOrphans
	{
		[Flags]
		public enum Tables
		{
			None						= 0,
			DocFiles					= 1,
			Notes						= 2
		}

		#region Members and Properties

		private Tables	m_tables;

		public Tables PurgeTables
		{
			get { return m_tables; }
			set { m_tables = value; }
		}
		#endregion
	}
}
