using System;
using System.Linq;
using Fax.Localization;

namespace Fax.Text {
	/// <summary> Represents a command line element of a particular value type. </summary>
	/// <typeparam name="T">The value type of the command line element.</typeparam>
	public abstract class CommandLineElement<T> {

		/// <summary> Sets the value of the command line element. </summary>
		/// <param name="builder">The command line to update.</param>
		/// <param name="value">The value to assign.</param>
		public abstract void
		SetValue(CommandLineBuilder builder, T value);

		/// <summary> Gets the value of the command line element. </summary>
		/// <param name="builder">The command line to read.</param>
		/// <returns></returns>
		public abstract T
		GetValue(CommandLineBuilder builder);

		/// <summary> Validates the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		public abstract void
		Validate(CommandLineBuilder builder, CommandLineElementValidation validation);

		/// <summary> Gets the default value. </summary>
		/// <value>The default value.</value>
		public T
		DefaultValue { get; protected set; }

		/// <summary> Gets the name. </summary>
		/// <value>The name.</value>
		public string
		Name { get; protected set; }

		/// <summary> Gets the description. </summary>
		/// <value>The description.</value>
		public LocalizedString
		Description { get; protected set; }

		/// <summary> Tries to validate the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		/// <returns></returns>
		public bool
		TryValidate(CommandLineBuilder builder, CommandLineElementValidation validation) {
			// Any exception, not only CommandLineException, counts as failure.
			try {
				Validate(builder, validation);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Checks the existence of the specified argument against the requested validation.
		/// </summary>
		/// <param name="name">The argument name.</param>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		/// <returns><c>true</c> if the argument exists; otherwise, <c>false</c>.</returns>
		protected bool
		BasicValidation(string name, CommandLineBuilder builder, CommandLineElementValidation validation) {
			// Presence alone is tested here; Contains also marks the argument as accessed, which
			// the unaccessed-argument check later relies on.
			var exists = builder.Contains(name);
			if (!exists) {
				// Any other validation mode accepts a missing argument without error.
				if (validation == CommandLineElementValidation.MustExist) {
					var error = new LocalizedString(GetType(), "ValidationError.MissingArgument", "Expected argument '{0}' was not found.");
					throw new CommandLineException(string.Format(error, name));
				}
			} else {
				if (validation == CommandLineElementValidation.MustNotExist) {
					var error = new LocalizedString(GetType(), "ValidationError.UnexpectedArgument", "Unexpected argument '{0}' was found.");
					throw new CommandLineException(string.Format(error, name));
				}
			}
			// Returned so derived validators only check the value when the argument is present.
			return exists;
		}
	}
}
