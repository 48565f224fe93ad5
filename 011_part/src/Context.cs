/*
 * Holds one process-wide LunaContext and a shared Log, with setup done once before either property
 * is first read.
 */
using Fax.Diagnostics;
using Fax.StandardServices;
using RFTrans_LunaManaged;

internal class Context
{
	private static LunaContext instance;

	private static Log _log;

	static Context()
	{
		_log = new Log("WelleTec Connect Native API", "WelleTec Connect Native API");
		StandardServicesHelper.RegisterStandardServices();
		StandardServicesHelper.RegisterEventLogListener("WelleTec DocTransport Module", 3322);
	}

	/// <summary>
	/// Stays null until a caller assigns it; a later assignment replaces the stored context.
	/// </summary>
	public static LunaContext Instance
	{
		get
		{
			return instance;
		}
		set
		{
			instance = value;
		}
	}

	public static Log log
	{
		get
		{
			return _log;
		}
	}
}
