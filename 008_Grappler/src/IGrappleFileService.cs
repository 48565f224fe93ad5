/*
 * WCF contract that puts a byte array under a folder and file name, or gets a unique file name.
 */
using System.ServiceModel;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleFileService
    {
        [OperationContract]
        void Put(string folder, string fileName, byte[] data);

        [OperationContract]
        string GetUniqueFileName();
    }
}
