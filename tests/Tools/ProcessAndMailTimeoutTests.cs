/*
 * Runs both process helpers and the SMTP check under a wall-clock bound from Within, so a wait
 * that would otherwise last fails the test.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using WelleTec.Tools;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Service.Processes;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// Waits on a child process or a mail server end: a child that writes much to stderr does not
	/// block, and the given wait time or timeout ends a wait that would otherwise last.
	/// </summary>
	public class ProcessAndMailTimeoutTests
	{
		/// <summary>
		/// Task.Wait returns false when the bound passes, and the task keeps running. An assertion
		/// that fails inside the action comes back as an AggregateException.
		/// </summary>
		static void Within(int seconds, Action action)
		{
			Task task = Task.Run(action);
			Assert.True(task.Wait(TimeSpan.FromSeconds(seconds)), "still waiting after " + seconds + " s");
		}

		[Fact]
		public void SpawnProcessDrainsStderrAndKeepsItsWaitTime()
		{
			string output = null, error = null;
			// The child writes 200000 bytes to stderr before it writes to stdout, more than a pipe
			// buffer usually holds. If stderr were not read, the child would block and "done"
			// would never arrive.
			Within(20, () => ProcessUtils.SpawnProcess("/bin/sh", "-c \"head -c 200000 /dev/zero | tr '\\0' x >&2; echo done\"", null, 0, null, out output, out error));
			Assert.Equal("done", output.Trim());
			Assert.Equal(200000, error.Length);

			// A wait time of 300 against a ten-second sleep has to end in ProcessException well
			// inside the 5 s bound.
			Within(5, () => Assert.Throws<ProcessException>(() => ProcessUtils.SpawnProcess("/bin/sleep", "10", null, 300, null, out output, out error)));
		}

		[Fact]
		public void LegacySpawnDrainsStderrAndKeepsItsWaitTime()
		{
			string output = null, error = null;
			int rc = 0;
			Within(20, () => LegacyProcess.SpawnProcess("/bin/sh", "-c \"head -c 200000 /dev/zero | tr '\\0' x >&2; echo done\"", -1, ref output, ref error, null, true));
			Assert.Equal("done", output.Trim());
			Assert.Equal(200000, error.Length);

			Within(5, () => rc = LegacyProcess.SpawnProcess("/bin/sleep", "10", 300, ref output, ref error, null, true));
			// -2 is what the legacy call returns when its wait time runs out.
			Assert.Equal(-2, rc);
		}

		[Fact]
		public void SmtpTestGivesUpOnASilentServerAfterItsTimeout()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				// The listener accepts the connection but never answers, so only the 500 timeout
				// can end Test.
				var smtp = new SmtpTest { Server = "127.0.0.1", Port = ((IPEndPoint)listener.LocalEndpoint).Port, Timeout = 500, DoEvents = false };
				Within(10, () => Assert.Throws<MailTestException>(() => smtp.Test()));
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
