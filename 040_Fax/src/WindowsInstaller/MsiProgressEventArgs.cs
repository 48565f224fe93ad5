/*
 * Parses raw Windows Installer progress text into one of four typed event classes. ParseMessageRaw
 * pulls up to four numbered integer fields out of the string. ParseMessage then switches on the
 * first field to build a reset, action, report or addition event.
 */
using System;

namespace Fax.WindowsInstaller
{
	public abstract class MsiProgressEventArgs: MsiEventArgs
	{
		public static int[] ParseMessageRaw(string message)
		{
			int[] messageParts = null;
			if(!string.IsNullOrEmpty(message))
			{
				// MSI Progress messages look like this 1: xxx 2: xxx 3: xxx 4: xxx
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\d:\s\d+\s");
				System.Text.RegularExpressions.MatchCollection matches = regex.Matches(message);
				// Fields missing from the text stay 0, so a non-empty string with no matches
				// yields all zeros and later parses as a reset.
				messageParts = new int[4];
				int index;
				foreach (System.Text.RegularExpressions.Match m in matches)
				{
					index = int.Parse(m.Value.Substring(0, 1));
					// Only field numbers 1 to 4 are kept, and a repeated number overwrites the
					// earlier value; for example "1: 2 2: 150 " gives [2, 150, 0, 0].
					if ((index >= 1) && (index <= 4))
						messageParts[index - 1] = int.Parse(m.Value.Substring(2));
				}
			}
			return (messageParts);
		}

		public static MsiProgressEventArgs ParseMessage(string message)
		{
			MsiProgressEventArgs result = null;
			int[] messageParts = ParseMessageRaw(message);
			if (messageParts != null)
			{
				// A type field outside 0–3 leaves the result null, as does null or empty input.
				switch (messageParts[0])
				{
					case 0:
						result = new MsiProgressResetEventArgs(
							messageParts[1],
							(messageParts[2] == 0)
							? MsiProgressDirection.Forward
							: MsiProgressDirection.Backward,
							(messageParts[3] == 0)
							? MsiProgressExecutionState.InProgress
							: MsiProgressExecutionState.BeginScript);
						break;

					case 1:
						result = new MsiProgressActionEventArgs(
							messageParts[1],
							(messageParts[2] == 1));
						break;

					case 2:
						result = new MsiProgressReportEventArgs(messageParts[1]);
						break;

					case 3:
						result = new MsiProgressAdditionEventArgs(messageParts[1]);
						break;
				}
			}
			return (result);
		}
	}
}
