using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Defines a boolean switch element.
	/// </summary>
	public class CommandLineSwitch : CommandLineElement<bool>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineSwitch"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="description">The description.</param>
		public CommandLineSwitch(string name, LocalizedString description)
		{
			Name = name;
			Description = description;
		}

		/// <summary>
		/// Sets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="value">The value.</param>
		public override void SetValue(CommandLineBuilder builder, bool value)
		{
			builder.SetSwitch(Name, value);
		}

		/// <summary>
		/// Gets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <returns>The value.</returns>
		public override bool GetValue(CommandLineBuilder builder)
		{
			return builder.GetSwitch(Name);
		}

		/// <summary>
		/// Validates the expectations of this element against the specified builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		public override void Validate(CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			bool exists = BasicValidation(Name, builder, validation);

			// BasicValidation has already thrown for a wrong existence state, so only the value
			// check remains.
			if (exists && builder.ContainsValue(Name))
			{
				string errorMessage = "Argument '{0}' cannot have a value assigned to it.";
				throw new CommandLineException(string.Format(errorMessage, Name));
			}
		}
	}
}
