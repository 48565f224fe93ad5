namespace Fax.Text {
	/// <summary> A read-only structure containing the current status of a command line argument. </summary>
	public struct ArgumentInfo {
		private readonly string name;
		private readonly bool exists;
		private readonly int position;
		private readonly string valueString;

		internal
		ArgumentInfo(string name, bool exists, int position, string valueString) {
			// Built only inside the assembly, so the fields always mirror what the builder found;
			// for a missing argument Position is -1.
			this.name = name;
			this.exists = exists;
			this.position = position;
			this.valueString = valueString;
		}

		/// <summary> Gets the name. </summary>
		/// <value>The name.</value>
		public string
		Name {
			get { return name; }
		}

		/// <summary> Gets a value indicating whether it exists. </summary>
		/// <value>
		/// 	<c>true</c> if this instance exists; otherwise, <c>false</c>.
		/// </value>
		public bool
		Exists {
			get { return exists; }
		}

		/// <summary> Gets the position. </summary>
		/// <value>The position.</value>
		public int
		Position {
			get { return position; }
		}

		/// <summary> Gets a value indicating whether this instance has value. </summary>
		/// <value>
		/// 	<c>true</c> if this instance has value; otherwise, <c>false</c>.
		/// </value>
		public bool
		HasValue {
			// A null value means the argument had no separator; an argument ending in the
			// separator gives an empty string, which still counts as a value.
			get { return null != valueString; }
		}

		/// <summary> Gets the value. </summary>
		/// <value>The value.</value>
		public string
		Value {
			get { return valueString; }
		}
	}
}
