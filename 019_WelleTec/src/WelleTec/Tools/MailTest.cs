/*
 * Shared base for the POP3 and SMTP connection checks. It is a TcpClient that holds the server,
 * account, password and timing settings, and gives subclasses ASCII Send and polling Receive over
 * a NetworkStream. A subclass connects, assigns Stream from GetStream, then alternates Send and
 * Receive. Any failure goes through ThrowError, which closes the stream before raising
 * MailTestException. How long and how busily Receive waits depends on Timeout, Sleeps and
 * DoEvents.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace WelleTec.Tools
{
	public class MailTest : TcpClient
	{
		private int port;
		private NetworkStream stream;
		private string server = "";
		private string account = "";
		private string password = "";
		private int timeout = 5000;
		private int sleeps = 100;
		private bool doEvents = true;
		
		public MailTest()	
		{
			// Going through the property also copies the 5000 ms default onto the socket's send
			// and receive timeouts.
			Timeout = timeout;
		}

		public MailTest (string server, string account, string password)
		{
			this.server = server;
			this.account = account;
			this.password = password;
		}

		protected override void Dispose(bool disposing)
		{
			CloseStream();
			base.Dispose (disposing);
		}

		protected void CloseStream ()
		{
			if (stream != null)
			{
				stream.Close ();
				stream = null;
			}
		}

		public string Server
		{
			get {return server;}
			set {server = value;}
		}

		public int Port
		{
			get {return port;}
			set {port = value;}
		}

		public string Account
		{
			get {return account;}
			set {account = value;}
		}

		public string Password
		{
			get {return password;}
			set {password = value;}
		}

		public int Timeout
		{
			get {return timeout;}
			set 
			{
				timeout = value;
				// The same value limits both Receive's polling loop and the underlying socket's
				// blocking reads and writes.
				ReceiveTimeout = timeout;
				SendTimeout = timeout;
			}
		}

		public int Sleeps
		{
			get {return sleeps;}
			set {sleeps = value;}
		}

		public bool DoEvents
		{
			get {return doEvents;}
			set {doEvents = value;}
		}

		protected NetworkStream Stream
		{
			get {return stream;}
			set {stream = value;}
		}

		protected void Send (string message)
		{
			if (!stream.CanWrite) ThrowError (String.Format ("Unable to send data to mail server '{0}'.", server)); 

			byte[] data = Encoding.ASCII.GetBytes(message);
			stream.Write(data, 0, data.Length);                  
		}

		protected string Receive ()
		{
			if (!stream.CanRead) ThrowError (String.Format ("Unable to read data from mail server '{0}'.", server)); 
           
			byte[] data = new byte[1024];

			int bytes = 0;
			bool read = false;
			DateTime start = DateTime.UtcNow;
			while (!read)
			{
                if (stream.DataAvailable) 
				{
                    // The reply is whatever this single Read delivers, at most 1024 bytes, decoded
                    // as ASCII.
                    bytes = stream.Read(data, 0, data.Length);
					read = true;
				}
				else
				{
					// With a timeout of 0 or below the loop waits indefinitely. For example,
					// timeout 5000 with Sleeps 100 gives roughly 50 polls before the error.
					if (timeout > 0 && (DateTime.UtcNow - start).TotalMilliseconds >= timeout) ThrowError (String.Format ("Timed out waiting for data from mail server '{0}'.", server));
					if (doEvents) Application.DoEvents ();
					// A Sleeps value of -1 skips sleeping, so the loop spins between DoEvents
					// calls.
					if (sleeps != -1) System.Threading.Thread.Sleep (sleeps);
				}
			}
			return Encoding.ASCII.GetString(data, 0, bytes);
		}

		protected void ThrowError (string error)
		{
			CloseStream ();
			throw new MailTestException (error);
		}
	}
}
