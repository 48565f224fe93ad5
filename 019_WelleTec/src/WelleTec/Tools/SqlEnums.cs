/*
 * Declares flag sets for building connection strings and for SQL statement permissions, plus a
 * choice between user and admin role.
 */
using System;

namespace WelleTec.Tools
{
	[Flags]
	public enum SqlConnectionStringOptions
	{
		None						= 0,
		NoInitialCatalog			= 1,
		EncryptPassword				= 2,
		EncryptPasswordWithToken	= 4,
		HidePassword				= 8,
	}

	public enum SqlConnectionStringRole
	{
		User	= 0,
		Admin	= 1,
	}

	[CLSCompliant(false)]
	[Flags]
	public enum SqlStatementPermissions : ushort
	{
		None				= 0,
		Create_Database		= 1,
		Create_Table		= 2,
		Create_Procedure	= 4,
		Create_View			= 8,
		Create_Rule			= 16,
		Create_Default		= 32,
		Backup_Database		= 64,
		Backup_Log			= 128,
		Select				= 512,
		Insert				= 1024,
		Update				= 2048,
		Delete				= 4096,
		Execute				= 8192,
		/// <summary>
		/// Equals 255, the eight bits Create_Database through Backup_Log; Select through Execute,
		/// 512 to 8192, lie outside it.
		/// </summary>
		All					= 255,
	}
}
