/*
 * Checks that an SMTP server answers a greeting, an EHLO or HELO, and QUIT, each with a reply
 * starting with 2. ExtendedMode decides whether EHLO is tried first and whether its refusal is
 * fatal; Extended records whether EHLO succeeded. The static Test runs one check and reports
 * failure through its return value and ref error.
 */
using System;
using System.Windows.Forms;

namespace WelleTec.Tools
{
	public class SmtpTest : MailTest
	{
		private bool extended = false;
		private SmtpExtendedMode extendedMode = SmtpExtendedMode.IfAvailable;

		public SmtpTest () : base ()
		{
			Port = 25;
		}

		public SmtpExtendedMode ExtendedMode
		{
			get {return extendedMode;}
			set {extendedMode = value;}
		}

		public bool Extended
		{
			get {return extended;}
			protected set {extended = value;}
		}

		public void Test()
		{
			Connect (Server, Port);
			Stream = GetStream ();
			VerifyResponseOK(String.Format(@"Unable to connect to SMTP server '{0}': ", Server));
			if (DoEvents) Application.DoEvents ();

			extended = false;
			bool doHelo = true;
			// Any other mode goes straight to HELO. With IfAvailable a refused EHLO falls back to
			// HELO; with Required it ends the test.
			if (extendedMode == SmtpExtendedMode.IfAvailable ||
				extendedMode == SmtpExtendedMode.Required)
			{
				Send(String.Format("EHLO {0}\r\n", Environment.MachineName));
				string response = Receive ();
				if (IsResponseOK (response))
				{
					doHelo = false;
					extended = true;
				}
				else if (extendedMode == SmtpExtendedMode.Required)
				{
					ThrowError (String.Format ("SMTP server '{0}' does not supported extended SMTP protocol: {1}", 
						Server, response));
				}
				if (DoEvents) Application.DoEvents ();
			}

			if (doHelo) 
			{
				Send(String.Format("HELO {0}\r\n", Environment.MachineName));
				VerifyResponseOK(String.Format(@"SMTP server '{0}' error in response to HELO: ", Server));
				if (DoEvents) Application.DoEvents ();
			}

			Send("QUIT\r\n");
			VerifyResponseOK(String.Format(@"Error disconnecting from SMTP server '{0}': ", Server));

			CloseStream ();
		}

		protected void VerifyResponseOK (string error)
		{
			string response = Receive ();
			if (!IsResponseOK (response)) ThrowError (error + response);
		}

		protected bool IsResponseOK (string response)
		{
			// Every 2xx reply counts as success, for example 220 for the greeting, 250 for EHLO or
			// HELO and 221 for QUIT.
			return response.StartsWith("2");
		}

		public static bool Test (string server, string account, string password, SmtpExtendedMode mode, int timeout, int sleeps, bool doEvents, ref string error)
		{
			bool ok = false;
			try
			{
				SmtpTest smtp = new SmtpTest ();
				smtp.Server = server;	
				smtp.Account = account;
				smtp.Password = password;
				smtp.ExtendedMode = mode;
				smtp.Timeout = timeout;
				smtp.Sleeps = sleeps;
				smtp.DoEvents = doEvents;
				smtp.Test ();
				ok = true;
			}
			catch (Exception e)
			{
				// Any exception, including socket failures from Connect, becomes the returned
				// message.
				error = e.Message;
			}
			return ok;
		}
	}
}
