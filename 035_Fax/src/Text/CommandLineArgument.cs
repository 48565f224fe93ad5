using Fax.Localization;

namespace Fax.Text {

	/// <summary> Represents a command line argument. </summary>
	/// <typeparam name="T">The value type of the command line argument.</typeparam>
	/// <example>"/value key=value".</example>
	public class CommandLineArgument<T> : CommandLineElement<T> {

		/// <summary> Initializes a new instance of the <see cref="CommandLineArgument{T}"/> class. </summary>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public 
		CommandLineArgument(string name, T defaultValue, LocalizedString description)
			: this(name, defaultValue, description, true) {
		}

		/// <summary> Initializes a new instance of the <see cref="CommandLineArgument{T}"/> class. </summary>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="autoRemoveDefault">if set to <c>true</c> automatically remove the key from the builder with the default value.</param>
		/// <param name="description">The description.</param>
		public
		CommandLineArgument(string name, T defaultValue, LocalizedString description, bool autoRemoveDefault) {
			// The name is stored as given and later compared through the builder's Find, so it
			// must include any prefix such as "-".
			Name = name;
			DefaultValue = defaultValue;
			Description = description;
			AutoRemoveDefault = autoRemoveDefault;
		}

		/// <summary> Gets a value indicating whether to automatically remove the key from the builder with the default value. </summary>
		/// <value><c>true</c> if to automatically remove the value from the builder with the default value; otherwise, <c>false</c>.</value>
		public bool
		AutoRemoveDefault { get; private set; }

		/// <summary> Sets the value of the command line element. </summary>
		/// <param name="builder">The command line to update.</param>
		/// <param name="value">The value to assign.</param>
		public override void
		SetValue(CommandLineBuilder builder, T value) {
			builder.SetValue(Name, value);
		}

		/// <summary> Gets the value of the command line element. </summary>
		/// <param name="builder">The command line to read.</param>
		/// <returns></returns>
		public override T
		GetValue(CommandLineBuilder builder) {
			// A present argument without a value throws instead of falling back to the default; a
			// missing one yields DefaultValue.
			return builder.GetValue(Name, DefaultValue, true);
		}

		/// <summary> Validates the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		public override void
		Validate(CommandLineBuilder builder, CommandLineElementValidation validation) {
			// Existence is checked first so that an argument which may be absent skips the value
			// checks.
			var exists = BasicValidation(Name, builder, validation);

			// Once existence is proven, the argument must also carry a value.
			if (exists) {
				// A bare "-name" with no separator is rejected here.
				if (!builder.ContainsValue(Name)) {
					var error = new LocalizedString(GetType(), "ValidationError.ArgumentMissingValue", "Argument '{0}' must have a value assigned to it.");
					throw new CommandLineException(string.Format(error, Name));
				}

				// Trying to get the value will confirm the data conversion too.
				builder.GetValue<T>(Name, default(T));
			}
		}
	}
}
