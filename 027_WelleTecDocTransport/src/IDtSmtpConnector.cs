/*
 * Declares the run and shutdown callbacks an implementing connector provides.
 */
namespace WelleTec.DocTransport
{
    public interface IDtSmtpConnector
    {
        void OnRun();
        void OnShutdown();
    }
}
