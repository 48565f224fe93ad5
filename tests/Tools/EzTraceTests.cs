/*
 * Loads trace switches from a temporary config file, and checks that the queue listener joins a
 * Write and a WriteLine into one line.
 */
using System.IO;
using WelleTec.Tools.Diagnostics;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// Trace switches read from a config file, and trace lines gathered by a listener.
	/// </summary>
	public class EzTraceTests
	{
		[Fact]
		public void ConfigWithABooleanSwitchStillLoadsTheTraceSwitches()
		{
			string file = Path.GetTempFileName();
			try
			{
				File.WriteAllText(file, "<configuration><system.diagnostics><switches>"
					+ "<add name=\"Enabled\" value=\"true\" /><add name=\"Fax\" value=\"Warning\" />"
					+ "</switches></system.diagnostics></configuration>");
				// "true" is no trace level: the boolean switch is skipped, not fatal, and only
				// "Fax" comes back.
				EzTraceProxy[] proxies = EzTrace.LoadFromConfig(file);
				Assert.Single(proxies);
				Assert.Equal("Fax", proxies[0].DisplayName);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void WriteThenWriteLineGivesOneLine()
		{
			var listener = new EzQueueListener();
			listener.Write("Sending fax 12 ");
			listener.WriteLine("done");
			Assert.Equal("Sending fax 12 done", listener.ReadLine().Message);
			// Once the joined line is read, the queue is empty and ReadLine gives null.
			Assert.Null(listener.ReadLine());
		}
	}
}
