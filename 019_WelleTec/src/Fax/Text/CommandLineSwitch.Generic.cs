using System;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Describes a switch with a trivial value; that is, it doesn't take a value but implies one by its very existence.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <seealso cref="Fax.Text.CommandLineElement&lt;T&gt;" />
	public class CommandLineSwitch<T> : CommandLineElement<T> where T : struct
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineSwitch"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="impliedValue">The implied value.</param>
		/// <param name="description">The description.</param>
		public CommandLineSwitch(string name, T impliedValue, LocalizedString description)
		{
			Name = name;
			ImpliedValue = impliedValue;
			Description = description;
		}

		/// <summary>
		/// Gets the implied value.
		/// </summary>
		public T ImpliedValue { get; private set; }

		/// <summary>
		/// Validates the expectations of this element against the specified builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		public override void Validate(CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			bool exists = BasicValidation(Name, builder, validation);

			// Like the plain switch, this is valid only when the switch is present with no value.
			if (exists && builder.ContainsValue(Name))
			{
				string errorMessage = "Argument '{0}' cannot have a value assigned to it.";
				throw new CommandLineException(string.Format(errorMessage, Name));
			}
		}

		/// <summary>
		/// Gets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <returns>The value.</returns>
		public override T GetValue(CommandLineBuilder builder)
		{
			// A single member has no value of its own; the group reads the implied value through
			// ImpliedValue.
			throw new InvalidOperationException("Switch has no value to get.");
		}

		/// <summary>
		/// Sets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="value">The value.</param>
		public override void SetValue(CommandLineBuilder builder, T value)
		{
			throw new InvalidOperationException("Switch value cannot be set.");
		}

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>A <see cref="System.String"/> that represents this instance.</returns>
		public override string ToString()
		{
			// The group uses ToString to join member names into its error lists.
			return Name;
		}
	}
}
