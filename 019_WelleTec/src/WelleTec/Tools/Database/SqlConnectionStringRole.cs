/*
 * Picks which account role a SQL connection string is meant for.
 */
namespace WelleTec.Tools.Database
{
	public enum SqlConnectionStringRole
	{
		User,
		Admin,
	}
}
