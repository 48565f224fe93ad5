using System;
using System.Reflection;
namespace WelleTec.Tools.Validation
{
	/// <summary>
	/// This class represents a custom PropertyInfo object which includes the current value of the bound object.
	/// This class is used when custom validation via event handlers is required.
	/// </summary>
	public class ExtendedPropertyInfo
	{
		private PropertyInfo propInfo;
		/// <summary>
		/// Held by reference; Value and Target both read this same instance.
		/// </summary>
		private object target;
		
		/// <summary>
		/// Initializes a new instance of <see cref="ExtendedPropertyInfo"/> class.
		/// </summary>
		/// <param name="propertyInfo"><see cref="PropertyInfo"/>.</param>
		/// <param name="targetInstance">Current object.</param>
		public ExtendedPropertyInfo(PropertyInfo propertyInfo, object targetInstance)
		{
			this.propInfo = propertyInfo;
			this.target = targetInstance;
		}
			
		/// <summary>
		/// Gets the Property name of the current object.
		/// </summary>
		public string Name
		{
			get
			{
				// Throws if the instance was built with a null PropertyInfo, since no check is
				// made in the constructor.
				return this.propInfo.Name;
			}
		}

		/// <summary>
		/// Gets the Property value of the current object.
		/// </summary>
		public object Value
		{
			get
			{
				// Reads the value afresh on every call, so it reflects changes made to the target
				// after this object was created; passing null as the index arguments supports only
				// non-indexed properties.
				return this.propInfo.GetValue(this.target,null);
			}
		}
		
		/// <summary>
		/// Gets the Property type of the current object.
		/// </summary>
		public System.Type Type
		{
			get
			{
				return this.propInfo.PropertyType;
			}
		}
			
		/// <summary>
		/// Gets the current object.
		/// </summary>
		public object Target
		{
			get
			{
				return this.target;
			}
		}
	}
}
