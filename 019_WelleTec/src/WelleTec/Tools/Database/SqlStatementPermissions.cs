/*
 * Bit flags of SQL statement rights, stored in a ushort so every value fits in sixteen bits.
 */
using System;

namespace WelleTec.Tools.Database
{
	[Flags]
	[CLSCompliant(false)]
	public enum SqlStatementPermissions : ushort
	{
		None                = 0x0000,
		Create_Database     = 0x0001,
		Create_Table        = 0x0002,
		Create_Procedure    = 0x0004,
		Create_View         = 0x0008,
		Create_Rule         = 0x0010,
		Create_Default      = 0x0020,
		Backup_Database     = 0x0040,
		Backup_Log          = 0x0080,
		Select              = 0x0200,
		Insert              = 0x0400,
		Update              = 0x0800,
		Delete              = 0x1000,
		Execute             = 0x2000,
		/// <summary>
		/// All covers only the bits 0x0001 to 0x0080, so Select through Execute (0x0200 to 0x2000)
		/// are not part of it and must be combined explicitly.
		/// </summary>
		All                 = 0x00FF,
	}
}
