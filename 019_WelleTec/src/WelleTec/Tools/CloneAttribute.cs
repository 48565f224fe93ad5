using System;

namespace WelleTec.Tools
{
	/// <summary>
	/// Placed on a class, the action applies to every field of that class's type unless the field
	/// carries its own attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Field,
		AllowMultiple = false, Inherited = false)]
	public class CloneAttribute : Attribute
	{
		/// <summary>
		/// The clone action to perform on the field
		/// </summary>
		private CloneAction action;

		/// <summary>
		/// Any value the user wish to store in the attribute.  This is echoed
		/// only when the CloneAction.ForceValue action is used.
		/// </summary>
		private object val;

		/// <summary>
		/// Gets the clone action set on the field or class
		/// </summary>
		public CloneAction Action
		{
			get
			{
				return action;
			}
		}

		/// <summary>
		/// Sets or gets the extra value assigned by the user
		/// </summary>
		public object Value
		{
			get
			{
				return val;
			}
			set
			{
				val = value;
			}
		}

		/// <summary>
		/// Creates a new instance of the CloneAttribute class to attach to 
		/// class definition or field declaration
		/// </summary>
		/// <param name="action">The clone action to execute on the field or fields of the class</param>
		public CloneAttribute(CloneAction action)
		{
			// The action is fixed here. Value is set by a named argument, as in
			// [Clone(CloneAction.ForceValue, Value = 0)], and like every attribute argument it
			// must be a constant.
			this.action = action;
		}
	} //end CloneAttribute class
} //end namespace
