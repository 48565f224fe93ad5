using System;

namespace WelleTec.Tools.UI
{
	/// <summary>
	/// Specifies information to be retrieved from an assembly
	/// by <see cref="AboutBox.ExamineAssembly(System.Reflection.Assembly, AboutAssemblyInfo)"/>.
	/// </summary>
	[Flags]
	public enum AboutAssemblyInfo
	{
		/// <summary>
		/// No information will be retrieved. An exception
		/// will be thrown.
		/// </summary>
		None			= 0x000,

		/// <summary>
		/// Title information will be retrieved.
		/// </summary>
		Title			= 0x001,

		/// <summary>
		/// Description information will be retrieved.
		/// </summary>
		Description		= 0x002,

		/// <summary>
		/// Company information will be retrieved.
		/// </summary>
		Company			= 0x004,

		/// <summary>
		/// Product information will be retrieved.
		/// </summary>
		Product			= 0x008,

		/// <summary>
		/// Copyright information will be retrieved.
		/// </summary>
		Copyright		= 0x010,

		/// <summary>
		/// Trademark information will be retrieved.
		/// </summary>
		Trademark		= 0x020,

		/// <summary>
		/// Culture information will be retrieved.
		/// </summary>
		Culture			= 0x040,

		/// <summary>
		/// Version information will be retrieved.
		/// </summary>
		FileVersion		= 0x080,

		/// <summary>
		/// Current culture information will be retrieved.
		/// </summary>
		CurrentCulture		= 0x100,

		/// <summary>
		/// Current UI culture information will be retrieved.
		/// </summary>
		CurrentUICulture	= 0x200,

		/// <summary>
		/// All available information will be retrieved.
		/// </summary>
		All			= 0x3FF,
	}
}
