/*
 * Pairs a reflected property with the object that owns it, so Value reads the property from that
 * object on every access rather than caching it.
 */
using System;
using System.Reflection;

namespace WelleTec.Tools.Validation
{
	public class ExtendedPropertyInfo
	{
		private PropertyInfo propInfo;
		private object target;

		public ExtendedPropertyInfo(PropertyInfo propertyInfo, object targetInstance)
		{
			propInfo = propertyInfo;
			target = targetInstance;
		}

		public string Name
		{
			get
			{
				return propInfo.Name;
			}
		}

		public object Value
		{
			get
			{
				return propInfo.GetValue(target, null);
			}
		}

		public Type Type
		{
			get
			{
				return propInfo.PropertyType;
			}
		}

		public object Target
		{
			get
			{
				return target;
			}
		}
	}
}
