/*
 * Bit flags for shaping a SQL connection string; combine them with |.
 */
using System;
using System.Data.SqlClient;

namespace WelleTec.Tools.Database
{
	[Flags]
	public enum SqlConnectionStringOptions
	{
		None = 0x00,
		NoInitialCatalog = 0x01,
		EncryptPassword = 0x02,
		EncryptPasswordWithToken = 0x04,
		HidePassword = 0x08,
	}
}
