/*
 * Declares a lookup that returns a String for a variable name.
 */
using System;

namespace Fax.Configuration
{
    public interface IQueryEnvironmentVariable
    {
        String GetEnvironmentVariable(String variable);
    }
}
