using System;
using System.Linq;
using Fax.Localization;

namespace Fax.Text
{
	/// <summary>
	/// This is the base class for all command elements.
	/// </summary>
	/// <typeparam name="T">The element type.</typeparam>
	public abstract class CommandLineElement<T>
	{
		/// <summary>
		/// Sets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="value">The value.</param>
		public abstract void SetValue(CommandLineBuilder builder, T value);

		/// <summary>
		/// Gets the value of the element.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <returns>The value.</returns>
		public abstract T GetValue(CommandLineBuilder builder);

		/// <summary>
		/// Validates the expectations of this element against the specified builder.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		public abstract void Validate(CommandLineBuilder builder, CommandLineElementValidation validation);

		/// <summary>
		/// Gets the default value.
		/// </summary>
		public T DefaultValue { get; protected set; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		public string Name { get; protected set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		public LocalizedString Description { get; protected set; }

		/// <summary>
		/// Tries to validate a command line using the current definition.
		/// </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		/// <returns>If and only if validation passes; otherwise <c>false</c>.</returns>
		public bool TryValidate(CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			// Any exception, not only CommandLineException, turns into false, so the reason for
			// the failure is lost.
			try
			{
				Validate(builder, validation);
				return true;
			}
			catch (Exception)
			{
				// Ignored. Use only when you don't care, but you're supposed to care.
				return false;
			}
		}

		/// <summary>
		/// Makes sure that the value exists.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">The validation expectations.</param>
		/// <returns><c>true</c> if the argument exists; otherwise <c>false</c>.</returns>
		protected bool BasicValidation(string name, CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			// Contains records the found argument as accessed, which counts for the
			// unaccessed-argument check.
			bool exists = builder.Contains(name);

			// OptionalExistence or any other value skips both checks and only reports whether the
			// argument is present.
			if (!exists && validation == CommandLineElementValidation.MustExist)
			{
				var errorMessage = new LocalizedString(GetType(), "ValidationError.MissingArgument", "Expected argument '{0}' was not found.");
				throw new CommandLineException(String.Format(errorMessage, name));
			}

			if (exists && validation == CommandLineElementValidation.MustNotExist)
			{
				var errorMessage = new LocalizedString(GetType(), "ValidationError.UnexpectedArgument", "Unexpected argument '{0}' was found.");
				throw new CommandLineException(String.Format(errorMessage, name));
			}

			return exists;
		}
	}
}
