/*
 * Context shared by installer steps: progress text and ticks, a log, and named parameters read
 * back as a requested type, with an optional default.
 */
using System;
using Fax.Diagnostics;

namespace Fax.Installation
{
	public interface IInstallerContext
	{
		string Action { get; set; }
		string Detail { get; set; }
		int Ticks { get; set; }
		Log Log { get; }

		void AddParameter(string name, object value);
		T GetParameter<T>(string name);
		T GetParameter<T>(string name, T defaultValue);
		bool HasParameter(string name);
	}
}
