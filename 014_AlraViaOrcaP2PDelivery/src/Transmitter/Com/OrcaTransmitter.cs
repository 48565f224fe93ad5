using System;
using System.Runtime.InteropServices;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;

namespace AlraVia.Orca.P2PDelivery.Transmitter.Com
{
    /// <summary>
    /// Visible interface of the WCF Service class
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("0B2737C3-3739-47BC-8430-A2D1BAC29BB2")]
    public interface IOrcaTransmitter
    {
        /// <summary>
        /// Callers that bind by dispatch id depend on this value, so it must stay stable.
        /// </summary>
        [DispId(1)]
        OrcaSendResult SendFax(OrcaSendRequest request);
    }

    /// <summary>
    /// Each string is a fixed-size inline character buffer, so values longer than its SizeConst are
    /// truncated when marshalled.
    /// </summary>
    [ComVisible(true)]
    public struct OrcaSendRequest
    {
        /// <summary>
        /// Unique identifer (at client side) for the job to be tranmitted.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string JobId;

        /// <summary>
        /// Number of pages in the fax
        /// </summary>
        [MarshalAs(UnmanagedType.I2)]
        public short NumPages;

        /// <summary>
        /// Client who sent the fax
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
        public string SenderId;

        /// <summary>
        /// Unique identifer of the recipient
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ReceiverPhoneNumber;

        /// <summary>
        /// The filepath of the fax to be sent
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string IpkFilePath;

        /// <summary>
        /// Fixed at 350 characters when marshalled, so a longer connection string is cut off before
        /// it reaches the transmitter.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 350)]
        public string SqlConnectionString;
    }

    /// <summary>
    /// Pack = 2 fixes the native field offsets, so the caller's matching structure must use the
    /// same packing and field order or every field after the first misaligns.
    /// </summary>
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct OrcaSendResult
    {
        /// <summary>
        /// Marshalled as a 4-byte signed integer to match the caller's native field width.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int Result;

        /// <summary>
        /// Number of failures in sequence, cumulative since the last successful transmission
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int FailureSuccession;

        /// <summary>
        /// The url of the receiver. Only provided when transmission see success/failure.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 255)]
        public string TransmissionDestination;

        /// <summary>
        /// If success or failure, UTC time when transmission was initiated. Else, zero-value.
        /// </summary>
        public Systemtime TransmissionStartTimeInUtc;

        /// <summary>
        /// If success or failure, UTC time when transmission completed. Else zero-value.
        /// </summary>
        public Systemtime TransmissionEndTimeInUtc;

    }
}
