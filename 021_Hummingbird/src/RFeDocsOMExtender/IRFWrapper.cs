/*
 * Declares fax send and import operations over the DM interop types, plus profile-default
 * configuration and a support check.
 */
using Hummingbird.DM.Extensions.Interop.DOCSObjects;

namespace RFeDocsOMExtender
{
    public interface IRFWrapper
    {
        void SendFax(IDocProfiles profiles);

        void ImportFax();

        void ConfigureProfileDefaults();

        bool ImportFile(string serverName, string filePath, int faxType);

        bool IsDMSupported();
    }
}
