/*
 * Answers environment-variable queries by passing the name straight to
 * Environment.GetEnvironmentVariable and returning its result unchanged.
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
