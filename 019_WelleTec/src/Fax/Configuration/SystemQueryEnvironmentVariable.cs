/*
 * Reads environment variables of the current process through System.Environment.
 */
using System;

namespace Fax.Configuration
{
	public class SystemQueryEnvironmentVariable : IQueryEnvironmentVariable
	{
		public string GetEnvironmentVariable(string variable)
		{
			return Environment.GetEnvironmentVariable(variable);
		}
	}
}
