/*
 * Handler mapping: Extension is the handler name and path, Path is the processor, and Verbs are
 * comma-joined.
 */
namespace Fax.Configuration
{
	public class IisScriptMapping
	{
		#region Properties

		public string Extension
		{
			get;
			set;
		}

		public string Path
		{
			get;
			set;
		}

		public string[] Verbs
		{
			get;
			set;
		}

		public IisScriptMappingFlags Flags
		{
			get;
			set;
		}

		#endregion Properties
	}
}
