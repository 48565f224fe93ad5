/*
 * Treats a set of mutually exclusive value-less switches as one value of type T, where each switch
 * implies its own value and having none present means the default. GetValue and Validate only read
 * the builder, while SetValue first calls RemoveValue so that at most one member switch is left
 * present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fax.Text
{
	public class CommandLineSwitchGroup<T> : CommandLineElement<T> where T : struct
	{
		public CommandLineSwitchGroup(string name, T defaultValue, IEnumerable<CommandLineSwitch<T>> members)
		{
			Name = name;
			DefaultValue = defaultValue;

			foreach (var member in members)
			{
				this.members.Add(member);
			}
		}

		public override T GetValue(CommandLineBuilder builder)
		{
			// Members are tried in list order, not command-line order, so with two switches
			// present the earlier member wins.
			var first = Members.Find(item => builder.Contains(item.Name));

			if (first == null)
			{
				return DefaultValue;
			}

			return first.ImpliedValue;
		}

		public override void SetValue(CommandLineBuilder builder, T value)
		{
			RemoveValue(builder);
			var switchElement = Members.Find(item => item.ImpliedValue.Equals(value));

			// The default needs no switch. If a member's implied value equals the default, that
			// switch is still appended.
			if (switchElement == null && !value.Equals(DefaultValue))
			{
				throw new ArgumentOutOfRangeException("value", "Must be one of the member's values or the default value.");
			}

			if (switchElement != null)
			{
				builder.Append(switchElement.Name);
			}
		}

		public void RemoveValue(CommandLineBuilder builder)
		{
			// Remove drops only the first argument with that name, so a switch repeated on the
			// command line keeps its later copies.
			foreach (var switchElement in Members)
			{
				builder.Remove(switchElement.Name);
			}
		}

		public override void Validate(CommandLineBuilder builder, CommandLineElementValidation validation)
		{
			var subset = members.FindAll(item => builder.Contains(item.Name));

			if (subset.Count > 1)
			{
				throw new CommandLineException(String.Format("The following arguments cannot be used together: {0}.", GetList(subset)));
			}

			if (subset.Count == 0 && validation == CommandLineElementValidation.MustExist)
			{
				throw new CommandLineException(String.Format("Expected one of the following arguments: {0}.", GetList(members)));
			}

			if (subset.Count == 1 && validation == CommandLineElementValidation.MustNotExist)
			{
				throw new CommandLineException(String.Format("Unexpected argument '{0}'.", subset[0].Name));
			}

			// The lone present switch is checked as a switch, which rejects a value such as
			// "-fast=1".
			if (subset.Count == 1)
			{
				subset[0].Validate(builder, CommandLineElementValidation.MustExist);
			}
		}

		private static string GetList(IEnumerable<CommandLineSwitch<T>> collection)
		{
			return StringExtensions.Join(",", collection);
		}

		public List<CommandLineSwitch<T>> Members
		{
			get
			{
				return members;
			}
		}

		#region Fields

		private readonly List<CommandLineSwitch<T>> members = new List<CommandLineSwitch<T>>();

		#endregion
	}
}
