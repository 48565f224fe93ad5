using System;

namespace Fax.Installation
{
    /// <summary>
    /// Attribute to mark a class as being a valid setup target.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited=true)]
    public class SetupTargetAttribute : Attribute
    {
    }
}
