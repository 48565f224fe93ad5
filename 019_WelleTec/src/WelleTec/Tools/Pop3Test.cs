/*
 * Checks a POP3 login by connecting and expecting a +OK greeting, then sending USER, PASS and
 * QUIT, with each reply required to start with +OK. Any failed step closes the stream and throws
 * MailTestException carrying the server's reply. The static Test wraps the whole run and turns any
 * exception into a false result plus a message.
 */
using System;
using System.Windows.Forms;

namespace WelleTec.Tools
{
    public class Pop3Test : MailTest
    {
        public Pop3Test()
        {
            // Standard POP3 port; the static Test helper never changes it, so it always uses 110.
            Port = 110;
        }

        public void Test()
        {
            Connect(Server, Port);
            Stream = GetStream();
            VerifyResponseOK(String.Format(@"Unable to connect to POP3 server '{0}': ", Server));
            if (DoEvents) Application.DoEvents();

            Send(String.Format("USER {0}\r\n", Account));
            VerifyResponseOK(String.Format(@"Account error on POP3 server '{0}' for account '{1}': ", Server, Account));
            if (DoEvents) Application.DoEvents();

            Send(String.Format("PASS {0}\r\n", Password));
            VerifyResponseOK(String.Format(@"Account error on POP3 server '{0}' for account '{1}': ", Server, Account));
            if (DoEvents) Application.DoEvents();

            Send("QUIT\r\n");
            VerifyResponseOK(String.Format(@"Error disconnecting from POP3 server '{0}' for account '{1}': ", Server, Account));

            CloseStream();
        }

        protected void VerifyResponseOK(string error)
        {
            string response = Receive();
            // Only the reply prefix is checked; the full reply text is appended to the error
            // message.
            if (!response.StartsWith("+OK"))
            {
                ThrowError(error + response);
            }
        }

        public static bool Test(string server, string account, string password, int timeout, int sleeps, bool doEvents, ref string error)
        {
            bool ok = false;
            try
            {
                Pop3Test pop3 = new Pop3Test();
                pop3.Server = server;
                pop3.Account = account;
                pop3.Password = password;
                pop3.Timeout = timeout;
                pop3.Sleeps = sleeps;
                pop3.DoEvents = doEvents;
                pop3.Test();
                ok = true;
            }
            catch (Exception e)
            {
                // Socket errors from Connect land here as well as MailTestException, so error
                // receives whichever message was thrown.
                error = e.Message;
            }
            return ok;
        }
    }
}
