using System;
using WelleTec.Tools.TypeConverters;

namespace RFServiceConfig
{
	/// <summary>
	/// Supplies ConfigLogic as the base type whose subclasses are offered as standard values.
	/// </summary>
	public class LogicTypeStandardValues : TypeStandardValues
	{
		/// <summary>
		/// Identifies the BaseType of to instantiate in order
		/// to retrieve a collection of standard values.
		/// </summary>
		/// <returns>The standard values collection</returns>
		public override Type GetBaseType()
		{
			return typeof (ConfigLogic);
		}
	}
}
