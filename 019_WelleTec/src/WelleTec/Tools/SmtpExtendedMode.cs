/*
 * Declares a three-level setting, from Disabled, the zero default, up to Required.
 */
namespace WelleTec.Tools
{
	public enum SmtpExtendedMode
	{
		Disabled	= 0,
		IfAvailable	= 1,
		Required	= 2,
	}
}
