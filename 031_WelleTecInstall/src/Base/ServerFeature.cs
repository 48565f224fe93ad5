/*
 * Symbolic names for server features, numbered implicitly from zero in declared order.
 */
namespace WelleTec.Install.Base
{
	public enum ServerFeature
	{
		ASP,
		ASPDOTNET,
		ASPDOTNET45,
		ISAPIEXT,
		DOTNETTHREEOH,
		FTPSERVERIIS70,
		FTPSERVERIIS75,
		FTPSERVERIIS80,
		DOTNET45,
		HTTPREDIRECTION,
		POWERSHELLV2,
		WEBWINDOWSAUTH
	}
}
