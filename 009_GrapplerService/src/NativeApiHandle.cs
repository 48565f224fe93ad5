/*
 * Opens a server handle through the native RFApi32 calls, trying TCP/IP first and then SPX, and
 * after a successful open signs in through RFaxVerifyUser2. The handle is read through Handle or
 * the implicit uint conversion and is closed by Dispose, so instances belong in a using block.
 */
using System;
using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace GrapplerService
{
    public class NativeApiHandle : IDisposable
    {
        private uint hRfApi32Handle;

        public NativeApiHandle(string faxDbHost)
        {
            uint lastError = 0;
            this.hRfApi32Handle = RFApi32.RFaxCreateServerHandle(faxDbHost, COMMPROTOCOL.CP_TCPIP, ref lastError);
            if (this.hRfApi32Handle == 0U)
            {
                // Cleared so that a failure code left by the TCP/IP attempt does not carry into
                // the SPX attempt.
                lastError = 0;
                this.hRfApi32Handle = RFApi32.RFaxCreateServerHandle(faxDbHost, COMMPROTOCOL.CP_SPX, ref lastError);
            }
            if (this.hRfApi32Handle == 0U)
            {
                // Both attempts failed, so the last error goes to the static RFApi32.ErrorToEx and
                // Handle stays 0.
                RFApi32.ErrorToEx = lastError;
            }
            else
            {
                LOGININFO logininfo = new LOGININFO();
                RFApi32.RFaxVerifyUser2(this.hRfApi32Handle, "RFINLUSER", "", 16777216U, ref logininfo, 0);
            }
        }

        public uint Handle => this.hRfApi32Handle;

        public static implicit operator uint(NativeApiHandle instance)
        {
            return instance.Handle;
        }

        public void Dispose()
        {
            // Zero marks a handle that was never opened or is already closed, so a second Dispose
            // call does nothing.
            if (this.hRfApi32Handle == 0U)
                return;
            RFApi32.RFaxCloseServerHandle(this.hRfApi32Handle);
            this.hRfApi32Handle = 0U;
        }
    }
}
