using System;
using System.Collections;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using WelleTec.Tools.Service.Processes;

namespace WelleTec.Api.Remoting
{
	/// <summary>
	/// Hosts the API's remoting objects (Api.rem, Stat.rem) as the project's remoting process, from
	/// the command line: <c>WelleTec.Api.Remoting.exe [port]</c>. The port defaults to the
	/// Remoting "TcpPort" setting; the channel listens on this machine only (127.0.0.1).
	/// </summary>
	public class ApiRemotingProcess : RemotingProcess
	{
		readonly int m_iPort;

		public ApiRemotingProcess(int iPort)
		{
			m_iPort = iPort;
			strProcessName = "WelleTec.Api.Remoting";
		}

		public override bool RegisterServices()
		{
			return Server.Register() & Stat.Register();
		}

		public override ICollection GetChannelDescs()
		{
			return new[] { new ChannelDesc("tcp", typeof(LoopbackTcpChannel), m_iPort) };
		}

		/// <summary>A TCP channel on the given port of the loopback address.</summary>
		public class LoopbackTcpChannel : TcpChannel
		{
			public LoopbackTcpChannel(int iPort)
				: base(new Hashtable { { "name", "tcp" }, { "port", iPort }, { "bindTo", "127.0.0.1" } }, null, null)
			{
			}
		}

		static int Main(string[] args)
		{
			int iPort = args.Length > 0 ? int.Parse(args[0]) : Server.Config.TcpPort;
			ApiRemotingProcess process = new ApiRemotingProcess(iPort);
			process.StartServicingRequests();
			Console.WriteLine("WelleTec.Api.Remoting listening on tcp://127.0.0.1:{0}/WelleTec.Api.Remoting/Api.rem", iPort);

			ManualResetEvent stop = new ManualResetEvent(false);
			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
			stop.WaitOne();
			process.StopServicingRequests();
			return 0;
		}
	}
}
