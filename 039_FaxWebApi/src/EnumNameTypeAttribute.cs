/*
 * Marks a string property or parameter with the enum type whose member names it holds. Only one
 * may be applied per target, and the type is fixed once constructed.
 */
using System;

namespace Fax.WebApi
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter, Inherited = true, AllowMultiple = false)]
	public class EnumNameTypeAttribute : Attribute
	{
		public EnumNameTypeAttribute(Type enumType)
		{
			EnumType = enumType;
		}

		public Type EnumType { get; private set; }
	}
}
