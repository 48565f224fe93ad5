using System;

namespace Fax.Wcf
{
    /// <summary>
    /// Provides client access to a WelleTec service.
    /// </summary>
    /// <typeparam name="TContract">The contract interface.</typeparam>
    public interface IClient<out TContract> : IDisposable
    {
        /// <summary>
        /// Gets or sets the remote service URI.
        /// </summary>
        Uri ServiceUri { get; set; }

        /// <summary>
        /// Connects to the remote service.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the remote connection.
        /// </summary>
        void Close();

        /// <summary>
        /// Gets the connection state.
        /// </summary>
        WcfClientState State { get; }

        /// <summary>
        /// Gets the remote contract interface.
        /// </summary>
        TContract Remote { get; }
    }

    /// <summary>
    /// Defines the client connection state.
    /// </summary>
    public enum WcfClientState
    {
        /// <summary>
        /// The connection is closed.
        /// </summary>
        Closed,
        /// <summary>
        /// The connection is being closed.
        /// </summary>
        Closing,
        /// <summary>
        /// The connection is being opened.
        /// </summary>
        Opening,
        /// <summary>
        /// The connection is open.
        /// </summary>
        Open
    }
}
