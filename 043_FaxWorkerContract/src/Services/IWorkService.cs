namespace Fax.WorkerContract.Services
{
    /// <summary>
    /// A worker service the implements this interface is hosted by a dispatcher service.
    /// </summary>
    public interface IWorkService
    {
        /// <summary>
        /// Called when a dispatcher service loads assembly containing worker/dispatchable service. After this method is called a
        /// dispatcher has a guarantee that the worker will work as expected (e.g. files required by the worker are in their places,
        /// all necessary components are installed on the server, configuration is set, etc.)
        /// </summary>
        void Initialize();

        /// <summary>
        /// Called when a dispatcher starts a service.
        /// </summary>
        void Start();

        /// <summary>
        /// Called when a dispatcher stops a service.
        /// </summary>
        void Stop();

        /// <summary>
        /// Called when a dispatcher shutdowns after calling <see cref="Stop"/>.
        /// </summary>
        void Shutdown();
    }
}
