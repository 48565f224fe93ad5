using System;
using System.Collections.Generic;
using System.Linq;
using Fax.Localization;

namespace Fax.Text {
	/// <summary> Represents a switch group. </summary>
	/// <typeparam name="T">The value type of the switch group.</typeparam>
	/// <example>"/disable", "/disablewebservices", "/disablehttp", "/disabletcp".</example>
	public class CommandLineSwitchGroup<T> : CommandLineElement<T> where T : struct {
		private readonly List<CommandLineSwitch<T>> members = new List<CommandLineSwitch<T>>();
		
		/// <summary> Initializes a new instance of the <see cref="CommandLineSwitchGroup{T}"/> class. </summary>
		/// <param name="name">The name.</param>
		/// <param name="defaultValue">The default value.</param>
		/// <param name="members">The member switches.</param>
		public CommandLineSwitchGroup(string name, T defaultValue, IEnumerable<CommandLineSwitch<T>> members) {
			Name = name;
			DefaultValue = defaultValue;

			foreach (var member in members) {
				this.members.Add(member);
			}
		}

		/// <summary> Gets the value of the command line element. </summary>
		/// <param name="builder">The command line to read.</param>
		/// <returns></returns>
		public override T
		GetValue(CommandLineBuilder builder) {
			// The first listed member that is present wins, so with several present the order of
			// Members decides; Validate rejects that case.
			var member = Members.Find(item => builder.Contains(item.Name));
			if (null == member) {
				return DefaultValue;
			}

			return member.ImpliedValue;
		}

		/// <summary> Sets the value of the command line element. </summary>
		/// <param name="builder">The command line to update.</param>
		/// <param name="value">The value to assign.</param>
		public override void
		SetValue(CommandLineBuilder builder, T value) {
			// Every member is removed first so at most one remains after the call, even when the
			// value is rejected below.
			RemoveValue(builder);

			var member = Members.Find(item => item.ImpliedValue.Equals(value));
			// The default value is written as no member switch at all; a value matching neither a
			// member nor the default throws after the members were already removed.
			if (null == member && !value.Equals(DefaultValue)) {
				throw new ArgumentOutOfRangeException("value", "Must be one of the " +
					"member's values or the default value.");
			}

			if (null != member) {
				builder.Append(member.Name);
			}
		}

		/// <summary> Removes all the member switches. </summary>
		/// <param name="builder">The builder.</param>
		public void
		RemoveValue(CommandLineBuilder builder) {
			foreach (var member in Members) {
				builder.Remove(member.Name);
			}
		}

		/// <summary> Validates the command line element. </summary>
		/// <param name="builder">The builder.</param>
		/// <param name="validation">What validation to perform.</param>
		/// <exception cref="CommandLineException">If the switch group does not pass validation.</exception>
		public override void
		Validate(CommandLineBuilder builder, CommandLineElementValidation validation) {
			// Contains marks each present member as accessed, so these switches pass the
			// unaccessed-argument check.
			var found = members.FindAll(item => builder.Contains(item.Name));
			// Members are mutually exclusive; two or more present is always an error whatever the
			// validation mode.
			if (found.Count > 1) {
				throw new CommandLineException(string.Format("The following arguments cannot be used together: {0}.", GetList(found)));
			}
			
			if (found.Count == 0 && validation == CommandLineElementValidation.MustExist) {
				throw new CommandLineException(string.Format("Expected one of the following arguments: {0}.", GetList(members)));
			}
			if (found.Count == 1 && validation == CommandLineElementValidation.MustNotExist) {
				throw new CommandLineException(string.Format("Unexpected argument '{0}'.", found[0].Name));
			}

			if (found.Count == 1) {
				// The single present member must also carry no value.
				found[0].Validate(builder, CommandLineElementValidation.MustExist);
			}
		}

		private static string GetList(IEnumerable<CommandLineSwitch<T>> collection) {
			// Each member is rendered through ToString, i.e. by its name, giving "a,b,c".
			return StringExtensions.Join(",", collection);
		}

		/// <summary> Gets the members. </summary>
		/// <value>The members.</value>
		public List<CommandLineSwitch<T>> 
		Members {
			get { return members; }
		}
	}
}
