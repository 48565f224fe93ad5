using System;

namespace Fax.Wcf
{
    /// <summary>
    /// Defines the interface to a WCF host.
    /// </summary>
    public interface IWcfHost : IDisposable 
    {
        /// <summary>
        /// Opens the WCF service.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the WCF service.
        /// </summary>
        void Close();
    }
}
