/*
 * Numeric bounds for install ordering; the registration range 25000–29999 sits inside the data
 * initialization range 21000–35000.
 */
namespace Fax.Installation
{
	public enum StandardInstallOrder
	{
		GeneralStart = 10000,
		GeneralEnd = 19999,
		ServerDataInitializationStart = 21000,
		ServerIntegrationRegistrationStart = 25000,
		ServerIntegrationRegistrationEnd = 29999,
		ServerDataInitializationEnd = 35000,
		ServicesStartupStart = 40000,
		ServicesStartupEnd = 49999,
	}
}
