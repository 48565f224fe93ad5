using System;
using System.Diagnostics.CodeAnalysis;

namespace Lorvidex.Solo.Licensing
{
    /// <summary>
    /// This class is used to define object properties for all discovered
    /// notification targets
    /// </summary>
    internal sealed class NotificationTarget
    {
        /// <summary>
        /// The name of the product which just changed
        /// </summary>
        internal string ProductName
        {
            get;
            private set;
        }

        /// <summary>
        /// This method is invoked by reflection with ProductName as its only argument.
        /// </summary>
        internal string MethodName
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, the method is called without an instance. When false, a fresh instance is
        /// created with the parameterless constructor.
        /// </summary>
        internal bool IsStatic
        {
            get;
            private set;
        }

        internal Type Target
        {
            get;
            private set;
        }

        internal NotificationTarget(
            string productName, string methodName, bool isStatic, Type target)
        {
            ProductName = productName;
            MethodName = methodName;
            IsStatic = isStatic;
            Target = target;
        }
    }
}
