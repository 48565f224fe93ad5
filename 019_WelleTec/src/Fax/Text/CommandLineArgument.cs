using System;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// Defines a named value.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public partial class CommandLineArgument<T> : CommandLineElement<T>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineArgument&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		public CommandLineArgument(string name, T defaultValue, LocalizedString description)
			: this(name, defaultValue, description, true)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CommandLineArgument&lt;T&gt;"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="description">The description.</param>
		/// <param name="autoRemoveDefault">If set to <c>true</c> the default value is automatically removed when builder results are taken.</param>
		public CommandLineArgument(string name, T defaultValue, LocalizedString description, bool autoRemoveDefault)
		{
			Name = name;
			DefaultValue = defaultValue;
			Description = description;
			AutoRemoveDefault = autoRemoveDefault;
		}

		/// <summary>
		/// Gets a value indicating whether the default value will be removed when the standard builder results are taken.
		/// </summary>
		/// <value><c>true</c> if the default value will be removed when the standard builder results are taken; otherwise, <c>false</c>.</value>
		public bool AutoRemoveDefault { get; private set; }

		/// <summary>
		/// Gets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <returns>The value.</returns>
		public override T GetValue(CommandLineBuilder builder)
		{
			// A missing argument yields DefaultValue; an argument that is present without a value
			// throws.
			return builder.GetValue(Name, DefaultValue, true);
		}

		/// <summary>
		/// Validates the expectations of this element against the specified builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		public override void Validate(CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			// When BasicValidation throws, the value checks below never run.
			bool exists = BasicValidation(Name, builder, validation);

			if (exists)
			{
				// Check for present but missing values.
				if (!builder.ContainsValue(Name))
				{
					var errorMessage = new LocalizedString(GetType(), "ValidationError.ArgumentMissingValue", "Argument '{0}' must have a value assigned to it.");
					throw new CommandLineException(String.Format(errorMessage, Name));
				}

				// Check for values that can't be converted to the given type.
				builder.GetValue<T>(Name, default(T));
			}
		}
	}
}
