/*
 * Adapts KeyValuePair for combo boxes: Display maps to the pair's value and Value to its key. The
 * constructor therefore passes its arguments to the base in reverse order.
 */
using System.Collections.Generic;
using WelleTec.Tools.Types;

namespace WelleTec.Tools.UI
{
	public class ComboBoxItem : KeyValuePair
	{
		public object Display
		{
			// base.Value is needed here because this class's own Value property hides the
			// inherited one.
			get { return base.Value; }
			set { base.Value = value; }
		}

		public object Value
		{
			get { return Key; }
			set { Key = value; }
		}

		public ComboBoxItem(object Display, object Value) : base(Value, Display) { }
	}
}
