using System;
using Fax.Localization;

namespace Fax.Text {
	/// <summary> Represents a command line switch. </summary>
	/// <example>"/switch".</example>
	public class CommandLineSwitch : CommandLineElement<bool> {

		/// <summary> Initializes a new instance of the <see cref="CommandLineSwitch"/> class. </summary>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		public
		CommandLineSwitch(string name, LocalizedString description) {
			Name = name;
			Description = description;
		}

		/// <summary> Sets the value of the command line element. </summary>
		/// <param name="builder">The command line to update.</param>
		/// <param name="value">The value to assign.</param>
		public override void
		SetValue(CommandLineBuilder builder, bool value) {
			// True adds the bare switch, false removes it.
			builder.SetSwitch(Name, value);
		}

		/// <summary> Gets the value of the command line element. </summary>
		/// <param name="builder">The command line to read.</param>
		/// <returns></returns>
		public override bool
		GetValue(CommandLineBuilder builder) {
			// Throws if the switch carries a value, since a switch may only be present or absent.
			return builder.GetSwitch(Name);
		}

		/// <summary> Validates the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		public override void
		Validate(CommandLineBuilder builder, CommandLineElementValidation validation) {
			// A switch written as a name with a value fails validation even when its presence is
			// allowed.
			var exists = BasicValidation(Name, builder, validation);
			if (exists) {
				if (builder.ContainsValue(Name)) {
					// This message is not localized, unlike the existence errors from
					// BasicValidation.
					const string error = "Argument '{0}' cannot have a value assigned to it.";
					throw new CommandLineException(string.Format(error, Name));
				}
			}
		}
	}

	/// <summary> Represents a command line switch. </summary>
	/// <example>"/switch".</example>
	public class CommandLineSwitch<T> : CommandLineElement<T> where T : struct {

		/// <summary> Initializes a new instance of the <see cref="CommandLineSwitch{T}"/> class. </summary>
		/// <param name="name">The name.</param>
		/// <param name="impliedValue">The default value.</param>
		/// <param name="description">The description.</param>
		public
		CommandLineSwitch(string name, T impliedValue, LocalizedString description) {
			Name = name;
			ImpliedValue = impliedValue;
			Description = description;
		}

		/// <summary> Gets the default value. </summary>
		/// <value>The default value.</value>
		public T
		ImpliedValue { get; private set; }

		/// <summary> Validates the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		public override void
		Validate(CommandLineBuilder builder, CommandLineElementValidation validation) {
			var exists = BasicValidation(Name, builder, validation);
			if (exists) {
				if (builder.ContainsValue(Name)) {
					const string error = "Argument '{0}' cannot have a value assigned to it.";
					throw new CommandLineException(string.Format(error, Name));
				}
			}
		}

		/// <summary> Gets the value of the command line element. </summary>
		/// <param name="builder">The command line to read.</param>
		/// <returns></returns>
		public override T
		GetValue(CommandLineBuilder builder) {
			// A member switch only yields its implied value through its group; read it directly
			// and it throws.
			throw new InvalidOperationException("Switch has no value to get.");
		}

		/// <summary> Sets the value of the command line element. </summary>
		/// <param name="builder">The command line to update.</param>
		/// <param name="value">The value to assign.</param>
		public override void
		SetValue(CommandLineBuilder builder, T value) {
			// Set it through the owning group, which appends or removes the member by name.
			throw new InvalidOperationException("Switch value cannot be set.");
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string
		ToString() {
			// Returns the bare name so that joining members for error messages lists their names.
			return Name;
		}
	}
}
