/*
 * Declares the WCF contracts for the Grappler services: each interface marked ServiceContract
 * becomes an endpoint contract, and each method marked OperationContract becomes an operation that
 * clients call through a message. The interfaces fix only operation names and signatures, so every
 * parameter and return type must be serializable by WCF. Several list operations take nullable
 * skip and take values and return a GrappleResultSet.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Fax.Localization;
using Fax.WebApi;
using Fax.WebApi.Connector;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleLibraryDocumentService
    {
        /// <summary>
        /// skip and take are nullable, so a caller can leave either out. The principal is an
        /// ordinary argument that travels inside the request.
        /// </summary>
        [OperationContract] GrappleResultSet<GrappleLibraryDocument> Get(GrappleApiPrincipal grappleApiPrincipal, int? skip, int? take);

        [OperationContract] GrappleLibraryDocument GetSingle(string id);
    }


    [ServiceContract]
    public interface IGrapplePrinterService
    {
        [OperationContract] GrappleResultSet<GrapplePrinter> Get(int? skip, int? take);

        [OperationContract] GrapplePrinter GetSingle(string id);
    }


    [ServiceContract]
    public interface IGrappleResourceService
    {
        [OperationContract]
        IEnumerable<LocalizationData> LoadLocalization(string[] pools, string[] languages);
    }


    [ServiceContract]
    public interface IGrappleSendService
    {
        [OperationContract] GrappleResultSet<GrappleServerSendJob> Get(string forOwnerId, GrappleSendJobOrder toGrapplerOrder, int? skip, int? take);

        /// <summary>
        /// FaultContract lets a client catch ItemNotFoundFault as a typed fault under that name
        /// rather than as a general fault. This is the only operation in these contracts that
        /// declares one.
        /// </summary>
        [OperationContract] [FaultContract(typeof(GrapplerFaults.ItemNotFoundFault), Name = "ItemNotFoundFault")]
        GrappleServerSendJob GetSingle(int handle);

        [OperationContract] string Create(GrappleServerSendJob job);

        [OperationContract] bool Delete(string id);
    }


    [ServiceContract]
    public interface IGrappleSettingsService
    {
        [OperationContract] GrappleSendJobSettings GetSendJobSettings(string ownerId);

        [OperationContract] List<LanguageDescriptor> GetAvailableLanguages();

        [OperationContract] UserSettings GetUserSettings(string ownerId, bool includeParameters);

        [OperationContract] void SaveUserSettings(string ownerId, UserSettings settings);
    }






    [ServiceContract]
    public interface IGrappleTagDefinitionService
    {
        [OperationContract]
        IEnumerable<GrappleTagDefinition> Get();
    }


    [ServiceContract]
    public interface IGrappleTagService
    {
        /// <summary>
        /// relatedType is nullable, so a caller can pass no type at all, which differs from passing
        /// TagType.None.
        /// </summary>
        [OperationContract]
        List<GrappleTag> Get(TagType? relatedType, string relatedId);

        [OperationContract]
        GrappleTag GetSingle(string id);

        [OperationContract]
        GrappleTag Create(GrappleTag grappleTag);

        [OperationContract]
        GrappleTag Save(GrappleTag grappleTag);
    }


    [ServiceContract]
    public interface IGrappleTemplateService
    {
        [OperationContract] GrappleResultSet<GrappleTemplate> Get(string forOwnerId, int? skip, int? take);

        /// <summary>
        /// WCF returns mediaType in the reply together with the bytes, because out parameters
        /// become part of the response message. Every sizing argument is nullable and may be
        /// omitted.
        /// </summary>
        [OperationContract] byte[] GetImage(string id, double? hdpi, double? vdpi, int? width, int? height, out string mediaType);

        [OperationContract] GrappleTemplate GetSingle(string id);
    }


    [ServiceContract]
    public interface IGrappleUserService
    {
        [OperationContract]
        GrappleResultSet<GrappleUser> Get(GrappleApiPrincipal grappleApiPrincipal, string forUserIdToFilter, GrappleUsersWhere toGrappleUserWhere, int? skip, int? take, GrappleUserOrder order, string find);

        [OperationContract] GrappleUser GetSingle(string id);

        [OperationContract] string Save(GrappleUser owner);
    }
}
