/*
 * Flags whose text form is written into a handler's preCondition by OnSetScriptMaps.
 */
namespace Fax.Configuration
{
	using System;

	[Flags]
	public enum IisScriptMappingFlags
	{
		Nothing = 0,
		ScriptEngine = 1,
		CheckThatFileExists = 4
	}
}
