/*
 * Lets COM callers send a fax: SendFax copies the COM request into a TransmissionRequest, runs a
 * new TransmissionManager synchronously, and turns its response into an OrcaSendResult with a
 * numeric result code, the failure count, the destination, and start and end times as SYSTEMTIME
 * values in UTC.
 */
using System;
using System.Runtime.InteropServices;
using AlraVia.Orca.P2PDelivery.Utilities.Configuration;
using AlraVia.Orca.P2PDelivery.Utilities.WelleTec;

namespace AlraVia.Orca.P2PDelivery.Transmitter.Com
{
    /// <summary>
    /// The COM class the fax server calls to send a fax directly to the recipient's fax system: it hands the
    /// request to a TransmissionManager and returns its outcome.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6A0C5F2E-3D8B-4C61-9E1F-2B7D4A9C0E53")]
    [ProgId("AlraVia.Orca.OrcaTransmitter")]
    public class OrcaTransmitter : IOrcaTransmitter
    {
        public OrcaSendResult SendFax(OrcaSendRequest request)
        {
            DateTime start = DateTime.UtcNow;
            TransmissionResponse response = new TransmissionManager().SendFax(new TransmissionRequest
            {
                JobId = request.JobId,
                NoOfPages = request.NumPages,
                Csid = request.SenderId,
                RecipientPstnNumber = request.ReceiverPhoneNumber,
                FilePath = request.IpkFilePath,
                SqlConnectionString = request.SqlConnectionString
            });

            // On success Result is SEND_SUCCESS; otherwise ErrorCode is used if it parses as an
            // int, so "1234" gives 1234, while null, empty or non-numeric text gives
            // SEND_FAILURE_UNKNOWN.
            int errorCode;
            return new OrcaSendResult
            {
                Result = response.Success ? ApplicationCodes.ORCA_TRANSMITTER_SEND_SUCCESS
                    : int.TryParse(response.ErrorCode, out errorCode) ? errorCode : ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN,
                FailureSuccession = response.FailureCount,
                TransmissionDestination = response.TransmissionDestination,
                TransmissionStartTimeInUtc = Systemtime.FromDateTime(start),
                TransmissionEndTimeInUtc = Systemtime.FromDateTime(DateTime.UtcNow)
            };
        }
    }

    /// <summary>
    /// The Win32 SYSTEMTIME layout.
    /// </summary>
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct Systemtime
    {
        /// <summary>
        /// Field order and Pack = 2 match SYSTEMTIME's eight 16-bit fields, 16 bytes without
        /// padding; reordering them breaks COM callers.
        /// </summary>
        public short Year;
        public short Month;
        /// <summary>
        /// System.DayOfWeek counts from Sunday as 0, as SYSTEMTIME does, so the cast needs no
        /// offset.
        /// </summary>
        public short DayOfWeek;
        public short Day;
        public short Hour;
        public short Minute;
        public short Second;
        public short Milliseconds;

        /// <summary>
        /// Copies the components as they are, with no time-zone conversion and no check of
        /// DateTimeKind, so callers must pass UTC; every value fits a short, since the year is at
        /// most 9999.
        /// </summary>
        public static Systemtime FromDateTime(DateTime time)
        {
            return new Systemtime
            {
                Year = (short)time.Year, Month = (short)time.Month, DayOfWeek = (short)time.DayOfWeek, Day = (short)time.Day,
                Hour = (short)time.Hour, Minute = (short)time.Minute, Second = (short)time.Second, Milliseconds = (short)time.Millisecond
            };
        }
    }
}
