using System;
using WelleTec.Api.Common;

namespace WelleTec.Api.Remoting
{
    /// <summary>
    /// Wraps rfapi32 functions for ease of use
    /// </summary>
    public class TempRfApi32Handle : IDisposable
    {
        /// <summary>
        /// Creates a handle to a given database Server
        /// </summary>
        /// <param name="faxDbHost">Current DB Host</param>
        /// <returns>WelleTec Handle</returns>
        public TempRfApi32Handle(string faxDbHost)
        {
            uint rfError = 0;
            Handle = RFApi32.RFaxCreateServerHandle(faxDbHost, RFApi32.COMMPROTOCOL.SEC_TCPIP, ref rfError);
            if (Handle == 0)
            {
                // Reset so a failure from the secure attempt is not reported once the named pipe
                // attempt runs; only the last attempt's error reaches ErrorToEx.
                rfError = 0;
                Handle = RFApi32.RFaxCreateServerHandle(faxDbHost, RFApi32.COMMPROTOCOL.NAMEDPIPES, ref rfError);
            }
            if (Handle != 0)
            {
                RFApi32.LOGININFO info = new RFApi32.LOGININFO();
                RFApi32.RFaxVerifyUser2(Handle, "RFINLUSER", "", 16777216, ref info, 0);
            }
            else
            {
                // Reached only when both protocols returned a zero handle.
                RFApi32.ErrorToEx = rfError;
            }
        }

        /// <summary>
        /// The handle
        /// </summary>
        public uint Handle { get; private set; }

        public static implicit operator uint(TempRfApi32Handle instance)
        {
            // A null instance throws here rather than converting to zero.
            return instance.Handle;
        }

        public void Dispose()
        {
            // Zero means no open handle, so repeated Dispose calls close the server handle only
            // once.
            if (Handle == 0)
            {
                return;
            }

            RFApi32.RFaxCloseServerHandle(Handle);
            Handle = 0;
        }
    }
}
